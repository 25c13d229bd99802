// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Configuration;
using System.IO;

namespace QuataTro.Util
{
	/// <summary>
	/// Where the LS2100 product install tree is: one folder per product subtype, each holding one
	/// folder per product version (V01.00.000, ...).
	/// </summary>
	public static class InstallInfo
	{
		/// <summary>
		/// The app setting "LS2100Directory" (a relative path is taken from the program's folder),
		/// else install\LS2100 beside the program.
		/// </summary>
		public static string LS2100Directory
		{
			get
			{
				string baseDir = AppDomain.CurrentDomain.BaseDirectory;
				string setting = ConfigurationManager.AppSettings["LS2100Directory"];
				if (string.IsNullOrEmpty(setting))
					return Path.Combine(baseDir, "install", "LS2100");
				return Path.GetFullPath(Path.Combine(baseDir, setting));
			}
		}

		/// <summary>The sorted version folder names of one product subtype.</summary>
		public static string[] SubTypeVersions(string componentType, string subType)
		{
			string dir = Path.Combine(LS2100Directory, subType);
			if (!Directory.Exists(dir))
				return new string[0];

			string[] versions = Directory.GetDirectories(dir);
			for (int i = 0; i < versions.Length; i++)
				versions[i] = Path.GetFileName(versions[i]);
			Array.Sort(versions, StringComparer.Ordinal);
			return versions;
		}
	}
}
