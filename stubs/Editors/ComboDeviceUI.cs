// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using QuataTro.Automation;
using QuataTro.Comm.Controller;
using QuataTro.UI.Dsp;

namespace QuataTro.UI.ComboDeviceUI
{
	#region ComboDeviceFaultDialog

	/// <summary>Lists the controller's active faults or its fault history. Reset (active faults
	/// only) sends a normal reset over the given connection.</summary>
	public class ComboDeviceFaultDialog : Form
	{
		public const string NoFaults = "No faults";

		private ILS2100Device m_Device;
		private IAdlDspCommandConnection m_Connection;
		private bool m_ActiveFaults;
		private ListBox m_Faults;
		private Button m_Reset;
		private Label m_Status;

		public ComboDeviceFaultDialog(ILS2100Device device, bool activeFaults)
			: this(device, null, activeFaults)
		{
		}

		public ComboDeviceFaultDialog(ILS2100Device device, IAdlDspCommandConnection connection, bool activeFaults)
		{
			m_Device = device;
			m_Connection = connection;
			m_ActiveFaults = activeFaults;
			Text = (activeFaults ? "Active Faults - " : "Fault History - ") + device.Name;
			Size = new Size(450, 350);
			StartPosition = FormStartPosition.CenterParent;
			m_Faults = new ListBox();
			m_Faults.Dock = DockStyle.Fill;
			m_Status = new Label();
			m_Status.Dock = DockStyle.Bottom;
			m_Status.Height = 20;
			Controls.Add(m_Faults);
			Controls.Add(m_Status);
			m_Reset = EditorHelp.AddButtons(this, "Reset", delegate { ResetFaults(); }, "Close");
			m_Reset.Visible = activeFaults;
			m_Reset.Enabled = connection != null && connection.IsConnected;
			ShowFaults();
		}

		private void ShowFaults()
		{
			m_Faults.Items.Clear();
			foreach (string fault in ComboDeviceReports.ReadFaults(m_Device, m_ActiveFaults)) {
				m_Faults.Items.Add(fault);
			}
			if (m_Faults.Items.Count == 0) {
				m_Faults.Items.Add(NoFaults);
			}
		}

		/// <summary>What Reset does: sends NORMAL_RESET and lists the faults again.</summary>
		public void ResetFaults()
		{
			if (m_Connection == null || !m_Connection.IsConnected) {
				m_Status.Text = "Not connected";
				return;
			}
			ICommandReturn ret = m_Connection.ControlCommand(AdlControlCmd.NORMAL_RESET, null);
			m_Status.Text = ret == null ? "" : (ret.OK ? "Reset sent" : ret.Message);
			ShowFaults();
		}
	}

	#endregion

	#region ComboDeviceReports

	/// <summary>The device reports, each a read-only text window.</summary>
	public static class ComboDeviceReports
	{
		/// <summary>The controller's active faults or fault history; empty when no controller answers.</summary>
		internal static List<string> ReadFaults(ILS2100Device device, bool activeFaults)
		{
			ControllerState state = ControllerState.Open(device);
			if (state == null) {
				return new List<string>();
			}
			return new List<string>(activeFaults ? state.ActiveFaults : state.FaultHistory);
		}

		public static void FaultList(ILS2100Device device, Form owner, bool activeFaults)
		{
			string title = (activeFaults ? "Active Faults - " : "Fault History - ") + device.Name;
			List<string> lines = new List<string>();
			lines.Add(title);
			if (ControllerState.Open(device) == null) {
				lines.Add("No controller answers");
			} else {
				List<string> faults = ReadFaults(device, activeFaults);
				if (faults.Count == 0) {
					lines.Add(ComboDeviceFaultDialog.NoFaults);
				}
				lines.AddRange(faults);
			}
			ReportWindow.Show(owner, title, lines);
		}

		public static void DeviceHardwareReport(ILS2100Device device, Form owner)
		{
			List<string> lines = new List<string>();
			lines.Add("Device: " + device.Name);
			lines.Add("Version: " + device.ProductVersion);
			lines.Add("Subtype: " + device.ProductSubType);
			lines.Add("Redundancy: " + device.Redundancy);
			lines.Add("Communication: " + device.CommType);
			if (device.NetworkAdapters != null) {
				foreach (INetworkAdapter adapter in device.NetworkAdapters) {
					List<string> addresses = new List<string>();
					for (int channel = 0; channel < Math.Max(1, device.Redundancy); channel++) {
						IPAddress address = adapter.GetIPAddress(channel);
						addresses.Add(address == null ? "(none)" : address.ToString());
					}
					lines.Add("Network adapter " + adapter.AdapterNumber + " (" + adapter.NetworkName + "): "
						+ string.Join(", ", addresses) + ", subnet mask " + adapter.SubnetMask);
				}
			}
			ControllerState state = ControllerState.Open(device);
			if (state == null) {
				lines.Add("Controller: no controller answers");
			} else {
				lines.Add("Controller application major revision: " + state.AppMajorRevision);
				lines.Add("Controller application minor revision: " + state.AppMinorRevision);
				lines.Add("Controller DDR revision: " + state.DdrRevision);
			}
			ReportWindow.Show(owner, "Device Hardware Report - " + device.Name, lines);
		}
	}

	#endregion
}
