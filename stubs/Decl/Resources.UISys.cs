// Plain stand-in for the host program that loads the LS2100 plug-in.

namespace QuataTro.UI.Sys
{
	/// <summary>Texts of the component windows.</summary>
	public static class ComponentUIResources
	{
		public static string Attribute { get { return "Attribute"; } }
		public static string BaseLoad { get { return "Base Load"; } }
		public static string ChangingPropertyWhileOnline { get { return "Device {0} is online. Do you want to change {1} while online?"; } }
		public static string ConnectedTo { get { return "Connected to {0} ({1})"; } }
		public static string ControlState { get { return "Control State"; } }
		public static string ControllerBaseLoadCaveat { get { return "Downloading the base load stops the controller and reboots it. The controller does not run its application until the download is complete."; } }
		public static string ControllerDiagnostic { get { return "Controller Diagnostic"; } }
		public static string ControllerEquality { get { return "Controller Equality"; } }
		public static string ControllerFirmwareCaveat { get { return "Downloading the firmware stops the controller and reboots it. The controller does not run its application until the download is complete."; } }
		public static string ControllerOfflineAppCodeCaveat { get { return "The application code is downloaded offline: the controller stops and reboots with the new application code."; } }
		public static string ControllerOnlineAppCodeCaveat { get { return "The application code is downloaded online: the controller keeps running and changes to the new application code."; } }
		public static string ControllerTime { get { return "Controller Time"; } }
		public static string DDREquality { get { return "DDR Equality"; } }
		public static string DesignatedController { get { return "Designated Controller"; } }
		public static string DeviceInitCompleted { get { return "Device initialization completed."; } }
		public static string DeviceInitErrorsBeforeStarted { get { return "There are {0} error(s). Correct them before initializing the device."; } }
		public static string DeviceInitFailed { get { return "Device initialization failed."; } }
		public static string DeviceInitStarted { get { return "Device initialization started."; } }
		public static string DownloadAbortedByUser { get { return "The download was aborted by the user."; } }
		public static string DownloadCompleted { get { return "Download completed: {0} error(s), {1} warning(s)."; } }
		public static string DownloadCompletedWithErrors { get { return "The download completed with {0} error(s)."; } }
		public static string DownloadScanAbortedByUser { get { return "The download scan was aborted by the user."; } }
		public static string DownloadStarted { get { return "Download started."; } }
		public static string DownloadStopTip { get { return "Stops the download after the current step."; } }
		public static string DownloadUnableGoOnline { get { return "Unable to go online with the device."; } }
		public static string DownloadingDspParameters { get { return "Downloading DSP parameters to {0} {1}"; } }
		public static string DownloadingProcAppCode { get { return "Downloading application code to {0} {1}"; } }
		public static string DownloadingProcBaseLoad { get { return "Downloading base load to {0} {1}"; } }
		public static string DownloadingProcFirmware { get { return "Downloading firmware to {0} {1}"; } }
		public static string DspDownloadCaveat { get { return "Downloading to the DSP stops the DSP while the download runs."; } }
		public static string FrameIdleTime { get { return "Frame Idle Time"; } }
		public static string FrameSync { get { return "Frame Sync"; } }
		public static string HeartBeat { get { return "Heartbeat"; } }
		public static string InitializingDevice { get { return "Initializing Device"; } }
		public static string NTPConfigurationModeChangedDetected { get { return "The NTP configuration mode has changed. Download to the device."; } }
		public static string NetPropertiesChangedDetected { get { return "The properties of network {0} have changed. Download to the device."; } }
		public static string NewAddressMayNotBeNotReachable { get { return "The new address {0} (subnet mask {1}) may not be reachable from this computer."; } }
		public static string NewAddressNotReachable { get { return "The new address {0} (subnet mask {1}) is not reachable from this computer."; } }
		public static string NtpPrimaryServerChangedDetected { get { return "The NTP primary server has changed. Download to the device."; } }
		public static string NtpSecondaryServerChangedDetected { get { return "The NTP secondary server has changed. Download to the device."; } }
		public static string NumberofForcedVariables { get { return "Number of Forced Variables"; } }
		public static string QuestionAbortScan { get { return "Do you want to abort the scan?"; } }
		public static string ResetDevice { get { return "Resetting device"; } }
		public static string ScanErrors { get { return "The scan found {0} error(s)."; } }
		public static string ScanningForDownloadNeeded { get { return "Scanning {0} {1} for needed downloads"; } }
		public static string SureYouWantToDownload { get { return "Are you sure you want to download?"; } }
		public static string SystemIdleTime { get { return "System Idle Time"; } }
		public static string ToBeDownloadedAddressMayNotBeNotReachable { get { return "The address to be downloaded {0} (subnet mask {1}) may not be reachable from this computer."; } }
		public static string ToBeDownloadedAddressNotReachable { get { return "The address to be downloaded {0} (subnet mask {1}) is not reachable from this computer."; } }
		public static string UDHCommunicator { get { return "UDH Communicator"; } }
		public static string XController { get { return "Controller {0}"; } }
	}
}
