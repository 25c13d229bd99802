// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;

namespace QuataTro.UI.Controller
{
	/// <summary>What one controller channel needs, and what was selected and downloaded to it.</summary>
	public class DownloadInfo
	{
		private NeedsDownloadState m_NeedsOfflineAppCode = NeedsDownloadState.Unknown;
		private NeedsDownloadState m_NeedsBaseLoad = NeedsDownloadState.Unknown;
		private NeedsDownloadState m_NeedsFirmware = NeedsDownloadState.Unknown;
		private NeedsDownloadState m_NeedsAppCode = NeedsDownloadState.Unknown;
		private NeedsDownloadState m_NeedsDspBootLoader = NeedsDownloadState.Unknown;
		private NeedsDownloadState m_NeedsDspFirmware = NeedsDownloadState.Unknown;
		private NeedsDownloadState m_NeedsDspParameters = NeedsDownloadState.Unknown;

		#region Needs

		public NeedsDownloadState NeedsOfflineAppCode
		{
			get { return m_NeedsOfflineAppCode; }
			set { m_NeedsOfflineAppCode = value; }
		}

		public NeedsDownloadState NeedsBaseLoad
		{
			get { return m_NeedsBaseLoad; }
			set { m_NeedsBaseLoad = value; }
		}

		public NeedsDownloadState NeedsFirmware
		{
			get { return m_NeedsFirmware; }
			set { m_NeedsFirmware = value; }
		}

		public NeedsDownloadState NeedsAppCode
		{
			get { return m_NeedsAppCode; }
			set { m_NeedsAppCode = value; }
		}

		public NeedsDownloadState NeedsDspBootLoader
		{
			get { return m_NeedsDspBootLoader; }
			set { m_NeedsDspBootLoader = value; }
		}

		public NeedsDownloadState NeedsDspFirmware
		{
			get { return m_NeedsDspFirmware; }
			set { m_NeedsDspFirmware = value; }
		}

		public NeedsDownloadState NeedsDspParameters
		{
			get { return m_NeedsDspParameters; }
			set { m_NeedsDspParameters = value; }
		}

		#endregion

		#region Selected

		public bool BaseLoadSelected { get; set; }
		public bool FirmwareSelected { get; set; }
		public bool AppCodeSelected { get; set; }
		public bool DspBootLoaderSelected { get; set; }
		public bool DspFirmwareSelected { get; set; }
		public bool DspParametersSelected { get; set; }

		/// <summary>How many of the six *Selected flags are set.</summary>
		public int DownloadsSelected
		{
			get
			{
				int count = 0;
				if (BaseLoadSelected) count++;
				if (FirmwareSelected) count++;
				if (AppCodeSelected) count++;
				if (DspBootLoaderSelected) count++;
				if (DspFirmwareSelected) count++;
				if (DspParametersSelected) count++;
				return count;
			}
		}

		#endregion

		#region Downloaded

		public bool BaseLoadDownLoaded { get; set; }
		public bool FirmwareDownloaded { get; set; }
		public bool AppCodeDownloaded { get; set; }
		public bool DspBootLoaderDownloaded { get; set; }
		public bool DspFirmwareDownloaded { get; set; }
		public bool DspParametersDownloaded { get; set; }
		public bool ErrorsOccurred { get; set; }
		public DateTime LastRebootTime { get; set; }

		#endregion
	}

}
