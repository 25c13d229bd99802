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
			return loc;
		}

		/// <summary>Docks a button row at the bottom of a dialog: the action button, then a button
		/// that closes the dialog with Cancel. Returns the action button.</summary>
		public static Button AddButtons(Form form, string action, EventHandler onAction, string close)
		{
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.Dock = DockStyle.Bottom;
			buttons.Height = 35;
			Button actionButton = new Button();
			actionButton.Text = action;
			actionButton.Click += onAction;
			Button closeButton = new Button();
			closeButton.Text = close;
			closeButton.DialogResult = DialogResult.Cancel;
			buttons.Controls.Add(actionButton);
			buttons.Controls.Add(closeButton);
			form.Controls.Add(buttons);
			form.CancelButton = closeButton;
			return actionButton;
		}

		/// <summary>True when the update flags say the device's data or run-time state changed.</summary>
		public static bool IsRefresh(Enum flags)
		{
			UpdateFlag refresh = UpdateFlag.RUNTIME_CHANGED | UpdateFlag.ComponentChanged;
			return flags != null && (Convert.ToInt64(flags) & (long)refresh) != 0;
		}
	}
}
