// Plain stand-in for the host program that loads the LS2100 plug-in.

namespace QuataTro.InternalInterfaces
{
	public interface ISystemComponentInternal
	{
		void SaveRootFileOnly();
	}

	public interface IControllerDeviceInternal
	{
		string BaseLoadImagePath { get; }
		bool BuildHadErrors { get; }
	}

	public interface IComponentFrameWnd
	{
		string LocalizedHelpFileName();
	}
}
