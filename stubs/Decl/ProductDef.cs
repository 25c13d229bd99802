// Plain stand-in for the host program that loads the LS2100 plug-in.
using System.Collections;

namespace QuataTro.Config.ProductDef
{
	public interface IProductTypeInfo
	{
		string ProductDescription { get; }
		/// <summary>The version names (string).</summary>
		IEnumerable Versions { get; }
		string ProductDirectory { get; }
	}

	public interface IBlockLibraryInfo
	{
		string Name { get; }
		string Description { get; }
	}
}
