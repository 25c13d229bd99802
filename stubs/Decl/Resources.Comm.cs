// Plain stand-in for the host program that loads the LS2100 plug-in.

namespace QuataTro.Comm
{
	/// <summary>Texts of the device communications.</summary>
	public static class DeviceCommunicationsResources
	{
		/// <summary>{0} device name, {1} channel name, {2} further detail.</summary>
		public static string ErrorConnectingToController { get { return "Error connecting to controller {0} {1}.{2}"; } }
	}
}
