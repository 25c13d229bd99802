// Plain stand-in for the LS2100 controller.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using QuataTro.Automation;
using QuataTro.Comm.Controller;
using QuataTro.InternalInterfaces;
using QuataTro.Util;

namespace QuataTro.Comm.Controller
{
	/// <summary>Downloads to the controller; each one changes the ControllerState the way the download scan reads it back.</summary>
	public static class ControllerCommUtil
	{
		#region Downloads

		/// <summary>True as soon as the controller answers again at the channel's address.</summary>
		public static bool WaitForControllerToReboot(ILS2100Device device, int channel, IErrorContext ec, ProgressBarEx bar, DateTime rebootTime)
		{
			ControllerState state = OpenAt(device, channel, ec);
			if (state == null)
				return false;
			Progress(bar, 1);
			Report(ec, device, ErrorType.Information, string.Format("The controller of {0} ({1}) answers again after the reboot at {2}.",
				device.Name, device.ChannelName(channel), rebootTime));
			return true;
		}

		/// <summary>Downloads the base load image of the device's version (IControllerDeviceInternal.BaseLoadImagePath).</summary>
		public static bool DownloadControllerBaseLoad(ILS2100Device device, int channel, IErrorContext ec, ProgressBarEx bar, out bool rebootWithAppCode)
		{
			rebootWithAppCode = false;
			IControllerDeviceInternal internalDevice = device as IControllerDeviceInternal;
			string path = internalDevice == null ? null : internalDevice.BaseLoadImagePath;
			if (path == null || !File.Exists(path))
			{
				Report(ec, device, ErrorType.Error, string.Format("The base load image {0} is missing.", path));
				return false;
			}
			ControllerState state = OpenAt(device, channel, ec);
			if (state == null)
				return false;
			Report(ec, device, ErrorType.Information, string.Format("Downloading base load {0} to {1} ({2}).",
				Path.GetFileName(path), device.Name, device.ChannelName(channel)));
			state.BaseLoadRevision = BaseLoadRevision(path);
			state.Save();
			Progress(bar, 10);
			Report(ec, device, ErrorType.Information, string.Format("Base load revision {0} downloaded.", state.BaseLoadRevision));
			return true;
		}

		/// <summary>Downloads the firmware of the device's product version.</summary>
		public static bool DownloadControllerFirmware(ILS2100Device device, int channel, IErrorContext ec, ProgressBarEx bar, bool reboot)
		{
			ControllerState state = OpenAt(device, channel, ec);
			if (state == null)
				return false;
			Report(ec, device, ErrorType.Information, string.Format("Downloading firmware {0} to {1} ({2}).",
				device.ProductVersion, device.Name, device.ChannelName(channel)));
			state.FirmwareRevision = FirmwareRevision(device.ProductVersion);
			if (reboot)
				state.RecordReboot();
			state.Save();
			Progress(bar, 10);
			Report(ec, device, ErrorType.Information, string.Format("Firmware revision {0} downloaded{1}.",
				state.FirmwareRevision, reboot ? "; the controller reboots" : ""));
			return true;
		}

		/// <summary>Downloads the built application (Output/Controller.dar) and its revisions.</summary>
		public static bool DownloadControllerAppCode(ILS2100Device device, int channel, IErrorContext ec, ProgressBarEx bar, bool reboot)
		{
			string dar = Path.Combine(Path.Combine(device.WorkingDirectory, "Output"), "Controller.dar");
			if (!File.Exists(dar))
			{
				Report(ec, device, ErrorType.Error, string.Format("The application code {0} is missing; build the device first.", dar));
				return false;
			}
			ControllerState state = OpenAt(device, channel, ec);
			if (state == null)
				return false;
			Report(ec, device, ErrorType.Information, string.Format("Downloading application code ({0} bytes) to {1} ({2}).",
				new FileInfo(dar).Length, device.Name, device.ChannelName(channel)));
			state.AppMajorRevision = device.MajorRevision.Seconds;
			state.AppMinorRevision = device.MinorRevision.Seconds;
			state.FlashMajorRevision = device.MajorRevision.Seconds;
			state.FlashMinorRevision = device.MinorRevision.Seconds;
			state.DdrRevision = device.DynamicDataRecorders.DdrRevision.Seconds;
			if (reboot)
				state.RecordReboot();
			state.Save();
			Progress(bar, 10);
			Report(ec, device, ErrorType.Information, string.Format("Application code of {0} downloaded{1}.",
				device.MinorRevision.ToLocalDateTime(), reboot ? "; the controller reboots" : ""));
			return true;
		}

		/// <summary>Sets the controller's network addresses (channel of every adapter) over the serial port.</summary>
		public static bool SetDeviceIPAddresses(ILS2100Device device, CommPort port, int channel, out string statusMessage, ProgressBarEx bar)
		{
			ControllerState state = ControllerState.Open(device);
			if (state == null)
			{
				statusMessage = string.Format("No LS2100 controller answers on {0} (no controller.txt in {1}).", port.Port, device.WorkingDirectory);
				return false;
			}
			if (bar != null)
				bar.PerformStep();
			List<string> addresses = new List<string>();
			foreach (INetworkAdapter adapter in device.NetworkAdapters)
			{
				IPAddress address = adapter.GetIPAddress(channel);
				if (address != null)
					addresses.Add(address.ToString());
				if (bar != null)
					bar.PerformStep();
			}
			state.IPAddresses = addresses;
			state.Save();
			if (bar != null)
				bar.PerformStep();
			statusMessage = string.Format("The controller of {0} now answers at {1} (set over {2}).",
				device.Name, string.Join(", ", addresses.ToArray()), port.Port);
			return true;
		}

		#endregion

		#region Revisions as the download scan compares them

		/// <summary>"V01.02.003" gives "0102003" (characters 1-2, 4-5 and 7-9).</summary>
		private static string FirmwareRevision(string productVersion)
		{
			if (productVersion == null || productVersion.Length < 10)
				return productVersion ?? "";
			return productVersion.Substring(1, 2) + productVersion.Substring(4, 2) + productVersion.Substring(7, 3);
		}

		/// <summary>The last eight characters of the image's file name with dots at 4 and 7 ("03080204" gives "0308.02.04").</summary>
		private static string BaseLoadRevision(string imagePath)
		{
			string name = Path.GetFileNameWithoutExtension(imagePath);
			if (name.Length <= 8)
				return name;
			StringBuilder sb = new StringBuilder(name.Substring(name.Length - 8));
			sb.Insert(4, '.');
			sb.Insert(7, '.');
			return sb.ToString();
		}

		#endregion

		#region Helpers

		/// <summary>The state of the controller answering at the channel's address of the first adapter, or null with an error.</summary>
		private static ControllerState OpenAt(ILS2100Device device, int channel, IErrorContext ec)
		{
			IPAddress address = device.NetworkAdapters.Count > 0 ? device.NetworkAdapters[0].GetIPAddress(channel) : null;
			ControllerState state = ControllerState.Open(device);
			if (state == null || !state.AnswersAt(address))
			{
				Report(ec, device, ErrorType.Error, string.Format("No LS2100 controller answers at {0} ({1}).", address,
					state == null ? "no controller.txt in " + device.WorkingDirectory : "it answers at " + string.Join(";", state.IPAddresses.ToArray())));
				return null;
			}
			return state;
		}

		private static void Report(IErrorContext ec, ILS2100Device device, ErrorType type, string message)
		{
			if (ec != null)
				ec.ReportError(device.Location, type, message);
		}

		/// <summary>Runs the bar from 0 to steps (the bar may be null).</summary>
		internal static void Progress(ProgressBarEx bar, int steps)
		{
			if (bar == null)
				return;
			bar.Step = 1;
			bar.SetRange(0, steps, 0);
			for (int i = 0; i < steps; i++)
				bar.PerformStep();
		}

		#endregion
	}
}

namespace QuataTro.Comm.Dsp
{
	public static class DspComm
	{
		/// <summary>Unknown while not connected, else whether the controller holds the device's parameter checksum.</summary>
		public static Tristate DeviceChecksumsAreEqual(ILS2100Device device, IAdlDspCommandConnection connection)
		{
			AdlDspCommandConnection own = connection as AdlDspCommandConnection;
			ControllerState state = own == null ? null : own.State;
			if (state == null)
				return Tristate.Unknown;
			return state.ParameterChecksum == device.DspConfig.ParameterChecksum ? Tristate.True : Tristate.False;
		}

		/// <summary>True when the connected controller reports the drive running.</summary>
		public static bool IsDeviceRunning(IAdlDspCommandConnection connection)
		{
			AdlDspCommandConnection own = connection as AdlDspCommandConnection;
			ControllerState state = own == null ? null : own.State;
			return state != null && state.Running;
		}
	}
}
