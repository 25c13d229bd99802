// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;

namespace QuataTro.UI.Controller
{
	/// <summary>
	/// Whether an item needs a download. The order ranks the states: a parent node in the
	/// download tree shows the highest state of its children, and the value is its image index.
	/// </summary>
	public enum NeedsDownloadState
	{
		Unknown,
		No,
		Yes,
		Always,
		NoMatchingFilesFound,
		None = No
	}
}
