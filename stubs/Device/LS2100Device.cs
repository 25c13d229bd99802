// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;
using QuataTro.Comm.Controller;
using QuataTro.InternalInterfaces;
using QuataTro.Util;

namespace QuataTro.Automation
{
	/// <summary>
	/// An LS2100 device of the system. Its folder is &lt;system WorkingDirectory&gt;\&lt;Name&gt;, its
	/// configuration the file device.xml in that folder.
	/// </summary>
	public class LS2100Device : ILS2100Device, ISystemComponentInternal, IControllerDeviceInternal
	{
		internal const string DeviceFileName = "device.xml";
		internal const string TemplateFileName = "Template.xml";
		private static readonly string[] s_ChannelNames = { "R", "S", "T" };

		#region Fields

		private LS2100System m_System;
		private string m_Name;
		private string m_Description = "";
		private string m_ProductVersion = "";
		private string m_SubType = "";
		private int m_Redundancy = 1;
		private CommType m_CommType = CommType.Ethernet;
		private NetworkAdapterList m_Adapters = new NetworkAdapterList();
		private DspConfiguration m_Dsp;
		private SymbolList m_Symbols;
		private List<ControlState> m_ControlStates = new List<ControlState>();
		private List<ReasonCode> m_ReasonCodes = new List<ReasonCode>();
		private VmeIoInterface m_VmeIo = new VmeIoInterface();
		private Protection m_Protection = new Protection();
		private DeviceAttributeList m_Attributes;
		private LibraryList m_Libraries = new LibraryList();
		private uint m_MajorRevision;
		private uint m_MinorRevision;
		private DdrList m_Ddr = new DdrList();
		private NtpConfiguration m_Ntp = new NtpConfiguration();
		private RequisitionInfo m_ReqInfo = new RequisitionInfo();
		private List<string> m_DiagnosticCommands = new List<string>();
		private List<string> m_Programs = new List<string>();
		private EgdConfiguration m_Egd;
		private IErrorContext m_ErrorContext = new ErrorContext();
		private DeviceConnection m_Connection;
		private bool m_BuildHadErrors;

		#endregion

		internal LS2100Device(LS2100System system, string name)
		{
			m_System = system;
			m_Name = name;
			m_Dsp = new DspConfiguration(this);
			m_Symbols = new SymbolList(m_Dsp.Variables);
			m_Attributes = new DeviceAttributeList(m_Protection);
			m_Egd = new EgdConfiguration(this);
		}

		#region Properties (Name, Description, Redundancy and CommType are edited in the General tab)

		/// <summary>Renaming moves the device folder.</summary>
		public string Name
		{
			get { return m_Name; }
			set
			{
				string name = (value ?? "").Trim();
				if (name == m_Name)
					return;
				if (name.Length == 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
					throw new GEException("'{0}' is not a valid device name.", name);
				string oldDir = WorkingDirectory;
				string newDir = m_System.DeviceDirectory(name);
				if (Directory.Exists(oldDir))
				{
					if (Directory.Exists(newDir) && !string.Equals(oldDir, newDir, StringComparison.OrdinalIgnoreCase))
						throw new GEException("A device named {0} already exists.", name);
					Directory.Move(oldDir, newDir);
				}
				m_Name = name;
			}
		}

		public string Description
		{
			get { return m_Description; }
			set { m_Description = value ?? ""; }
		}

		public string ProductVersion
		{
			get { return m_ProductVersion; }
		}

		public string ProductSubType
		{
			get { return m_SubType; }
		}

		/// <summary>The number of channels (1 simplex, 2 dual, 3 TMR).</summary>
		public int Redundancy
		{
			get { return m_Redundancy; }
			set
			{
				if (value < 1 || value > s_ChannelNames.Length)
					throw new GEException("Redundancy must be 1, 2 or 3, not {0}.", value);
				m_Redundancy = value;
			}
		}

		public CommType CommType
		{
			get { return m_CommType; }
			set { m_CommType = value; }
		}

		#endregion

		#region ILS2100Device

		public string WorkingDirectory
		{
			get { return m_System.DeviceDirectory(m_Name); }
		}

		public IErrorContext ErrorContext
		{
			get { return m_ErrorContext; }
			set { m_ErrorContext = value; }
		}

		public DeviceConnection DeviceConnection
		{
			get
			{
				if (m_Connection == null)
					m_Connection = new DeviceConnection(this);
				return m_Connection;
			}
		}

		public IAdlDspCommandConnection DspCommandConnection
		{
			get { return DeviceConnection.DspCommandConnection; }
		}

		public NetworkAdapterList NetworkAdapters
		{
			get { return m_Adapters; }
		}

		public DspConfiguration DspConfig
		{
			get { return m_Dsp; }
		}

		/// <summary>The optional libraries of the device's version: every entry of the version folder but the template, base load and help.</summary>
		public ArrayList OptionalLibraries
		{
			get
			{
				ArrayList libraries = new ArrayList();
				if (!Directory.Exists(VersionDirectory))
					return libraries;
				string[] entries = Directory.GetFileSystemEntries(VersionDirectory);
				Array.Sort(entries, StringComparer.OrdinalIgnoreCase);
				foreach (string entry in entries)
				{
					string name = Path.GetFileName(entry);
					if (name == TemplateFileName || name.StartsWith("BaseLoad", StringComparison.OrdinalIgnoreCase) || name == ProductHelpFile())
						continue;
					string description = name + " library";
					if (File.Exists(entry))
					{
						using (StreamReader reader = new StreamReader(entry))
						{
							string first = reader.ReadLine();
							if (!string.IsNullOrWhiteSpace(first))
								description = first.Trim();
						}
					}
					libraries.Add(new BlockLibraryInfo(name, description));
				}
				return libraries;
			}
		}

		public LibraryList Libraries
		{
			get { return m_Libraries; }
		}

		public string ChannelName(int channel)
		{
			return s_ChannelNames[channel];
		}

		public Locator Location
		{
			get { return new Locator("LS2100Device:" + m_Name); }
		}

		public TimeType MajorRevision
		{
			get { return new TimeType(m_MajorRevision); }
		}

		public TimeType MinorRevision
		{
			get { return new TimeType(m_MinorRevision); }
		}

		/// <summary>The device's variables by name.</summary>
		public ISymbolList Symbols
		{
			get { return m_Symbols; }
		}

		public IControlState[] ControlStates
		{
			get { return m_ControlStates.ToArray(); }
		}

		public IReasonCode[] ReasonCodes
		{
			get { return m_ReasonCodes.ToArray(); }
		}

		public ComponentType DeviceType
		{
			get { return ComponentType.LS2100Device; }
		}

		public DdrList DynamicDataRecorders
		{
			get { return m_Ddr; }
		}

		public IEgdConfig EgdConfig
		{
			get { return m_Egd; }
		}

		public ISystem TheSystem
		{
			get { return m_System; }
		}

		/// <summary>The program names (string[]).</summary>
		public object Programs
		{
			get { return m_Programs.ToArray(); }
		}

		public NtpConfiguration NTPConfig
		{
			get { return m_Ntp; }
		}

		public IDeviceAttributeList DeviceAttributes
		{
			get { return m_Attributes; }
		}

		public Protection Protection
		{
			get { return m_Protection; }
		}

		public object ReqInfo
		{
			get { return m_ReqInfo; }
		}

		public IVmeIoInterface DeviceVmeIoInterface
		{
			get { return m_VmeIo; }
		}

		public string ProductHelpFile()
		{
			return "LS2100_Help.htm";
		}

		public object[] AdvancedDiagnosticCommands()
		{
			return m_DiagnosticCommands.ToArray();
		}

		public bool CanAccess(AccessRight right, bool prompt)
		{
			return m_Protection.CanAccess(right, prompt);
		}

		public void ClearMajorRevision()
		{
			m_MajorRevision = 0;
		}

		/// <summary>Compares the configured parameter checksum with the one the controller holds.</summary>
		public Tristate DeviceChecksumsAreEqual()
		{
			ControllerState state = ControllerState.Open(this);
			if (state == null)
				return Tristate.Unknown;
			return state.ParameterChecksum == m_Dsp.ParameterChecksum ? Tristate.True : Tristate.False;
		}

		public bool HasActiveFaults()
		{
			ControllerState state = ControllerState.Open(this);
			return state != null && state.ActiveFaults.Count > 0;
		}

		/// <summary>Sends the DDR revision to the controller.</summary>
		public bool DownloadDdrConfig(IErrorContext ec)
		{
			ControllerState state = ControllerState.Open(this);
			if (state == null)
			{
				ec.ReportError(Location, ErrorType.Error, "No controller answers");
				return false;
			}
			state.DdrRevision = m_Ddr.Seconds;
			state.Save();
			return true;
		}

		public void Validate(ref IErrorContext ec)
		{
			if (m_Name.Trim().Length == 0)
				ec.ReportError(Location, ErrorType.Error, "The device has no name");
			foreach (NetworkAdapter adapter in m_Adapters)
				adapter.Validate(ref ec);
			foreach (DspParameter p in m_Dsp.Parameters)
			{
				if (p.IsPointer && p.GetPointerVar() == null)
					ec.ReportError(Location, ErrorType.Error, string.Format("Parameter {0} points at {1}, the address of no variable", p.Name, p.Value));
			}
			foreach (DspScaleGroup g in m_Dsp.DspScaleGroupDict)
			{
				if (m_Dsp.Parameters.Find(g.BaseParameter) == null)
					ec.ReportError(Location, ErrorType.Warning, string.Format("Scale group {0} has the unknown base parameter {1}", g.Name, g.BaseParameter));
			}
		}

		/// <summary>
		/// Stamps the revisions and writes Output\Controller.dar and Output\io.dar.
		/// </summary>
		public void Build(ref IBuildContext context)
		{
			uint now = (uint)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
			if (m_MajorRevision == 0)
				m_MajorRevision = now;
			m_MinorRevision = now;
			if (m_Ddr.Seconds == 0)
				m_Ddr.Seconds = now;

			string dir = Path.Combine(WorkingDirectory, "Output");
			Directory.CreateDirectory(dir);
			string controllerFile = Path.Combine(dir, "Controller.dar");
			string ioFile = Path.Combine(dir, "io.dar");
			File.WriteAllText(controllerFile, ControllerSummary());
			File.WriteAllText(ioFile, IoSummary());
			context.ReportError(Location, ErrorType.Information, string.Format("Wrote {0}", controllerFile));
			context.ReportError(Location, ErrorType.Information, string.Format("Wrote {0}", ioFile));
			context.ReportError(Location, ErrorType.Information, string.Format("Major revision {0}, minor revision {1}, DDR revision {2}",
				MajorRevision.ToLocalDateTime(), MinorRevision.ToLocalDateTime(), m_Ddr.DdrRevision.ToLocalDateTime()));

			m_BuildHadErrors = context.HasError;
			Save();
		}

		/// <summary>
		/// Archives the device folder as &lt;WorkingDirectory&gt;\&lt;Name&gt;.&lt;previous version&gt;.zip, then takes the
		/// newer version, the parameters and variables its template adds, and its folder's libraries of the same names.
		/// </summary>
		public void Upgrade(string version, IErrorContext ec)
		{
			string previous = m_ProductVersion;
			string template = Path.Combine(InstallInfo.LS2100Directory, m_SubType, version, TemplateFileName);
			if (!File.Exists(template))
			{
				ec.ReportError(Location, ErrorType.Error, string.Format("Version {0} has no device template ({1})", version, template));
				return;
			}

			string zip = Path.Combine(WorkingDirectory, m_Name) + "." + previous + ".zip";
			Archive(zip);

			LS2100Device newer = new LS2100Device(m_System, m_Name);
			newer.Load(template);
			int parameters = 0;
			int variables = 0;
			foreach (DspParameter p in newer.m_Dsp.Parameters)
			{
				if (m_Dsp.Parameters.Find(p.Name) == null)
				{
					m_Dsp.Parameters.Add(p.Name, p.Value, p.Description, p.IsPointer, p.Patched);
					parameters++;
				}
			}
			foreach (DspVariable v in newer.m_Dsp.Variables)
			{
				if (m_Dsp.Variables.Find(v.Name) == null)
				{
					m_Dsp.Variables.Add(v);
					variables++;
				}
			}
			foreach (DspScaleGroup g in newer.m_Dsp.DspScaleGroupDict)
			{
				if (m_Dsp.DspScaleGroupDict[g.Name] == null)
					m_Dsp.DspScaleGroupDict.Add(g);
			}
			DspPatternInfo pattern = m_Dsp.DspPatternProperties;
			pattern.ParameterMem = newer.m_Dsp.DspPatternProperties.ParameterMem;
			pattern.FirmwareIdent = newer.m_Dsp.DspPatternProperties.FirmwareIdent;
			pattern.BootMonitorVersion = newer.m_Dsp.DspPatternProperties.BootMonitorVersion;

			LibraryList libraries = new LibraryList();
			foreach (string path in m_Libraries)
			{
				string moved = Path.Combine(Path.GetDirectoryName(template), Path.GetFileName(path));
				if (File.Exists(moved) || Directory.Exists(moved))
					libraries.Add(moved);
				else
				{
					libraries.Add(path);
					ec.ReportError(Location, ErrorType.Warning, string.Format("Version {0} has no library {1}; the device keeps {2}", version, Path.GetFileName(path), path));
				}
			}
			m_Libraries = libraries;

			m_ProductVersion = version;
			m_MajorRevision = 0;
			ec.ReportError(Location, ErrorType.Information, string.Format(
				"Upgraded {0} from {1} to {2}: {3} parameters and {4} variables added; the previous configuration is in {5}",
				m_Name, previous, version, parameters, variables, zip));
			Save();
		}

		#endregion

		#region ISystemComponentInternal, IControllerDeviceInternal

		public void SaveRootFileOnly()
		{
			Save();
		}

		/// <summary>The base load file of the device's version (BaseLoad_*.mla in the version folder).</summary>
		public string BaseLoadImagePath
		{
			get
			{
				if (Directory.Exists(VersionDirectory))
				{
					string[] files = Directory.GetFiles(VersionDirectory, "BaseLoad*");
					if (files.Length > 0)
						return files[0];
				}
				return Path.Combine(VersionDirectory, "BaseLoad");
			}
		}

		public bool BuildHadErrors
		{
			get { return m_BuildHadErrors; }
		}

		#endregion

		#region Internal

		/// <summary>The device's product folder in the install tree: its version folders, the DSP files and diagrams.</summary>
		internal string ProductDirectory
		{
			get { return Path.Combine(InstallInfo.LS2100Directory, m_SubType); }
		}

		/// <summary>The device's version folder in the install tree.</summary>
		internal string VersionDirectory
		{
			get { return Path.Combine(ProductDirectory, m_ProductVersion); }
		}

		internal DeviceAttributeList Attributes
		{
			get { return m_Attributes; }
		}

		internal void SetProduct(string version, string subType)
		{
			m_ProductVersion = version ?? "";
			m_SubType = subType ?? "";
		}

		private void Archive(string zip)
		{
			if (File.Exists(zip))
				File.Delete(zip);
			string root = WorkingDirectory;
			string[] files = Directory.GetFiles(root, "*", SearchOption.AllDirectories);
			using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
			{
				foreach (string file in files)
				{
					if (!string.Equals(Path.GetExtension(file), ".zip", StringComparison.OrdinalIgnoreCase))
						archive.CreateEntryFromFile(file, file.Substring(root.Length + 1).Replace('\\', '/'));
				}
			}
		}

		private string ControllerSummary()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("[Device]");
			sb.AppendFormat("Name={0}\r\nProductVersion={1}\r\nProductSubType={2}\r\nRedundancy={3}\r\nCommType={4}\r\n",
				m_Name, m_ProductVersion, m_SubType, m_Redundancy, m_CommType);
			sb.AppendFormat("MajorRevision={0}\r\nMinorRevision={1}\r\nDdrRevision={2}\r\nParameterChecksum={3}\r\n",
				m_MajorRevision, m_MinorRevision, m_Ddr.Seconds, m_Dsp.ParameterChecksum);
			sb.AppendLine("[Parameters]");
			foreach (DspParameter p in m_Dsp.Parameters)
				sb.AppendFormat("{0}={1}\r\n", p.Name, p.Value);
			sb.AppendLine("[Variables]");
			foreach (DspVariable v in m_Dsp.Variables)
				sb.AppendFormat("{0}\t{1}\t{2}\r\n", v.Name, v.Address, v.DataType);
			sb.AppendLine("[Libraries]");
			foreach (string path in m_Libraries)
				sb.AppendLine(Path.GetFileName(path));
			return sb.ToString();
		}

		private string IoSummary()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("[NetworkAdapters]");
			foreach (NetworkAdapter a in m_Adapters)
				sb.AppendFormat("{0}\t{1}\t{2}\t{3}\t{4}\r\n", a.AdapterNumber, a.NetworkName, string.Join(";", a.Addresses.ToArray()), a.SubnetMask, a.Network.GatewayIPAddress);
			sb.AppendLine("[VmeIo]");
			foreach (VmeIoVariable v in m_VmeIo.Items)
				sb.AppendFormat("{0}\t{1}\t{2}\r\n", v.Register, v.Category, v.Name);
			return sb.ToString();
		}

		#endregion

		#region device.xml

		/// <summary>Reads a device.xml (or a version's Template.xml, which has no name or product).</summary>
		internal void Load(string file)
		{
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.Load(file);
			}
			catch (XmlException ex)
			{
				throw new GEException(ExceptionResources.CorruptConfigFile, ex);
			}
			XmlElement root = doc.DocumentElement;
			if (root.Name != "Device")
				throw new GEException(ExceptionResources.CorruptConfigFile);

			if (root.HasAttribute("ProductVersion"))
				m_ProductVersion = root.GetAttribute("ProductVersion");
			if (root.HasAttribute("ProductSubType"))
				m_SubType = root.GetAttribute("ProductSubType");
			m_Redundancy = Math.Max(1, Math.Min(3, ToInt(root.GetAttribute("Redundancy"), 1)));
			m_CommType = root.GetAttribute("CommType") == "PCIP" ? CommType.PCIP : CommType.Ethernet;
			m_BuildHadErrors = root.GetAttribute("BuildHadErrors") == "true";
			m_Dsp.UserId = root.GetAttribute("UserId");
			m_Description = Text(root, "Description");

			XmlElement rev = root["Revisions"];
			if (rev != null)
			{
				m_MajorRevision = ToUInt(rev.GetAttribute("Major"));
				m_MinorRevision = ToUInt(rev.GetAttribute("Minor"));
				m_Ddr.Seconds = ToUInt(rev.GetAttribute("Ddr"));
			}
			foreach (XmlElement e in Elements(root, "NetworkAdapters/NetworkAdapter"))
			{
				List<string> addresses = new List<string>();
				foreach (XmlElement a in Elements(e, "Address"))
					addresses.Add(a.InnerText.Trim());
				m_Adapters.Add(new NetworkAdapter(ToInt(e.GetAttribute("Number"), 0), e.GetAttribute("NetworkName"),
					e.GetAttribute("SubnetMask"), e.GetAttribute("Gateway"), addresses));
			}
			XmlElement pattern = root["DspPattern"];
			if (pattern != null)
			{
				m_Dsp.DspPatternProperties.ParameterMem = ToInt(pattern.GetAttribute("ParameterMem"), 0);
				m_Dsp.DspPatternProperties.FirmwareIdent = pattern.GetAttribute("FirmwareIdent");
				m_Dsp.DspPatternProperties.BootMonitorVersion = pattern.GetAttribute("BootMonitorVersion");
			}
			foreach (XmlElement e in Elements(root, "Variables/Variable"))
			{
				m_Dsp.Variables.Add(new DspVariable(e.GetAttribute("Name"), e.GetAttribute("Address"), e.GetAttribute("DataType"),
					e.GetAttribute("ScaleGroup"), e.GetAttribute("LongName"), e.GetAttribute("Unit")));
			}
			foreach (XmlElement e in Elements(root, "Parameters/Parameter"))
			{
				m_Dsp.Parameters.Add(e.GetAttribute("Name"), e.GetAttribute("Value"), e.GetAttribute("Description"),
					e.GetAttribute("Pointer") == "true", e.GetAttribute("Patched") == "true");
			}
			foreach (XmlElement e in Elements(root, "ScaleGroups/ScaleGroup"))
				m_Dsp.DspScaleGroupDict.Add(new DspScaleGroup(e.GetAttribute("Name"), e.GetAttribute("BaseParameter")));
			if (root["Diagrams"] != null)
			{
				BlockDiagramInfo diagrams = new BlockDiagramInfo();
				foreach (XmlElement e in Elements(root, "Diagrams/Diagram"))
					diagrams.Files.Add(new DspMetaFile(e.GetAttribute("Name")));
				m_Dsp.DspBlockDiagram = diagrams;
			}
			foreach (XmlElement e in Elements(root, "ControlStates/ControlState"))
				m_ControlStates.Add(new ControlState(e.GetAttribute("Code").ToUpperInvariant(), e.GetAttribute("Name")));
			foreach (XmlElement e in Elements(root, "ReasonCodes/ReasonCode"))
				m_ReasonCodes.Add(new ReasonCode(ToInt(e.GetAttribute("Code"), 0), e.GetAttribute("Reason"), e.GetAttribute("Help")));
			foreach (XmlElement e in Elements(root, "VmeIo/VmeIoVariable"))
			{
				m_VmeIo.Items.Add(new VmeIoVariable(e.GetAttribute("Name"), e.GetAttribute("Register"),
					e.GetAttribute("Category"), e.GetAttribute("Description")));
			}
			foreach (XmlElement e in Elements(root, "Attributes/Attribute"))
				m_Attributes.Items.Add(new DeviceAttribute(e.GetAttribute("Name"), e.GetAttribute("Value")));
			foreach (XmlElement e in Elements(root, "Libraries/Library"))
				m_Libraries.Add(e.GetAttribute("Path"));
			foreach (XmlElement e in Elements(root, "Protection/Password"))
			{
				AccessRight right;
				if (Enum.TryParse(e.GetAttribute("Right"), out right))
					m_Protection.SetPassword(right, e.GetAttribute("Value"));
			}
			foreach (XmlElement e in Elements(root, "ChangeHistory/Entry"))
				m_Dsp.ChangeHistory.Add(e.InnerText);
			foreach (XmlElement e in Elements(root, "DiagnosticCommands/Command"))
				m_DiagnosticCommands.Add(e.InnerText);
			foreach (XmlElement e in Elements(root, "Programs/Program"))
				m_Programs.Add(e.InnerText);
			XmlElement ntp = root["Ntp"];
			m_Ntp.OverrideSystemSettings = ntp != null && ntp.GetAttribute("OverrideSystemSettings") == "true";
			XmlElement req = root["Requisition"];
			if (req != null)
			{
				m_ReqInfo.Number = req.GetAttribute("Number");
				m_ReqInfo.Customer = req.GetAttribute("Customer");
				m_ReqInfo.Site = req.GetAttribute("Site");
			}
		}

		/// <summary>Writes device.xml in the device folder.</summary>
		public void Save()
		{
			Directory.CreateDirectory(WorkingDirectory);
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.IndentChars = "\t";
			using (XmlWriter w = XmlWriter.Create(Path.Combine(WorkingDirectory, DeviceFileName), settings))
			{
				w.WriteStartElement("Device");
				w.WriteAttributeString("Name", m_Name);
				w.WriteAttributeString("ProductVersion", m_ProductVersion);
				w.WriteAttributeString("ProductSubType", m_SubType);
				w.WriteAttributeString("Redundancy", m_Redundancy.ToString(CultureInfo.InvariantCulture));
				w.WriteAttributeString("CommType", m_CommType.ToString());
				w.WriteAttributeString("UserId", m_Dsp.UserId);
				w.WriteAttributeString("BuildHadErrors", m_BuildHadErrors ? "true" : "false");
				w.WriteElementString("Description", m_Description);

				w.WriteStartElement("Revisions");
				w.WriteAttributeString("Major", m_MajorRevision.ToString(CultureInfo.InvariantCulture));
				w.WriteAttributeString("Minor", m_MinorRevision.ToString(CultureInfo.InvariantCulture));
				w.WriteAttributeString("Ddr", m_Ddr.Seconds.ToString(CultureInfo.InvariantCulture));
				w.WriteEndElement();

				w.WriteStartElement("NetworkAdapters");
				foreach (NetworkAdapter a in m_Adapters)
				{
					w.WriteStartElement("NetworkAdapter");
					w.WriteAttributeString("Number", a.AdapterNumber.ToString(CultureInfo.InvariantCulture));
					w.WriteAttributeString("NetworkName", a.NetworkName);
					w.WriteAttributeString("SubnetMask", a.SubnetMask);
					w.WriteAttributeString("Gateway", a.Network.GatewayIPAddress);
					foreach (string address in a.Addresses)
						w.WriteElementString("Address", address);
					w.WriteEndElement();
				}
				w.WriteEndElement();

				DspPatternInfo pattern = m_Dsp.DspPatternProperties;
				w.WriteStartElement("DspPattern");
				w.WriteAttributeString("ParameterMem", pattern.ParameterMem.ToString(CultureInfo.InvariantCulture));
				w.WriteAttributeString("FirmwareIdent", pattern.FirmwareIdent);
				w.WriteAttributeString("BootMonitorVersion", pattern.BootMonitorVersion);
				w.WriteEndElement();

				w.WriteStartElement("Parameters");
				foreach (DspParameter p in m_Dsp.Parameters)
				{
					WriteItem(w, "Parameter", "Name", p.Name, "Value", p.Value, "Description", p.Description);
					if (p.IsPointer)
						w.WriteAttributeString("Pointer", "true");
					if (p.Patched)
						w.WriteAttributeString("Patched", "true");
					w.WriteEndElement();
				}
				w.WriteEndElement();

				w.WriteStartElement("Variables");
				foreach (DspVariable v in m_Dsp.Variables)
				{
					WriteItem(w, "Variable", "Name", v.Name, "Address", v.Address, "DataType", v.DataType,
						"ScaleGroup", v.ScaleGroup, "LongName", v.LongName, "Unit", v.Unit);
					w.WriteEndElement();
				}
				w.WriteEndElement();

				w.WriteStartElement("ScaleGroups");
				foreach (DspScaleGroup g in m_Dsp.DspScaleGroupDict)
				{
					WriteItem(w, "ScaleGroup", "Name", g.Name, "BaseParameter", g.BaseParameter);
					w.WriteEndElement();
				}
				w.WriteEndElement();

				if (m_Dsp.DspBlockDiagram != null)
				{
					w.WriteStartElement("Diagrams");
					foreach (DspMetaFile f in m_Dsp.DspBlockDiagram.Files)
					{
						WriteItem(w, "Diagram", "Name", f.Name);
						w.WriteEndElement();
					}
					w.WriteEndElement();
				}

				w.WriteStartElement("ControlStates");
				foreach (ControlState s in m_ControlStates)
				{
					WriteItem(w, "ControlState", "Code", s.Code, "Name", s.Name);
					w.WriteEndElement();
				}
				w.WriteEndElement();

				w.WriteStartElement("ReasonCodes");
				foreach (ReasonCode r in m_ReasonCodes)
				{
					WriteItem(w, "ReasonCode", "Code", r.Code.ToString(CultureInfo.InvariantCulture), "Reason", r.Reason, "Help", r.Help);
					w.WriteEndElement();
				}
				w.WriteEndElement();

				w.WriteStartElement("VmeIo");
				foreach (VmeIoVariable v in m_VmeIo.Items)
				{
					WriteItem(w, "VmeIoVariable", "Name", v.Name, "Register", v.Register, "Category", v.Category, "Description", v.Description);
					w.WriteEndElement();
				}
				w.WriteEndElement();

				w.WriteStartElement("Attributes");
				foreach (DeviceAttribute a in m_Attributes.Items)
				{
					WriteItem(w, "Attribute", "Name", a.Name, "Value", a.Value);
					w.WriteEndElement();
				}
				w.WriteEndElement();

				w.WriteStartElement("Libraries");
				foreach (string path in m_Libraries)
				{
					WriteItem(w, "Library", "Path", path);
					w.WriteEndElement();
				}
				w.WriteEndElement();

				w.WriteStartElement("Protection");
				foreach (AccessRight right in Enum.GetValues(typeof(AccessRight)))
				{
					if (m_Protection.Password(right).Length > 0)
					{
						WriteItem(w, "Password", "Right", right.ToString(), "Value", m_Protection.Password(right));
						w.WriteEndElement();
					}
				}
				w.WriteEndElement();

				WriteTexts(w, "ChangeHistory", "Entry", m_Dsp.ChangeHistory);
				WriteTexts(w, "DiagnosticCommands", "Command", m_DiagnosticCommands);
				WriteTexts(w, "Programs", "Program", m_Programs);

				w.WriteStartElement("Ntp");
				w.WriteAttributeString("OverrideSystemSettings", m_Ntp.OverrideSystemSettings ? "true" : "false");
				w.WriteEndElement();

				WriteItem(w, "Requisition", "Number", m_ReqInfo.Number, "Customer", m_ReqInfo.Customer, "Site", m_ReqInfo.Site);
				w.WriteEndElement();

				w.WriteEndElement();
			}
		}

		/// <summary>Starts an element and writes name/value attribute pairs; the caller ends it.</summary>
		private static void WriteItem(XmlWriter w, string element, params string[] pairs)
		{
			w.WriteStartElement(element);
			for (int i = 0; i + 1 < pairs.Length; i += 2)
				w.WriteAttributeString(pairs[i], pairs[i + 1] ?? "");
		}

		private static void WriteTexts(XmlWriter w, string element, string item, List<string> texts)
		{
			w.WriteStartElement(element);
			foreach (string text in texts)
				w.WriteElementString(item, text);
			w.WriteEndElement();
		}

		private static IEnumerable Elements(XmlElement parent, string path)
		{
			return parent.SelectNodes(path);
		}

		private static string Text(XmlElement parent, string name)
		{
			XmlElement e = parent[name];
			return e == null ? "" : e.InnerText;
		}

		private static int ToInt(string text, int fallback)
		{
			int value;
			return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : fallback;
		}

		private static uint ToUInt(string text)
		{
			uint value;
			return uint.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
		}

		#endregion
	}
}
