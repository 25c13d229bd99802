// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;

namespace QuataTro.Automation
{
	public enum AccessRight
	{
		Setup,
		Maintenance,
		ModifyData,
		ModifyDesign
	}

	public enum CommType
	{
		Ethernet,
		PCIP
	}

	public enum ComponentType
	{
		Creation,
		LS2100Device
	}

	public enum ErrorType
	{
		Normal,
		Information,
		Warning,
		Error,
		NonFatal,
		Fatal,
		Other
	}

	public enum AdlControlCmd
	{
		RESET,
		NORMAL_RESET,
		CHANGE_PUMP,
		CHANGE_BLOWER
	}

	public enum AdlMemoryType
	{
		LiveData
	}

	public enum SdiConnectionType
	{
		None,
		Normal,
		Egd,
		Gsoe,
		NSsp,
		Sd6000_Boot,
		Sd6000_Serialize
	}

	/// <summary>State of the controller's configuration; the default value is UpAndRunning.</summary>
	public enum SysConfigState
	{
		UpAndRunning,
		Failed,
		LoadConfig,
		PowerUp
	}

	[Flags]
	public enum SampleFlagType
	{
		/// <summary>Any of these bits marks a sample that holds no valid value.</summary>
		ValidCountMask = 0xFF
	}

	public enum DspValueAttribute
	{
		CALC_DSP_ATTRIBUTES
	}
}
