// Plain stand-in for the host program that loads the LS2100 plug-in.
using System.Drawing;

namespace QuataTro.UI.Dsp
{
	/// <summary>Texts and pictures of the DSP windows.</summary>
	public static class DspUIResources
	{
		private static Image s_KeypadBackground;

		/// <summary>A blank 300x200 picture, made once.</summary>
		public static Image KeypadBackground
		{
			get
			{
				if (s_KeypadBackground == null)
				{
					s_KeypadBackground = new Bitmap(300, 200);
				}
				return s_KeypadBackground;
			}
		}

		public static string DeviceRunningError { get { return "The device is running. Stop it before downloading to the DSP."; } }
		public static string NoOverridesExistInTool { get { return "No parameter overrides exist in the tool."; } }
		public static string OverrideListOffline { get { return "The override list can only be read while the device is online."; } }
		public static string ReadOverrideListWhenChecksumsNotEqual { get { return "The parameter checksums of the tool and the device are not equal. Do you want to read the override list anyway?"; } }
	}
}
