// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace QuataTro.UI.Controller
{
	/// <summary>Texts of the controller windows.</summary>
	public static class ControllerUIResources
	{
		private static ResourceManager s_ResourceManager;

		/// <summary>
		/// Looks a name up among the text properties of this class; any other name gives null.
		/// </summary>
		public static ResourceManager ResourceManager
		{
			get
			{
				if (s_ResourceManager == null)
				{
					s_ResourceManager = new TextPropertyResourceManager(typeof(ControllerUIResources));
				}
				return s_ResourceManager;
			}
		}

		public static string CannotUpgradeWhileOnline { get { return "Device {0} is online. Take it offline before upgrading it in {1}."; } }
		public static string ChangingIPAddressWhileOnline { get { return "Device {0} is online. Do you want to change its IP address while online?"; } }
		public static string ChangingRedundancyWhileOnline { get { return "Device {0} is online. Do you want to change its redundancy while online?"; } }
		public static string ConfigurationRequiresBuild { get { return "The configuration of {0} has changed and must be built. Build it now?"; } }
		public static string ConfigurationRequiresSave { get { return "The configuration of {0} has changed and must be saved. Save it now?"; } }
		public static string DdrWarnIfDownloadWithMinorDiff { get { return "The dynamic data recorders differ from the controller's. Do you want to download them?"; } }
		public static string DownloadBuildUnsuccessful { get { return "The build was not successful, so nothing was downloaded. "; } }
		public static string DownloadErrors { get { return "The download finished with {0} error(s)."; } }
		public static string DownloadSuccess { get { return "{0} downloaded successfully."; } }
		public static string DynamicDataRecorders { get { return "Dynamic Data Recorders"; } }
		public static string NoDdrDownloadWithMajorDiff { get { return "The dynamic data recorders cannot be downloaded while the application differs from the controller's. Download the application first."; } }
		public static string StartingBuild { get { return "Starting build."; } }
		public static string StartingDynamicDataRecorderDownload { get { return "Starting the dynamic data recorder download."; } }
		public static string UpgradeSuccessful { get { return "Upgraded from {0} to {1}. The previous configuration was saved in {2}."; } }
		public static string UpgradeWithErrors { get { return "The upgrade from {0} to {1} finished with errors."; } }

		/// <summary>A resource manager whose resources are the static string properties of a class.</summary>
		private class TextPropertyResourceManager : ResourceManager
		{
			private Type m_Type;

			public TextPropertyResourceManager(Type type)
			{
				m_Type = type;
			}

			public override string GetString(string name, CultureInfo culture)
			{
				return GetObject(name, culture) as string;
			}

			/// <summary>
			/// The culture argument is ignored in this stub, so every culture gets the same English
			/// text, unlike ResourceManager, which looks the name up in the resources for that
			/// culture and falls back toward the neutral culture.
			/// </summary>
			public override object GetObject(string name, CultureInfo culture)
			{
				// A null name gives null in this stub, unlike ResourceManager, which throws
				// ArgumentNullException.
				if (name == null)
				{
					return null;
				}
				PropertyInfo property = m_Type.GetProperty(name, BindingFlags.Public | BindingFlags.Static);
				if (property == null || property.PropertyType != typeof(string))
				{
					return null;
				}
				return property.GetValue(null, null);
			}
		}
	}
}

namespace QuataTro.UI.Controller.ComboDeviceUI
{
	/// <summary>Texts of the combo device (controller with DSP) windows.</summary>
	public static class ComboDeviceUIResources
	{
		public static string ACLController { get { return "ACL Controller"; } }
		public static string ConfigurationVariablesReport { get { return "Configuration Variables Report"; } }
		public static string Controller { get { return "Controller {0}"; } }
		public static string DownloadingDspBootLoaderFirmware { get { return "Downloading DSP boot loader firmware"; } }
		public static string DownloadingDspFirmware { get { return "Downloading DSP firmware"; } }
		public static string DspBootLoader { get { return "DSP Boot Loader"; } }
		public static string DspController { get { return "DSP Controller"; } }
		public static string DspFirmware { get { return "DSP Firmware"; } }
	}
}
