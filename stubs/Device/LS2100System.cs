// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using QuataTro.Config.ProductDef;
using QuataTro.Util;

namespace QuataTro.Automation
{
	/// <summary>
	/// The system: keeps each device in &lt;WorkingDirectory&gt;\&lt;name&gt;\device.xml and makes new ones
	/// from the templates of the install tree.
	/// </summary>
	public class LS2100System : ISystem
	{
		#region Fields

		private string m_WorkingDirectory;
		private List<LS2100Device> m_Devices = new List<LS2100Device>();
		private Repository m_Repository = new Repository();

		#endregion

		public LS2100System(string workingDirectory)
		{
			m_WorkingDirectory = Path.GetFullPath(workingDirectory);
			Directory.CreateDirectory(m_WorkingDirectory);
		}

		#region ISystem

		public string WorkingDirectory
		{
			get { return m_WorkingDirectory; }
		}

		public Repository RepositoryReaderWriter
		{
			get { return m_Repository; }
		}

		/// <summary>A descriptor listing one product type per subtype folder of the install tree.</summary>
		public IComponentDescriptor GetComponentDescriptor(string name, ComponentType type)
		{
			ComponentDescriptor descriptor = new ComponentDescriptor();
			descriptor.Name = name;
			string root = InstallInfo.LS2100Directory;
			if (Directory.Exists(root))
			{
				string[] subTypes = Directory.GetDirectories(root);
				Array.Sort(subTypes, StringComparer.Ordinal);
				foreach (string dir in subTypes)
				{
					string subType = Path.GetFileName(dir);
					descriptor.AddProductType(new ProductTypeInfo("LS2100 " + subType, InstallInfo.SubTypeVersions(type.ToString(), subType), dir));
				}
			}
			return descriptor;
		}

		/// <summary>
		/// Makes the device folder and its device.xml from the version's Template.xml. Without a
		/// template the device is still made, with an error in its ErrorContext.
		/// </summary>
		public ISystemComponent AddDevice(IComponentDescriptor descriptor)
		{
			ComponentDescriptor desc = (ComponentDescriptor)descriptor;
			string name = (desc.Name ?? "").Trim();
			if (name.Length == 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
				throw new GEException("'{0}' is not a valid device name.", name);
			if (Find(name) != null || Directory.Exists(DeviceDirectory(name)))
				throw new GEException("A device named {0} already exists.", name);

			LS2100Device device = new LS2100Device(this, name);
			string template = Path.Combine(InstallInfo.LS2100Directory, desc.SubType ?? "", desc.Version ?? "", LS2100Device.TemplateFileName);
			if (File.Exists(template))
			{
				device.Load(template);
			}
			else
			{
				device.ErrorContext.ReportError(device.Location, ErrorType.Error,
					string.Format("Product {0} version {1} has no device template ({2}).", desc.SubType, desc.Version, template));
			}
			device.SetProduct(desc.Version, desc.SubType);
			Directory.CreateDirectory(device.WorkingDirectory);
			device.Save();
			m_Devices.Add(device);
			return device;
		}

		/// <summary>Reads &lt;WorkingDirectory&gt;\&lt;name&gt;\device.xml (each device is read once and then shared).</summary>
		public ISystemComponent OpenDevice(string name, IErrorContext errorContext, object refer)
		{
			LS2100Device device = Find(name);
			if (device != null)
				return device;

			string file = DeviceFile(name);
			if (!File.Exists(file))
				throw new FileNotFoundException(string.Format("Device {0} not found: {1} does not exist.", name, file), file);

			device = new LS2100Device(this, name);
			device.Load(file);
			m_Devices.Add(device);
			return device;
		}

		/// <summary>Removes the device folder with everything in it.</summary>
		public void DeleteDevice(string name)
		{
			LS2100Device device = Find(name);
			if (device != null)
				m_Devices.Remove(device);
			string dir = DeviceDirectory(name);
			if (Directory.Exists(dir))
				Directory.Delete(dir, true);
		}

		#endregion

		/// <summary>The name, type and location of a stored device (used by the start program).</summary>
		public IDeviceInfo GetDeviceInfo(string name)
		{
			if (Find(name) == null && !File.Exists(DeviceFile(name)))
				throw new FileNotFoundException(string.Format("Device {0} not found in {1}.", name, m_WorkingDirectory), DeviceFile(name));
			return new DeviceInfo(name);
		}

		#region Helpers

		internal string DeviceDirectory(string name)
		{
			return Path.Combine(m_WorkingDirectory, name);
		}

		private string DeviceFile(string name)
		{
			return Path.Combine(DeviceDirectory(name), LS2100Device.DeviceFileName);
		}

		private LS2100Device Find(string name)
		{
			foreach (LS2100Device device in m_Devices)
			{
				if (string.Equals(device.Name, name, StringComparison.OrdinalIgnoreCase))
					return device;
			}
			return null;
		}

		#endregion
	}

	/// <summary>The name, type and version of a device to create.</summary>
	public class ComponentDescriptor : IMultiProductComponentDescriptor
	{
		private ArrayList m_ProductTypes = new ArrayList();
		private string m_Name;
		private string m_Version;
		private string m_SubType;

		public IEnumerable ProductTypesInfo
		{
			get { return m_ProductTypes; }
		}

		public string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public string Version
		{
			get { return m_Version; }
			set { m_Version = value; }
		}

		public string SubType
		{
			get { return m_SubType; }
			set { m_SubType = value; }
		}

		/// <summary>Takes the product type's subtype, and its newest version unless one is set.</summary>
		public void SetVersions(IProductTypeInfo info)
		{
			m_SubType = Path.GetFileName(info.ProductDirectory);
			if (string.IsNullOrEmpty(m_Version))
			{
				foreach (string version in info.Versions)
					m_Version = version;
			}
		}

		internal void AddProductType(ProductTypeInfo info)
		{
			m_ProductTypes.Add(info);
		}
	}

	/// <summary>One product subtype of the install tree.</summary>
	public class ProductTypeInfo : IProductTypeInfo
	{
		private string m_Description;
		private string[] m_Versions;
		private string m_Directory;

		public ProductTypeInfo(string description, string[] versions, string directory)
		{
			m_Description = description;
			m_Versions = versions;
			m_Directory = directory;
		}

		public string ProductDescription
		{
			get { return m_Description; }
		}

		public IEnumerable Versions
		{
			get { return m_Versions; }
		}

		public string ProductDirectory
		{
			get { return m_Directory; }
		}
	}

	/// <summary>What the system tells a proxy about one of its devices.</summary>
	public class DeviceInfo : IDeviceInfo
	{
		private string m_Name;

		public DeviceInfo(string name)
		{
			m_Name = name;
		}

		public ComponentType DeviceType
		{
			get { return ComponentType.LS2100Device; }
		}

		public string Name
		{
			get { return m_Name; }
		}

		public Locator Location
		{
			get { return new Locator("LS2100Device:" + m_Name); }
		}
	}

	/// <summary>The system's configuration repository; builds hold its summary lock.</summary>
	public class Repository
	{
		private object m_SummarySyncRoot = new object();

		public object ConfigServerGetSummarySyncRoot
		{
			get { return m_SummarySyncRoot; }
		}
	}
}
