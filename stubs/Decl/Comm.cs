// Plain stand-in for the host program that loads the LS2100 plug-in.

namespace QuataTro.Comm
{
	public interface ISdiRevInfo
	{
		/// <summary>"MK6E", "LS2100" or "BASELOAD".</summary>
		string Name { get; }
		string Revision { get; }
	}

	public interface ICatalogInfo
	{
		string Name { get; }
	}
}
