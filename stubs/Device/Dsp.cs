// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using QuataTro.Util;

namespace QuataTro.Automation
{
	/// <summary>The DSP side of an LS2100 device: parameters, variables, scale groups and the firmware pattern.</summary>
	public class DspConfiguration
	{
		#region Fields

		private LS2100Device m_Device;
		private DspParameterList m_Parameters;
		private DspVariableList m_Variables = new DspVariableList();
		private ScaleGroupTable m_ScaleGroups = new ScaleGroupTable();
		private DspPatternInfo m_Pattern = new DspPatternInfo();
		private BlockDiagramInfo m_BlockDiagram;
		private DspCalculator m_Calculator;
		private List<string> m_ChangeHistory = new List<string>();
		private string m_UserId = "";

		#endregion

		internal DspConfiguration(LS2100Device device)
		{
			m_Device = device;
			m_Parameters = new DspParameterList(m_Variables);
			m_Calculator = new DspCalculator(device);
		}

		#region Properties

		public IDspParameterList ParameterList
		{
			get { return m_Parameters; }
		}

		public IDspVariableList VariableList
		{
			get { return m_Variables; }
		}

		/// <summary>The checksum of the current parameter names and values.</summary>
		public uint ParameterChecksum
		{
			get { return Checksum(m_Parameters); }
		}

		public bool ExpertMode
		{
			get { return (bool)ToolboxGlobal.Values["Volatile\\LS2100\\ExpertMode"]; }
		}

		/// <summary>The device's product folder in the install tree: DSP firmware files, diagrams, and the version folders with the product help.</summary>
		public string DspDirectoryPath
		{
			get { return m_Device.ProductDirectory; }
		}

		public DspPatternInfo DspPatternProperties
		{
			get { return m_Pattern; }
		}

		public ScaleGroupTable DspScaleGroupDict
		{
			get { return m_ScaleGroups; }
		}

		/// <summary>Null unless device.xml lists diagrams.</summary>
		public BlockDiagramInfo DspBlockDiagram
		{
			get { return m_BlockDiagram; }
			internal set { m_BlockDiagram = value; }
		}

		public DspCalculator DspDllIF
		{
			get { return m_Calculator; }
		}

		public string UserId
		{
			get { return m_UserId; }
			set { m_UserId = value ?? ""; }
		}

		/// <summary>The change history, oldest first.</summary>
		public List<string> ChangeHistory
		{
			get { return m_ChangeHistory; }
		}

		#endregion

		public bool IsDrawingOrMenuEnabled(string fileName)
		{
			return true;
		}

		/// <summary>Adds a time-stamped entry with the user id to the change history.</summary>
		public void AddChangeHistoryEntry(string entry)
		{
			m_ChangeHistory.Add(string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}: {2}", DateTime.Now, m_UserId, entry));
		}

		/// <summary>
		/// FNV-1a over "name=value;" of each DspParameter in order; the controller stand-in uses the
		/// same function for the checksum of the parameters it holds.
		/// </summary>
		public static uint Checksum(IEnumerable parameters)
		{
			uint hash = 2166136261;
			foreach (object item in parameters)
			{
				DspParameter p = item as DspParameter;
				if (p == null)
					continue;
				foreach (char c in p.Name + "=" + p.Value + ";")
				{
					unchecked
					{
						hash = (hash ^ c) * 16777619;
					}
				}
			}
			return hash;
		}

		internal DspParameterList Parameters
		{
			get { return m_Parameters; }
		}

		internal DspVariableList Variables
		{
			get { return m_Variables; }
		}
	}

	public class DspParameter : IDspParameter
	{
		private DspVariableList m_Variables;
		private string m_Name;
		private string m_Value;
		private string m_Description;
		private bool m_Pointer;
		private bool m_Patched;

		internal DspParameter(DspVariableList variables, string name, string value, string description, bool pointer, bool patched)
		{
			m_Variables = variables;
			m_Name = name;
			m_Value = value;
			m_Description = description;
			m_Pointer = pointer;
			m_Patched = patched;
		}

		public string Name
		{
			get { return m_Name; }
		}

		public string Value
		{
			get { return m_Value; }
			set { m_Value = value; }
		}

		public string Description
		{
			get { return m_Description; }
		}

		public bool Patched
		{
			get { return m_Patched; }
			set { m_Patched = value; }
		}

		/// <summary>True when the parameter's value is the address of a variable.</summary>
		public bool IsPointer
		{
			get { return m_Pointer; }
		}

		/// <summary>The variable whose address is the parameter's value (null if none, or not a pointer).</summary>
		public IDspVariable GetPointerVar()
		{
			uint address;
			if (!m_Pointer || !uint.TryParse(m_Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out address))
				return null;
			foreach (DspVariable v in m_Variables)
			{
				uint other;
				if (uint.TryParse(v.Address, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out other) && other == address)
					return v;
			}
			return null;
		}
	}

	public class DspVariable : IDspVariable, IControllerVariable
	{
		private string m_Name;
		private string m_Address;
		private string m_DataType;
		private string m_ScaleGroup;
		private string m_LongName;
		private string m_Unit;

		internal DspVariable(string name, string address, string dataType, string scaleGroup, string longName, string unit)
		{
			m_Name = name;
			m_Address = address;
			m_DataType = dataType;
			m_ScaleGroup = scaleGroup;
			m_LongName = longName;
			m_Unit = unit;
		}

		public string Name
		{
			get { return m_Name; }
		}

		/// <summary>Hex text, e.g. "1A2".</summary>
		public string Address
		{
			get { return m_Address; }
		}

		/// <summary>"Float", "UInt32", "UInt16", "Bool", ...</summary>
		public string DataType
		{
			get { return m_DataType; }
		}

		public string ScaleGroup
		{
			get { return m_ScaleGroup; }
		}

		public string LongName
		{
			get { return m_LongName; }
		}

		public string Unit
		{
			get { return m_Unit; }
		}

		public string ScaledValue(ILiveValueSample sample)
		{
			string text = sample.ToDouble(0).ToString("0.###", CultureInfo.CurrentCulture);
			return m_Unit.Length > 0 ? text + " " + m_Unit : text;
		}
	}

	/// <summary>The device's DSP parameters, in file order.</summary>
	public class DspParameterList : IDspParameterList
	{
		private DspVariableList m_Variables;
		private List<DspParameter> m_Items = new List<DspParameter>();

		internal DspParameterList(DspVariableList variables)
		{
			m_Variables = variables;
		}

		public IDspParameter this[string name]
		{
			get { return Find(name); }
		}

		public IEnumerator GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		internal DspParameter Find(string name)
		{
			foreach (DspParameter p in m_Items)
			{
				if (p.Name == name)
					return p;
			}
			return null;
		}

		internal DspParameter Add(string name, string value, string description, bool pointer, bool patched)
		{
			DspParameter p = new DspParameter(m_Variables, name, value, description, pointer, patched);
			m_Items.Add(p);
			return p;
		}
	}

	/// <summary>The device's DSP and controller variables, in file order.</summary>
	public class DspVariableList : IDspVariableList, IEnumerable
	{
		private List<DspVariable> m_Items = new List<DspVariable>();

		public IDspVariable this[string name]
		{
			get { return Find(name); }
		}

		public IEnumerator GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		internal DspVariable Find(string name)
		{
			foreach (DspVariable v in m_Items)
			{
				if (v.Name == name)
					return v;
			}
			return null;
		}

		internal void Add(DspVariable variable)
		{
			m_Items.Add(variable);
		}
	}

	public class DspScaleGroup : IDspScaleGroup
	{
		private string m_Name;
		private string m_BaseParameter;

		internal DspScaleGroup(string name, string baseParameter)
		{
			m_Name = name;
			m_BaseParameter = baseParameter;
		}

		public string Name
		{
			get { return m_Name; }
		}

		/// <summary>The parameter whose value is 100 % of the group.</summary>
		public string BaseParameter
		{
			get { return m_BaseParameter; }
		}
	}

	/// <summary>Scale groups by name; an unknown name gives null.</summary>
	public class ScaleGroupTable : IEnumerable
	{
		private List<DspScaleGroup> m_Items = new List<DspScaleGroup>();

		public IDspScaleGroup this[string scaleGroup]
		{
			get
			{
				foreach (DspScaleGroup g in m_Items)
				{
					if (g.Name == scaleGroup)
						return g;
				}
				return null;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		internal void Add(DspScaleGroup group)
		{
			m_Items.Add(group);
		}
	}

	/// <summary>What the version's DSP firmware expects (from the template).</summary>
	public class DspPatternInfo
	{
		private int m_ParameterMem;
		private string m_FirmwareIdent = "";
		private string m_BootMonitorVersion = "";

		/// <summary>The number of parameter words the DSP holds.</summary>
		public int ParameterMem
		{
			get { return m_ParameterMem; }
			internal set { m_ParameterMem = value; }
		}

		public string FirmwareIdent
		{
			get { return m_FirmwareIdent; }
			internal set { m_FirmwareIdent = value; }
		}

		public string BootMonitorVersion
		{
			get { return m_BootMonitorVersion; }
			internal set { m_BootMonitorVersion = value; }
		}
	}

	/// <summary>The block diagrams of the device (each a .wmf file in DspDirectoryPath).</summary>
	public class BlockDiagramInfo
	{
		private List<DspMetaFile> m_Files = new List<DspMetaFile>();

		public IEnumerable DspMetaFileList
		{
			get { return m_Files; }
		}

		internal List<DspMetaFile> Files
		{
			get { return m_Files; }
		}
	}

	public class DspMetaFile : IDspMetaFile
	{
		private string m_Name;

		internal DspMetaFile(string name)
		{
			m_Name = name;
		}

		public string Name
		{
			get { return m_Name; }
		}
	}

	/// <summary>
	/// The DSP calculations: a device attribute that has the name of a DSP parameter sets that
	/// parameter's value.
	/// </summary>
	public class DspCalculator
	{
		private LS2100Device m_Device;

		internal DspCalculator(LS2100Device device)
		{
			m_Device = device;
		}

		public void DoDspCalculations(DspValueAttribute what, string symbolName)
		{
			if (what != DspValueAttribute.CALC_DSP_ATTRIBUTES || symbolName == null)
				return;
			DeviceAttribute attribute = m_Device.Attributes.Find(symbolName);
			DspParameter parameter = m_Device.DspConfig.Parameters.Find(symbolName);
			if (attribute != null && parameter != null)
				parameter.Value = attribute.Value;
		}
	}
}
