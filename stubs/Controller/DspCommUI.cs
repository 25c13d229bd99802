// Plain stand-in for the LS2100 controller.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using QuataTro.Automation;
using QuataTro.Comm.Controller;
using QuataTro.DocumentView;
using QuataTro.Util;

namespace QuataTro.UI.Dsp
{
	/// <summary>DSP downloads, uploads and connecting, with the messages a user sees.</summary>
	public static class DspCommUI
	{
		private const string ParamPrefix = "Param.";

		/// <summary>
		/// Writes the device's parameters into the DSP (its checksum and catalog name with them).
		/// Returns whether the DSP must be rebooted, which it need not.
		/// </summary>
		public static bool DownloadParameters(ILS2100Device device, IAdlDspCommandConnection connection, ProgressBarEx bar)
		{
			ControllerState state = StateOf(device, connection);
			if (state == null)
				return false;
			List<DspParameter> parameters = new List<DspParameter>();
			foreach (object item in device.DspConfig.ParameterList)
			{
				DspParameter p = item as DspParameter;
				if (p != null)
					parameters.Add(p);
			}
			List<string> keys = new List<string>(state.Values.Keys);
			foreach (string key in keys)
			{
				if (key.StartsWith(ParamPrefix))
					state.Values.Remove(key);
			}
			foreach (DspParameter p in parameters)
				state.Values[ParamPrefix + p.Name] = p.Value;
			state.ParameterChecksum = device.DspConfig.ParameterChecksum;
			state.CatalogName = device.Name;
			state.Save();
			ControllerCommUtil.Progress(bar, Math.Max(1, parameters.Count));
			Report(device, ErrorType.Information, string.Format("{0} parameters downloaded to {1} (checksum {2}).",
				parameters.Count, device.Name, state.ParameterChecksum));
			return false;
		}

		/// <summary>Downloads a DSP firmware file: DSPXBoot.* is the boot monitor, any other file the DSP firmware.</summary>
		public static bool DownloadFirmware(ILS2100Device device, IAdlDspCommandConnection connection, string filePath, ProgressBarEx bar)
		{
			if (filePath == null || !File.Exists(filePath))
			{
				Report(device, ErrorType.Error, string.Format("The DSP firmware file {0} is missing.", filePath));
				return false;
			}
			ControllerState state = StateOf(device, connection);
			if (state == null)
				return false;
			DateTime date = File.GetLastWriteTime(filePath);
			if (Path.GetFileName(filePath).StartsWith("DSPXBoot", StringComparison.OrdinalIgnoreCase))
			{
				state.BootMonitorVersion = device.DspConfig.DspPatternProperties.BootMonitorVersion;
				state.BootMonitorDate = date;
			}
			else
			{
				state.DspFirmwareType = device.DspConfig.DspPatternProperties.FirmwareIdent;
				state.DspFirmwareVersion = device.ProductVersion;
				state.DspFirmwareDate = date;
			}
			state.Save();
			ControllerCommUtil.Progress(bar, 100);
			Report(device, ErrorType.Information, string.Format("{0} downloaded to {1}.", Path.GetFileName(filePath), device.Name));
			return true;
		}

		/// <summary>True when connected; when ask, the user is asked first. Connect errors are shown.</summary>
		public static bool ConnectToDevice(ILS2100Device device, Form owner, bool ask)
		{
			DeviceConnection connection = device.DeviceConnection;
			if (connection.IsConnected)
				return true;
			if (ask && MessageBox.Show(owner, string.Format(GlobalResources.ConnectTo, device.Name) + "?", Application.ProductName,
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return false;
			if (device.NetworkAdapters.Count > 0)
				connection.IPAddress = device.NetworkAdapters[0].GetIPAddress(0);
			try
			{
				connection.Connect();
			}
			catch (Exception e)
			{
				MessageBox.Show(owner, e.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return connection.IsConnected;
		}

		/// <summary>Reads the parameter values the DSP holds into the device.</summary>
		public static void UploadParameters(ILS2100Device device, Form owner, IDocument document)
		{
			if (!ConnectToDevice(device, owner, true))
				return;
			ControllerState state = StateOf(device, device.DspCommandConnection);
			if (state == null)
			{
				MessageBox.Show(owner, string.Format("The DSP of {0} does not answer.", device.Name), Application.ProductName,
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			List<DspParameter> changed = new List<DspParameter>();
			foreach (object item in device.DspConfig.ParameterList)
			{
				DspParameter p = item as DspParameter;
				string value;
				if (p != null && state.Values.TryGetValue(ParamPrefix + p.Name, out value) && value != p.Value)
				{
					p.Value = value;
					changed.Add(p);
				}
			}
			if (changed.Count > 0)
			{
				device.DspConfig.AddChangeHistoryEntry(string.Format("{0} parameter values uploaded from the controller", changed.Count));
				document.CTS.SetModifiedNoUndo(true);
				foreach (DspParameter p in changed)
					document.UpdateAllViews(null, p, UpdateFlag.RUNTIME_CHANGED);
			}
			MessageBox.Show(owner, string.Format("Parameters uploaded from {0}: {1} value(s) changed.", device.Name, changed.Count),
				Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		#region Helpers

		private static ControllerState StateOf(ILS2100Device device, IAdlDspCommandConnection connection)
		{
			AdlDspCommandConnection own = connection as AdlDspCommandConnection;
			ControllerState state = own == null ? null : own.State;
			if (state == null)
				Report(device, ErrorType.Error, string.Format("The DSP of {0} does not answer (not connected, or no controller).", device.Name));
			return state;
		}

		private static void Report(ILS2100Device device, ErrorType type, string message)
		{
			if (device.ErrorContext != null)
				device.ErrorContext.ReportError(device.Location, type, message);
		}

		#endregion
	}
}
