// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QuataTro.Automation;
using QuataTro.Comm.Controller;
using QuataTro.DocumentView;
using QuataTro.UI.Dsp;
using QuataTro.UI.Sys;

namespace QuataTro.UI.Controller
{
	#region DdrEditControl

	/// <summary>The DDR tab: the device name and the revision of its dynamic data recorders.</summary>
	public class DdrEditControl : BaseEditControl
	{
		private Label m_Label;
		private DdrList m_DdrList;
		private ILS2100Device m_Device;

		public DdrEditControl()
		{
			m_Label = new Label();
			m_Label.Dock = DockStyle.Fill;
			Controls.Add(m_Label);
			ShowInfo();
		}

		public DdrList DdrList
		{
			get { return m_DdrList; }
			set { m_DdrList = value; ShowInfo(); }
		}

		public object Device
		{
			get { return m_Device; }
			set { m_Device = value as ILS2100Device; ShowInfo(); }
		}

		/// <summary>The text shown.</summary>
		public string Info
		{
			get { return m_Label.Text; }
		}

		private void ShowInfo()
		{
			string name = m_Device == null ? "(no device)" : m_Device.Name;
			string revision;
			if (m_DdrList == null) {
				revision = "(no dynamic data recorders)";
			} else if (m_DdrList.DdrRevision == null || m_DdrList.DdrRevision.Seconds == 0) {
				revision = "0 (not built)";
			} else {
				revision = m_DdrList.DdrRevision.Seconds + " (" + m_DdrList.DdrRevision.ToLocalDateTime() + ")";
			}
			m_Label.Text = "Device: " + name + Environment.NewLine + "DDR revision: " + revision;
		}

		public override bool NavigateTo(Locator loc, int level)
		{
			return m_Device != null && loc != null && level >= 0 && level < loc.Count && loc.IDTypeName(level) == "DDRs";
		}

		public override ILocatable CurrentLocation
		{
			get { return EditorHelp.Location(m_Device, "DDRs:DDRs"); }
		}

		public override void OnUpdate(object sender, object hint, Enum flags)
		{
			if (EditorHelp.IsRefresh(flags)) {
				ShowInfo();
			}
		}
	}

	#endregion

	#region ViewDiagnosticsFrameWnd

	/// <summary>The controller diagnostics window: one tab per host name with what the
	/// controller reports (diagnostic flag and active faults).</summary>
	public class ViewDiagnosticsFrameWnd : Form, IView
	{
		private TabControl m_Tabs;
		private ILS2100Device m_Device;
		private string[] m_HostNames = new string[0];
		private IDocument m_Document;

		public ViewDiagnosticsFrameWnd()
		{
			Text = "Controller Diagnostics";
			Size = new Size(500, 350);
			m_Tabs = new TabControl();
			m_Tabs.Dock = DockStyle.Fill;
			Controls.Add(m_Tabs);
		}

		public object Device
		{
			get { return m_Device; }
			set { m_Device = value as ILS2100Device; ShowDiagnostics(); }
		}

		public string[] HostNames
		{
			get { return m_HostNames; }
			set { m_HostNames = value ?? new string[0]; ShowDiagnostics(); }
		}

		private void ShowDiagnostics()
		{
			if (m_Device != null) {
				Text = "Controller Diagnostics - " + m_Device.Name;
			}
			List<string> info = new List<string>();
			ControllerState state = m_Device == null ? null : ControllerState.Open(m_Device);
			if (m_Device == null) {
				info.Add("(no device)");
			} else if (state == null) {
				info.Add("Device: " + m_Device.Name);
				info.Add("No controller answers");
			} else {
				string diag;
				if (!state.Values.TryGetValue("L3Diag_R", out diag)) {
					diag = "(not reported)";
				}
				info.Add("Device: " + m_Device.Name);
				info.Add("Diagnostic alarm (L3Diag_R): " + diag);
				info.Add("Active faults: " + state.ActiveFaults.Count);
				foreach (string fault in state.ActiveFaults) {
					info.Add("  " + fault);
				}
			}
			m_Tabs.TabPages.Clear();
			foreach (string host in m_HostNames) {
				TabPage page = new TabPage(host);
				TextBox text = new TextBox();
				text.Multiline = true;
				text.ReadOnly = true;
				text.ScrollBars = ScrollBars.Vertical;
				text.Dock = DockStyle.Fill;
				text.Text = "Host: " + host + Environment.NewLine + string.Join(Environment.NewLine, info);
				page.Controls.Add(text);
				m_Tabs.TabPages.Add(page);
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			if (m_Document != null && m_Document.Views.Contains(this)) {
				m_Document.RemoveView(this);
			}
		}

		#region IView Members

		public IDocument Document
		{
			get { return m_Document; }
			set { m_Document = value; }
		}

		public void OnUpdate(object sender, object hint, Enum flags)
		{
			if (EditorHelp.IsRefresh(flags)) {
				ShowDiagnostics();
			}
		}

		bool IView.Close()
		{
			Close();
			return true;
		}

		#endregion
	}

	#endregion

	#region AdvancedDiagnostics

	/// <summary>Lists the device's advanced diagnostic commands; Run shows what the controller
	/// answers to the selected one.</summary>
	public class AdvancedDiagnostics : Form
	{
		private ILS2100Device m_Device;
		private ListBox m_Commands;
		private TextBox m_Result;

		public AdvancedDiagnostics(ILS2100Device device)
		{
			m_Device = device;
			Text = "Advanced Diagnostics - " + device.Name;
			Size = new Size(500, 400);
			m_Commands = new ListBox();
			m_Commands.Dock = DockStyle.Top;
			m_Commands.Height = 150;
			foreach (object command in device.AdvancedDiagnosticCommands()) {
				m_Commands.Items.Add(command);
			}
			if (m_Commands.Items.Count > 0) {
				m_Commands.SelectedIndex = 0;
			}
			m_Result = new TextBox();
			m_Result.Multiline = true;
			m_Result.ReadOnly = true;
			m_Result.Dock = DockStyle.Fill;
			Controls.Add(m_Result);
			Controls.Add(m_Commands);
			EditorHelp.AddButtons(this, "Run", delegate { Run(); }, "Close");
		}

		/// <summary>The commands listed.</summary>
		public ListBox Commands
		{
			get { return m_Commands; }
		}

		/// <summary>Runs the selected command: the controller answers with the value it holds
		/// under the command's name.</summary>
		public void Run()
		{
			object command = m_Commands.SelectedItem;
			if (command == null) {
				m_Result.Text = "No command selected";
				return;
			}
			ControllerState state = ControllerState.Open(m_Device);
			string answer;
			if (state == null) {
				m_Result.Text = "No controller answers";
			} else if (state.Values.TryGetValue(command.ToString(), out answer)) {
				m_Result.Text = command + ": " + answer;
			} else {
				m_Result.Text = command + ": (no data)";
			}
		}
	}

	#endregion

	#region CompactFlashFormatDialog

	/// <summary>Asks before flashing the controller's boot loader; OK records the flash in the
	/// controller.</summary>
	public class CompactFlashFormatDialog : Form
	{
		private ILS2100Device m_Device;
		private Label m_Status;

		public CompactFlashFormatDialog(ILS2100Device device)
		{
			m_Device = device;
			Text = "Flash Boot Loader - " + device.Name;
			Size = new Size(450, 220);
			StartPosition = FormStartPosition.CenterParent;
			Label explain = new Label();
			explain.Dock = DockStyle.Fill;
			explain.Text = "This writes a new boot loader to the compact flash of controller " + device.Name
				+ ". The controller restarts afterwards and its application must be downloaded again."
				+ Environment.NewLine + "Press OK to flash the boot loader, or Cancel to leave the controller unchanged.";
			m_Status = new Label();
			m_Status.Dock = DockStyle.Bottom;
			m_Status.Height = 20;
			Controls.Add(explain);
			Controls.Add(m_Status);
			EditorHelp.AddButtons(this, "OK", delegate { Flash(); }, "Cancel");
		}

		/// <summary>What OK does: records the flash time in the controller and closes with OK, or
		/// reports that no controller answers and stays open.</summary>
		public void Flash()
		{
			ControllerState state = ControllerState.Open(m_Device);
			if (state == null) {
				m_Status.Text = "No controller answers";
				return;
			}
			state.Values["BootLoaderFlashed"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			state.Save();
			m_Status.Text = "Boot loader flashed";
			DialogResult = DialogResult.OK;
		}
	}

	#endregion

	#region ControllerSetTimeDialog

	/// <summary>Shows this PC's time and the controller's; Set writes the PC's time to the controller of the frame's device.</summary>
	public class ControllerSetTimeDialog : Form
	{
		private ILS2100Device m_Device;
		private Label m_Time;
		private Label m_Status;
		private Timer m_Timer;

		public ControllerSetTimeDialog(Form frame)
		{
			ControllerFrameWnd controllerFrame = frame as ControllerFrameWnd;
			m_Device = controllerFrame == null ? null : controllerFrame.CurrentDevice as ILS2100Device;
			Text = "Set Controller Time" + (m_Device == null ? "" : " - " + m_Device.Name);
			Size = new Size(400, 180);
			StartPosition = FormStartPosition.CenterParent;
			m_Time = new Label();
			m_Time.Dock = DockStyle.Fill;
			m_Status = new Label();
			m_Status.Dock = DockStyle.Bottom;
			m_Status.Height = 20;
			Controls.Add(m_Time);
			Controls.Add(m_Status);
			Button set = EditorHelp.AddButtons(this, "Set", delegate { SetTime(); }, "Cancel");
			set.Enabled = m_Device != null;
			ShowTime();
			m_Timer = new Timer();
			m_Timer.Interval = 1000;
			m_Timer.Tick += delegate { ShowTime(); };
			m_Timer.Start();
		}

		private void ShowTime()
		{
			ControllerState state = m_Device == null ? null : ControllerState.Open(m_Device);
			m_Time.Text = "This PC's time: " + DateTime.Now.ToString() + Environment.NewLine + "Controller time: " + (state == null ? "(no controller answers)"
				: new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(state.ControllerTimeSeconds).ToLocalTime().ToString());
		}

		/// <summary>What Set does: writes the current time (Unix seconds) to the controller and
		/// closes with OK, or reports that no controller answers and stays open.</summary>
		public void SetTime()
		{
			ControllerState state = m_Device == null ? null : ControllerState.Open(m_Device);
			if (state == null) {
				m_Status.Text = "No controller answers";
				return;
			}
			state.ControllerTimeSeconds = (uint)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
			state.Save();
			m_Status.Text = "Controller time set";
			DialogResult = DialogResult.OK;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && m_Timer != null) {
				m_Timer.Dispose();
				m_Timer = null;
			}
			base.Dispose(disposing);
		}
	}

	#endregion
}
