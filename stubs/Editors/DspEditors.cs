// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using QuataTro.Automation;
using QuataTro.Comm.Controller;
using QuataTro.DocumentView;
using QuataTro.UI.Sys;

namespace QuataTro.UI.Dsp
{
	#region DspMetaViewHost

	/// <summary>The host a diagram view gets: it just holds the document it was made for.</summary>
	public class DspMetaViewHost
	{
		private IDocument m_Document;

		public DspMetaViewHost(IDocument document, bool flag = true)
		{
			m_Document = document;
		}

		public IDocument Document
		{
			get { return m_Document; }
		}
	}

	#endregion

	#region DspData

	/// <summary>Reads the DSP parameters and variables of a device for the editors and reports.</summary>
	internal static class DspData
	{
		public static List<DspParameter> Parameters(ILS2100Device device, bool patchedOnly)
		{
			List<DspParameter> result = new List<DspParameter>();
			if (device == null || device.DspConfig == null || device.DspConfig.ParameterList == null) {
				return result;
			}
			foreach (object o in device.DspConfig.ParameterList) {
				DspParameter p = o as DspParameter;
				if (p != null && (!patchedOnly || p.Patched)) {
					result.Add(p);
				}
			}
			return result;
		}

		public static List<DspVariable> Variables(ILS2100Device device)
		{
			List<DspVariable> result = new List<DspVariable>();
			IEnumerable list = device == null || device.DspConfig == null ? null : device.DspConfig.VariableList as IEnumerable;
			if (list == null) {
				return result;
			}
			foreach (object o in list) {
				DspVariable v = o as DspVariable;
				if (v != null) {
					result.Add(v);
				}
			}
			return result;
		}

		/// <summary>Fills a details list with name, value, description and patched columns.</summary>
		public static void FillParameters(ListView list, IEnumerable<DspParameter> parameters)
		{
			foreach (DspParameter p in parameters) {
				ListViewItem item = new ListViewItem(new string[] { p.Name, p.Value, p.Description, p.Patched ? "Yes" : "No" });
				item.Tag = "DspParameter:" + p.Name;
				list.Items.Add(item);
			}
		}

		public static ListView NewList(params string[] columns)
		{
			ListView list = new ListView();
			list.View = View.Details;
			list.FullRowSelect = true;
			list.HideSelection = false;
			list.MultiSelect = false;
			list.Dock = DockStyle.Fill;
			foreach (string c in columns) {
				list.Columns.Add(c, 150);
			}
			return list;
		}
	}

	#endregion

	#region ParameterSettingsControl

	/// <summary>The Settings tab: the DSP parameters and variables of the device in a list.</summary>
	public class ParameterSettingsControl : BaseEditControl
	{
		private ListView m_List;
		private ILS2100Device m_Device;

		public ParameterSettingsControl()
		{
			m_List = DspData.NewList("Name", "Value", "Description", "Patched");
			Controls.Add(m_List);
		}

		/// <summary>The list shown: one row per parameter, then one per variable.</summary>
		public ListView ListView
		{
			get { return m_List; }
		}

		public void Init(ILS2100Device device)
		{
			m_Device = device;
			Reload();
		}

		private void Reload()
		{
			object selected = m_List.SelectedItems.Count > 0 ? m_List.SelectedItems[0].Tag : null;
			m_List.BeginUpdate();
			m_List.Items.Clear();
			DspData.FillParameters(m_List, DspData.Parameters(m_Device, false));
			foreach (DspVariable v in DspData.Variables(m_Device)) {
				ListViewItem item = new ListViewItem(new string[] { v.Name, "", v.LongName, "" });
				item.Tag = "DspVariable:" + v.Name;
				m_List.Items.Add(item);
			}
			m_List.EndUpdate();
			if (selected != null) {
				Select((string)selected);
			}
		}

		private bool Select(string tag)
		{
			foreach (ListViewItem item in m_List.Items) {
				if ((string)item.Tag == tag) {
					item.Selected = true;
					item.Focused = true;
					item.EnsureVisible();
					return true;
				}
			}
			return false;
		}

		/// <summary>Selects the parameter or variable named by the locator's segment at level.</summary>
		public override bool NavigateTo(Locator loc, int level)
		{
			if (loc == null || level < 0 || level >= loc.Count) {
				return false;
			}
			return Select(loc.IDTypeName(level) + ":" + loc.IDInstanceName(level));
		}

		/// <summary>The selected row's location, else the first row's (so that going back returns to this tab).</summary>
		public override ILocatable CurrentLocation
		{
			get {
				string segment = m_List.SelectedItems.Count > 0 ? (string)m_List.SelectedItems[0].Tag
					: m_List.Items.Count > 0 ? (string)m_List.Items[0].Tag : null;
				return EditorHelp.Location(m_Device, segment);
			}
		}

		public override void OnUpdate(object sender, object hint, Enum flags)
		{
			if (EditorHelp.IsRefresh(flags)) {
				Reload();
			}
		}
	}

	#endregion

	#region ParameterOverrideDialog

	/// <summary>Lists the device's patched (overridden) parameters.</summary>
	public class ParameterOverrideDialog : Form
	{
		private ListView m_List;

		public ParameterOverrideDialog(ILS2100Device device, IDocument document, ComponentProxy proxy, Form owner)
		{
			Text = "Parameter Overrides - " + device.Name;
			Size = new System.Drawing.Size(600, 400);
			StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
			m_List = DspData.NewList("Name", "Value", "Description", "Patched");
			DspData.FillParameters(m_List, DspData.Parameters(device, true));
			Button close = new Button();
			close.Text = "Close";
			close.DialogResult = DialogResult.OK;
			close.Dock = DockStyle.Bottom;
			Controls.Add(m_List);
			Controls.Add(close);
			AcceptButton = close;
			CancelButton = close;
		}

		/// <summary>The list shown: one row per patched parameter.</summary>
		public ListView ListView
		{
			get { return m_List; }
		}
	}

	#endregion

	#region DspReports

	/// <summary>The DSP reports, each a read-only text window.</summary>
	public static class DspReports
	{
		public const string NotAvailable = "(not available)";

		/// <summary>Each parameter's value in the device beside the value the controller holds
		/// ("Param.&lt;name&gt;"); NotAvailable while offline or when no controller answers.</summary>
		public static void CompareParameters(ILS2100Device device, Form owner)
		{
			IAdlDspCommandConnection conn = device.DspCommandConnection;
			ControllerState state = conn != null && conn.IsConnected ? ControllerState.Open(device) : null;
			List<string> lines = new List<string>();
			lines.Add("Parameter comparison for " + device.Name);
			lines.Add("Name\tDevice\tController");
			foreach (DspParameter p in DspData.Parameters(device, false)) {
				string controllerValue;
				if (state == null || !state.Values.TryGetValue("Param." + p.Name, out controllerValue)) {
					controllerValue = NotAvailable;
				}
				string mark = controllerValue != NotAvailable && controllerValue != p.Value ? "\t(differs)" : "";
				lines.Add(p.Name + "\t" + p.Value + "\t" + controllerValue + mark);
			}
			ReportWindow.Show(owner, "Parameter Comparison - " + device.Name, lines);
		}

		public static void ChangeHistory(ILS2100Device device, Form owner)
		{
			List<string> lines = new List<string>();
			lines.Add("Change history of " + device.Name);
			List<string> history = device.DspConfig == null ? null : device.DspConfig.ChangeHistory;
			if (history == null || history.Count == 0) {
				lines.Add("(no changes recorded)");
			} else {
				lines.AddRange(history);
			}
			ReportWindow.Show(owner, "Change History - " + device.Name, lines);
		}

		public static void OverrideList(ILS2100Device device, Form owner)
		{
			List<string> lines = new List<string>();
			lines.Add("Overridden parameters of " + device.Name);
			List<DspParameter> patched = DspData.Parameters(device, true);
			if (patched.Count == 0) {
				lines.Add("(no overrides)");
			}
			foreach (DspParameter p in patched) {
				lines.Add(p.Name + "\t" + p.Value + "\t" + p.Description);
			}
			ReportWindow.Show(owner, "Override List - " + device.Name, lines);
		}
	}

	#endregion
}
