// Plain stand-in for the host program that loads the LS2100 plug-in.

namespace QuataTro.Util
{
	/// <summary>Common texts of the host.</summary>
	public static class GlobalResources
	{
		public static string Abort { get { return "Abort"; } }
		public static string Alarm { get { return "Alarm"; } }
		public static string AppCode { get { return "Application Code"; } }
		public static string Attributes { get { return "Attributes"; } }
		public static string BaseLoadMode { get { return "Base Load Mode"; } }
		public static string ChangedParameterValue { get { return "Changed {0} from {1} to {2}"; } }
		public static string ClickToOpenProtectedView { get { return "This view is protected. Click here to open it."; } }
		public static string CompletedBuild { get { return "Build completed: {0} error(s), {1} warning(s)."; } }
		public static string ConnectTo { get { return "Connect to {0}"; } }
		public static string ConnectingTo { get { return "Connecting to {0}..."; } }
		public static string Description { get { return "Description"; } }
		public static string EnterFullAccessPassword { get { return "Enter the full access password:"; } }
		public static string Equal { get { return "Equal"; } }
		public static string Error { get { return "Error"; } }
		public static string Failed { get { return "Failed"; } }
		public static string FaultState { get { return "Fault State"; } }
		public static string Feedbacks { get { return "Feedbacks"; } }
		public static string Firmware { get { return "Firmware"; } }
		public static string FirmwareLoadMode { get { return "Firmware Load Mode"; } }
		public static string General { get { return "General"; } }
		public static string IncorrectPassword { get { return "The password is incorrect."; } }
		public static string Loading { get { return "Loading"; } }
		public static string MajorDifference { get { return "Major Difference"; } }
		public static string Name { get { return "Name"; } }
		public static string NetworkAdapterNumber { get { return "Network Adapter {0}"; } }
		public static string NetworkAdapters { get { return "Network Adapters"; } }
		public static string No { get { return "No"; } }
		public static string NoFaults { get { return "No Faults"; } }
		public static string NoFaultsFound { get { return "No faults were found."; } }
		public static string NotCommunicating { get { return "Not Communicating"; } }
		public static string NotEqual { get { return "Not Equal"; } }
		public static string NotReady { get { return "Not Ready"; } }
		public static string Off { get { return "Off"; } }
		public static string ParameterEquality { get { return "Parameter Equality"; } }
		public static string Parameters { get { return "Parameters"; } }
		public static string PowerUp { get { return "Power Up"; } }
		public static string ProgramMode { get { return "Program Mode"; } }
		public static string Ready { get { return "Ready"; } }
		public static string RebootRequired { get { return "reboot required"; } }
		public static string References { get { return "References"; } }
		public static string ReqInfo { get { return "Requisition Information"; } }
		public static string ResetController { get { return "Resetting controller {0}."; } }
		public static string RunState { get { return "Run State"; } }
		public static string Running { get { return "Running"; } }
		public static string Scan { get { return "Scan"; } }
		public static string Start { get { return "Start"; } }
		public static string Stop { get { return "Stop"; } }
		public static string Stopping { get { return "Stopping"; } }
		public static string Trip { get { return "Trip"; } }
		public static string Unknown { get { return "Unknown"; } }
		public static string VmeRegisterIF { get { return "VME Register Interface"; } }
		public static string Yes { get { return "Yes"; } }
	}
}
