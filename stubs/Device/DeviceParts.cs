// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using QuataTro.Config.ProductDef;

namespace QuataTro.Automation
{
	#region Network

	public class NetworkAdapterList : IEnumerable
	{
		private List<NetworkAdapter> m_Items = new List<NetworkAdapter>();

		public INetworkAdapter this[int index]
		{
			get { return m_Items[index]; }
		}

		public int Count
		{
			get { return m_Items.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		internal void Add(NetworkAdapter adapter)
		{
			m_Items.Add(adapter);
		}
	}

	/// <summary>One network adapter of the device: one address per channel (R, S, T).</summary>
	public class NetworkAdapter : INetworkAdapter
	{
		private int m_Number;
		private string m_NetworkName;
		private string m_SubnetMask;
		private NetworkInfo m_Network;
		private List<string> m_Addresses;

		internal NetworkAdapter(int number, string networkName, string subnetMask, string gateway, List<string> addresses)
		{
			m_Number = number;
			m_NetworkName = networkName;
			m_SubnetMask = subnetMask;
			m_Network = new NetworkInfo(gateway);
			m_Addresses = addresses;
		}

		#region Properties

		public int AdapterNumber
		{
			get { return m_Number; }
		}

		public string NetworkName
		{
			get { return m_NetworkName; }
		}

		/// <summary>The address of channel R, as text (edited in the General tab).</summary>
		public string IPAddress
		{
			get { return m_Addresses.Count > 0 ? m_Addresses[0] : ""; }
			set
			{
				if (m_Addresses.Count == 0)
					m_Addresses.Add("");
				m_Addresses[0] = (value ?? "").Trim();
			}
		}

		public string SubnetMask
		{
			get { return m_SubnetMask; }
			set { m_SubnetMask = (value ?? "").Trim(); }
		}

		public NetworkInfo Network
		{
			get { return m_Network; }
		}

		internal List<string> Addresses
		{
			get { return m_Addresses; }
		}

		#endregion

		/// <summary>The address of a channel, or null when it has none.</summary>
		public System.Net.IPAddress GetIPAddress(int channel)
		{
			System.Net.IPAddress address;
			if (channel < 0 || channel >= m_Addresses.Count || !System.Net.IPAddress.TryParse(m_Addresses[channel], out address))
				return null;
			return address;
		}

		/// <summary>The channel that has this address (0 when none has).</summary>
		public int ChannelNumber(System.Net.IPAddress address)
		{
			for (int i = 0; address != null && i < m_Addresses.Count; i++)
			{
				if (m_Addresses[i] == address.ToString())
					return i;
			}
			return 0;
		}

		public void Validate(ref IErrorContext ec)
		{
			System.Net.IPAddress parsed;
			if (IPAddress.Length == 0)
				ec.ReportError(this, ErrorType.Error, string.Format("Network adapter {0} has no IP address", m_Number));
			foreach (string text in m_Addresses)
			{
				if (text.Length > 0 && !System.Net.IPAddress.TryParse(text, out parsed))
					ec.ReportError(this, ErrorType.Error, string.Format("Network adapter {0}: '{1}' is not an IP address", m_Number, text));
			}
			if (!System.Net.IPAddress.TryParse(m_SubnetMask, out parsed))
				ec.ReportError(this, ErrorType.Error, string.Format("Network adapter {0}: '{1}' is not a subnet mask", m_Number, m_SubnetMask));
		}

		public override string ToString()
		{
			return string.Format("Network adapter {0}", m_Number);
		}
	}

	/// <summary>The network an adapter is on.</summary>
	public class NetworkInfo
	{
		private string m_Gateway;

		internal NetworkInfo(string gateway)
		{
			m_Gateway = gateway;
		}

		public string GatewayIPAddress
		{
			get { return m_Gateway; }
		}

		public override string ToString()
		{
			return m_Gateway;
		}
	}

	public class NtpConfiguration
	{
		private bool m_Override;

		/// <summary>True when the device keeps its own time settings instead of the system's.</summary>
		public bool OverrideSystemSettings
		{
			get { return m_Override; }
			set { m_Override = value; }
		}
	}

	#endregion

	#region Revisions, libraries, codes

	public class DdrList
	{
		private uint m_Revision;

		/// <summary>The revision of the dynamic data recorder configuration (0 until built).</summary>
		public TimeType DdrRevision
		{
			get { return new TimeType(m_Revision); }
		}

		internal uint Seconds
		{
			get { return m_Revision; }
			set { m_Revision = value; }
		}
	}

	/// <summary>The libraries the device references (paths).</summary>
	public class LibraryList : IEnumerable
	{
		private List<string> m_Paths = new List<string>();

		/// <summary>Adds a library file or folder; a path that does not exist is refused.</summary>
		public void Reference(string libraryPath)
		{
			if (!File.Exists(libraryPath) && !Directory.Exists(libraryPath))
				throw new GEException("Library {0} does not exist.", libraryPath);
			Add(libraryPath);
		}

		public IEnumerator GetEnumerator()
		{
			return m_Paths.GetEnumerator();
		}

		internal void Add(string path)
		{
			if (!m_Paths.Contains(path))
				m_Paths.Add(path);
		}
	}

	/// <summary>An optional library of the device's product version.</summary>
	public class BlockLibraryInfo : IBlockLibraryInfo
	{
		private string m_Name;
		private string m_Description;

		internal BlockLibraryInfo(string name, string description)
		{
			m_Name = name;
			m_Description = description;
		}

		public string Name
		{
			get { return m_Name; }
		}

		public string Description
		{
			get { return m_Description; }
		}
	}

	public class ControlState : IControlState
	{
		private string m_Code;
		private string m_Name;

		internal ControlState(string code, string name)
		{
			m_Code = code;
			m_Name = name;
		}

		/// <summary>Upper-case hex text, e.g. "DA".</summary>
		public string Code
		{
			get { return m_Code; }
		}

		public string Name
		{
			get { return m_Name; }
		}
	}

	public class ReasonCode : IReasonCode
	{
		private int m_Code;
		private string m_Reason;
		private string m_Help;

		internal ReasonCode(int code, string reason, string help)
		{
			m_Code = code;
			m_Reason = reason;
			m_Help = help;
		}

		public int Code
		{
			get { return m_Code; }
		}

		public string Reason
		{
			get { return m_Reason; }
		}

		public string Help
		{
			get { return m_Help; }
		}
	}

	#endregion

	#region EGD, requisition, VME IO, symbols

	/// <summary>The device's EGD exchange: it publishes the variables the device produces.</summary>
	public class EgdConfiguration : IEgdConfig
	{
		private LS2100Device m_Device;

		internal EgdConfiguration(LS2100Device device)
		{
			m_Device = device;
		}

		/// <summary>Writes Output\egd.txt: producer address and the produced variables.</summary>
		public void PublishProducedData(IBuildContext context)
		{
			string dir = Path.Combine(m_Device.WorkingDirectory, "Output");
			Directory.CreateDirectory(dir);
			string file = Path.Combine(dir, "egd.txt");
			using (StreamWriter w = new StreamWriter(file))
			{
				w.WriteLine("Producer={0}", m_Device.Name);
				INetworkAdapter adapter = m_Device.NetworkAdapters.Count > 0 ? m_Device.NetworkAdapters[0] : null;
				w.WriteLine("ProducerAddress={0}", adapter == null ? "" : (object)adapter.GetIPAddress(0));
				w.WriteLine("MajorRevision={0}", m_Device.MajorRevision.Seconds);
				foreach (DspVariable v in m_Device.DspConfig.Variables)
					w.WriteLine("{0}\t{1}\t{2}", v.Name, v.Address, v.DataType);
			}
			context.ReportError(m_Device.Location, ErrorType.Information, string.Format("Published the produced data to {0}", file));
		}
	}

	/// <summary>Requisition details of the device.</summary>
	public class RequisitionInfo : IRequisitionInfo
	{
		private string m_Number = "";
		private string m_Customer = "";
		private string m_Site = "";

		public string Number
		{
			get { return m_Number; }
			set { m_Number = value ?? ""; }
		}

		public string Customer
		{
			get { return m_Customer; }
			set { m_Customer = value ?? ""; }
		}

		public string Site
		{
			get { return m_Site; }
			set { m_Site = value ?? ""; }
		}
	}

	public class VmeIoInterface : IVmeIoInterface
	{
		private List<VmeIoVariable> m_Items = new List<VmeIoVariable>();
		private SymbolList m_Symbols;

		internal VmeIoInterface()
		{
			m_Symbols = new SymbolList(m_Items);
		}

		public ISymbolList Symbols
		{
			get { return m_Symbols; }
		}

		internal List<VmeIoVariable> Items
		{
			get { return m_Items; }
		}
	}

	/// <summary>A VME register of the device; Category is "References" or "Feedbacks".</summary>
	public class VmeIoVariable : IVmeIoVariable
	{
		private string m_Name;
		private string m_Register;
		private string m_Category;
		private string m_Description;

		internal VmeIoVariable(string name, string register, string category, string description)
		{
			m_Name = name;
			m_Register = register;
			m_Category = category;
			m_Description = description;
		}

		public string Name
		{
			get { return m_Name; }
		}

		/// <summary>The register offset, hex text.</summary>
		public string Register
		{
			get { return m_Register; }
		}

		public string Category
		{
			get { return m_Category; }
		}

		public string Description
		{
			get { return m_Description; }
		}
	}

	/// <summary>A list of named items (variables, attributes, VME registers), found by name.</summary>
	public class SymbolList : ISymbolList, IEnumerable
	{
		private IEnumerable m_Items;

		internal SymbolList(IEnumerable items)
		{
			m_Items = items;
		}

		/// <summary>The item with this name, or null.</summary>
		public object this[string name]
		{
			get
			{
				foreach (object item in m_Items)
				{
					if (NameOf(item) == name)
						return item;
				}
				return null;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		private static string NameOf(object item)
		{
			if (item is IVariable)
				return ((IVariable)item).Name;
			if (item is IDeviceAttribute)
				return ((IDeviceAttribute)item).Name;
			if (item is VmeIoVariable)
				return ((VmeIoVariable)item).Name;
			return null;
		}
	}

	#endregion
}
