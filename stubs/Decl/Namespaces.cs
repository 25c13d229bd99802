// Plain stand-in for the host program that loads the LS2100 plug-in.
// The plug-in imports these namespaces; no host type of the stand-in lives in them.

namespace QuataTro
{
	internal static class RootNamespaceMarker
	{
	}
}

namespace QuataTro.Reports
{
	internal static class ReportsNamespaceMarker
	{
	}
}

namespace QuataTro.UI.DeviceCollection
{
	internal static class DeviceCollectionNamespaceMarker
	{
	}
}
