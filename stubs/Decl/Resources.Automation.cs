// Plain stand-in for the host program that loads the LS2100 plug-in.

namespace QuataTro.Automation
{
	/// <summary>Texts of host exceptions; {n} marks where GEException puts its arguments.</summary>
	public static class ExceptionResources
	{
		public static string FailedToOpenComponent { get { return "Failed to open component {0}."; } }
		public static string ProtectionAuthorizeCancelled { get { return "Authorization was cancelled."; } }
		public static string ErrorLimitExceeded { get { return "The error limit was exceeded."; } }
		public static string InsufficientPrivilege { get { return "Insufficient privilege for {0}."; } }
		public static string CorruptConfigFile { get { return "The configuration file is corrupt."; } }
	}
}
