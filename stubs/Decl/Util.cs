// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.ComponentModel;
using QuataTro.Automation;

namespace QuataTro.Util
{
	/// <summary>A three-valued result; the TRISTATE_* names are the older spellings of the same values.</summary>
	public enum Tristate
	{
		True,
		False,
		Unknown,
		TRISTATE_TRUE = True,
		TRISTATE_FALSE = False,
		TRISTATE_UNKNOWN = Unknown
	}

	/// <summary>Serial ports; shown by name in a combo box and parsed back by name.</summary>
	public enum Port
	{
		COM1,
		COM2,
		COM3,
		COM4
	}

	public enum ProgressDialogFlags
	{
		CancelBtn
	}

	public interface IOptionsData
	{
	}

	public interface IVariableDataGrid
	{
		event PropertyEditorValueChangedHandler ValueChanged;
	}

	public delegate object PropertyEditorCreateHandler(object[] dataObjects, string propertyName);

	public delegate void PropertyEditorValueChangingHandler(object proxy, object dataObject, string propName, object newValue, CancelEventArgs ea);

	public delegate void PropertyEditorValueChangedHandler(object proxy, object obj, string propName, object newValue);

	public delegate bool MetaViewNavigate(string name, string path, ISymbol select, bool newFrame);
}
