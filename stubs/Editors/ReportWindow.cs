// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QuataTro.Automation;
using QuataTro.DocumentView;
using QuataTro.Util;

namespace QuataTro.UI.Dsp
{
	/// <summary>Shared by the report classes: a read-only text window shown non-modally.</summary>
	internal static class ReportWindow
	{
		/// <summary>Opens a read-only text window with one line per entry and returns it.</summary>
		public static Form Show(IWin32Window owner, string title, IEnumerable<string> lines)
		{
			TextEditor editor = new TextEditor();
			editor.ReadOnly = true;
			editor.Text = title;
			editor.UserText = string.Join(Environment.NewLine, lines);
			if (owner != null) {
				editor.Show(owner);
			} else {
				editor.Show();
			}
			return editor;
		}
	}

	/// <summary>Shared by the editors: their CurrentLocation and which updates refresh them.</summary>
	internal static class EditorHelp
	{
		/// <summary>The device's location, followed by "/segment" when a segment is given.</summary>
		public static ILocatable Location(ILS2100Device device, string segment)
		{
			if (device == null || device.Location == null) {
				return null;
			}
			Locator loc = string.IsNullOrEmpty(segment) ? device.Location : new Locator(device.Location + "/" + segment);
			return loc as ILocatable;
		}

		/// <summary>True when the update flags say the device's data or run-time state changed.</summary>
		public static bool IsRefresh(Enum flags)
		{
			UpdateFlag refresh = UpdateFlag.RUNTIME_CHANGED | UpdateFlag.ComponentChanged;
			return flags != null && (Convert.ToInt64(flags) & (long)refresh) != 0;
		}
	}
}
