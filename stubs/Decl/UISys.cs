// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using QuataTro.Automation;
using QuataTro.DocumentView;

namespace QuataTro.UI.Sys
{
	public interface IAuxTabsChildControl
	{
		ISystemComponent Component { get; set; }
		IVectorableUI ComponentFrame { get; set; }
		void Init(StatusTab tab);
		void OnUpdate(IDocument doc, object sender, object hint, Enum flags);
	}
}
