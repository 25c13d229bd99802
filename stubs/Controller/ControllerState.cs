// Plain stand-in for the LS2100 controller.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using QuataTro.Automation;

namespace QuataTro.Comm.Controller
{
	/// <summary>
	/// The state of the LS2100 controller that answers a device, kept in the plain text file
	/// &lt;device folder&gt;/controller.txt. No file means no controller answers the device.
	/// File format (a user may write or edit it; Save rewrites it in this order). The text to the
	/// right of each example line below explains it and is not part of the line:
	/// <code>
	/// # '#' starts a comment line; every other line is key=value; lists are separated by ';'
	/// Running=false                       drive running (Ctrl_Stat bit 0x2); a download is refused while true
	/// ConnectionType=Egd                  SdiConnectionType the command channel reports (Egd = application running)
	/// ConfigState=UpAndRunning            SysConfigState (UpAndRunning, Failed, LoadConfig, PowerUp)
	/// IPAddresses=192.168.1.10            addresses the controller answers at; empty = any address
	/// AppMajorRevision=0                  running application major revision (Unix seconds)
	/// AppMinorRevision=0                  running application minor revision (Unix seconds)
	/// FlashMajorRevision=0                active flash major revision (Unix seconds)
	/// FlashMinorRevision=0                active flash minor revision (Unix seconds)
	/// DdrRevision=0                       dynamic data recorder revision (Unix seconds)
	/// FirmwareProductName=LS2100          name reported with the firmware revision (LS2100 or MK6E)
	/// FirmwareRevision=0100000            firmware revision, digits of the product version (V01.00.000)
	/// BaseLoadRevision=0100.00.01         base load revision, as the scan reads it from the image name (BaseLoad_01000001.mla)
	/// DspFirmwareType=                    DSP firmware ident (DspPatternProperties.FirmwareIdent)
	/// DspFirmwareVersion=                 DSP firmware version (the device's product version)
	/// DspFirmwareDate=2024-01-01 00:00:00
	/// BootMonitorName=DSPX Boot
	/// BootMonitorVersion=                 DSP boot monitor version (DspPatternProperties.BootMonitorVersion)
	/// BootMonitorDate=2024-01-01 00:00:00
	/// CatalogName=                        name of the device whose parameters the DSP holds
	/// ParameterChecksum=0                 checksum of the parameters the DSP holds
	/// ControlStateCode=DA                 control state, upper-case hex (see the device's ControlStates)
	/// ReasonCode=0
	/// Heartbeat=0                         advances by one on every read
	/// ControllerTimeOffsetSeconds=0       controller clock minus this computer's clock (seconds);
	///                                     a line ControllerTimeSeconds=&lt;Unix seconds&gt; sets the clock instead
	/// LastReboot=0                        Unix seconds of the last reboot
	/// ActiveFaults=12 Low flow;31 Blower fault
	/// FaultHistory=12 Low flow;31 Blower fault
	/// Ctrl_Stat=0x01800001                any other key is a live variable value by variable name
	/// IdleTime_R=55.5                     (numbers in decimal or "0x" hex, true/false)
	/// Param.Kd_Met_1_Adr=1008             value of a parameter the DSP holds (by parameter name)
	/// </code>
	/// The live values ControlState_R, MajorRevision_R, MinorRevision_R, DdrRevision_R,
	/// ControllerStateHeartbeat_R, ControllerTimeSeconds_R, ControllerReasonCode_R and Parm_Chk_Sum
	/// come from the fields above; Ctrl_Stat takes bit 0x2 from Running and bit 0x4 (trip) from
	/// ActiveFaults, its other bits from the Ctrl_Stat line.
	/// </summary>
	public class ControllerState
	{
		#region Fields

		/// <summary>Held around every read-change-write of a controller file.</summary>
		public static readonly object FileLock = new object();

		private const string FileName = "controller.txt";

		private string m_Path;

		public bool Running { get; set; }
		public SdiConnectionType ConnectionType { get; set; } = SdiConnectionType.Egd;
		public SysConfigState ConfigState { get; set; } = SysConfigState.UpAndRunning;
		public List<string> IPAddresses { get; set; } = new List<string>();
		public uint AppMajorRevision { get; set; }
		public uint AppMinorRevision { get; set; }
		public uint FlashMajorRevision { get; set; }
		public uint FlashMinorRevision { get; set; }
		public uint DdrRevision { get; set; }
		public string FirmwareProductName { get; set; } = "LS2100";
		public string FirmwareRevision { get; set; } = "";
		public string BaseLoadRevision { get; set; } = "";
		public string DspFirmwareType { get; set; } = "";
		public string DspFirmwareVersion { get; set; } = "";
		public DateTime DspFirmwareDate { get; set; } = DateTime.MinValue;
		public string BootMonitorName { get; set; } = "DSPX Boot";
		public string BootMonitorVersion { get; set; } = "";
		public DateTime BootMonitorDate { get; set; } = DateTime.MinValue;
		public string CatalogName { get; set; } = "";
		public uint ParameterChecksum { get; set; }
		public string ControlStateCode { get; set; } = "0";
		public int ReasonCode { get; set; }
		public uint Heartbeat { get; set; }
		public long ControllerTimeOffsetSeconds { get; set; }
		public uint LastReboot { get; set; }
		public List<string> ActiveFaults { get; set; } = new List<string>();
		public List<string> FaultHistory { get; set; } = new List<string>();
		/// <summary>
		/// Every other key: live variable name -> value text, "Param.&lt;name&gt;" -> the value of a
		/// parameter the DSP holds, and any other answer a stand-in dialog keeps.
		/// </summary>
		public Dictionary<string, string> Values { get; set; } = new Dictionary<string, string>();

		#endregion

		#region Open and save

		/// <summary>A controller with default state for the device (not saved until Save).</summary>
		public ControllerState(ILS2100Device device)
		{
			m_Path = PathOf(device);
		}

		public static string PathOf(ILS2100Device device)
		{
			return Path.Combine(device.WorkingDirectory, FileName);
		}

		/// <summary>The controller state of the device, or null when no controller answers (no file).</summary>
		public static ControllerState Open(ILS2100Device device)
		{
			if (device == null || device.WorkingDirectory == null)
				return null;
			ControllerState state = new ControllerState(device);
			lock (FileLock)
			{
				if (!File.Exists(state.m_Path))
					return null;
				state.Load(File.ReadAllLines(state.m_Path));
			}
			return state;
		}

		public void Save()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("# LS2100 controller stand-in state: key=value lines, lists separated by ';' (see ControllerState).");
			Line(sb, "Running", Running ? "true" : "false");
			Line(sb, "ConnectionType", ConnectionType.ToString());
			Line(sb, "ConfigState", ConfigState.ToString());
			Line(sb, "IPAddresses", string.Join(";", IPAddresses.ToArray()));
			Line(sb, "AppMajorRevision", AppMajorRevision.ToString());
			Line(sb, "AppMinorRevision", AppMinorRevision.ToString());
			Line(sb, "FlashMajorRevision", FlashMajorRevision.ToString());
			Line(sb, "FlashMinorRevision", FlashMinorRevision.ToString());
			Line(sb, "DdrRevision", DdrRevision.ToString());
			Line(sb, "FirmwareProductName", FirmwareProductName);
			Line(sb, "FirmwareRevision", FirmwareRevision);
			Line(sb, "BaseLoadRevision", BaseLoadRevision);
			Line(sb, "DspFirmwareType", DspFirmwareType);
			Line(sb, "DspFirmwareVersion", DspFirmwareVersion);
			Line(sb, "DspFirmwareDate", DateText(DspFirmwareDate));
			Line(sb, "BootMonitorName", BootMonitorName);
			Line(sb, "BootMonitorVersion", BootMonitorVersion);
			Line(sb, "BootMonitorDate", DateText(BootMonitorDate));
			Line(sb, "CatalogName", CatalogName);
			Line(sb, "ParameterChecksum", ParameterChecksum.ToString());
			Line(sb, "ControlStateCode", ControlStateCode);
			Line(sb, "ReasonCode", ReasonCode.ToString());
			Line(sb, "Heartbeat", Heartbeat.ToString());
			Line(sb, "ControllerTimeOffsetSeconds", ControllerTimeOffsetSeconds.ToString());
			Line(sb, "LastReboot", LastReboot.ToString());
			Line(sb, "ActiveFaults", string.Join(";", ActiveFaults.ToArray()));
			Line(sb, "FaultHistory", string.Join(";", FaultHistory.ToArray()));
			foreach (KeyValuePair<string, string> kv in Values)
				Line(sb, kv.Key, kv.Value);
			// Written beside the file and moved over it, so that a reader (or a user's editor) never
			// finds it half written.
			string temp = m_Path + ".tmp";
			lock (FileLock)
			{
				File.WriteAllText(temp, sb.ToString());
				if (File.Exists(m_Path))
					File.Replace(temp, m_Path, null);
				else
					File.Move(temp, m_Path);
			}
		}

		private void Load(string[] lines)
		{
			foreach (string raw in lines)
			{
				string line = raw.Trim();
				int eq = line.IndexOf('=');
				if (line.Length == 0 || line.StartsWith("#") || eq <= 0)
					continue;
				string key = line.Substring(0, eq).Trim();
				string value = line.Substring(eq + 1).Trim();
				try
				{
					switch (key)
					{
						case "Running": Running = ToBool(value); break;
						case "ConnectionType": ConnectionType = (SdiConnectionType)Enum.Parse(typeof(SdiConnectionType), value, true); break;
						case "ConfigState": ConfigState = (SysConfigState)Enum.Parse(typeof(SysConfigState), value, true); break;
						case "IPAddresses": IPAddresses = ToList(value); break;
						case "AppMajorRevision": AppMajorRevision = ToUInt(value); break;
						case "AppMinorRevision": AppMinorRevision = ToUInt(value); break;
						case "FlashMajorRevision": FlashMajorRevision = ToUInt(value); break;
						case "FlashMinorRevision": FlashMinorRevision = ToUInt(value); break;
						case "DdrRevision": DdrRevision = ToUInt(value); break;
						case "FirmwareProductName": FirmwareProductName = value; break;
						case "FirmwareRevision": FirmwareRevision = value; break;
						case "BaseLoadRevision": BaseLoadRevision = value; break;
						case "DspFirmwareType": DspFirmwareType = value; break;
						case "DspFirmwareVersion": DspFirmwareVersion = value; break;
						case "DspFirmwareDate": DspFirmwareDate = ToDate(value); break;
						case "BootMonitorName": BootMonitorName = value; break;
						case "BootMonitorVersion": BootMonitorVersion = value; break;
						case "BootMonitorDate": BootMonitorDate = ToDate(value); break;
						case "CatalogName": CatalogName = value; break;
						case "ParameterChecksum": ParameterChecksum = ToUInt(value); break;
						case "ControlStateCode": ControlStateCode = value.ToUpperInvariant(); break;
						case "ReasonCode": ReasonCode = (int)ToLong(value); break;
						case "Heartbeat": Heartbeat = ToUInt(value); break;
						case "ControllerTimeOffsetSeconds": ControllerTimeOffsetSeconds = ToLong(value); break;
						case "ControllerTimeSeconds": ControllerTimeSeconds = ToUInt(value); break;
						case "LastReboot": LastReboot = ToUInt(value); break;
						case "ActiveFaults": ActiveFaults = ToList(value); break;
						case "FaultHistory": FaultHistory = ToList(value); break;
						default:
							Values[key] = value;
							break;
					}
				}
				catch (ArgumentException e)
				{
					throw new FormatException(string.Format("{0}: bad line '{1}' ({2})", m_Path, line, e.Message));
				}
			}
		}

		#endregion

		#region What the controller reports

		/// <summary>The controller's clock in Unix seconds; setting it moves the clock's offset.</summary>
		public uint ControllerTimeSeconds
		{
			get { return (uint)(NowSeconds() + ControllerTimeOffsetSeconds); }
			set { ControllerTimeOffsetSeconds = (long)value - NowSeconds(); }
		}

		/// <summary>True when the controller answers at the address (any address when none is set).</summary>
		public bool AnswersAt(System.Net.IPAddress address)
		{
			return IPAddresses.Count == 0 || (address != null && IPAddresses.Contains(address.ToString()));
		}

		/// <summary>
		/// The value text of a live variable, or null when the controller has none. Reading the
		/// heartbeat advances it (the caller saves the state).
		/// </summary>
		public string ValueOf(string name)
		{
			switch (BaseName(name))
			{
				case "ControlState":
					return ParseHex(ControlStateCode).ToString();
				case "MajorRevision":
					return AppMajorRevision.ToString();
				case "MinorRevision":
					return AppMinorRevision.ToString();
				case "DdrRevision":
					return DdrRevision.ToString();
				case "ControllerStateHeartbeat":
					Heartbeat++;
					return Heartbeat.ToString();
				case "ControllerTimeSeconds":
					return ControllerTimeSeconds.ToString();
				case "ControllerReasonCode":
					return ReasonCode.ToString();
				case "Parm_Chk_Sum":
					return ParameterChecksum.ToString();
				case "Ctrl_Stat":
				{
					string text;
					uint bits = Values.TryGetValue(name, out text) ? (uint)ParseLong(text) : 0u;
					bits &= ~6u;
					if (Running)
						bits |= 2u;
					if (ActiveFaults.Count > 0)
						bits |= 4u;
					return bits.ToString();
				}
				default:
				{
					string text;
					return Values.TryGetValue(name, out text) ? text : null;
				}
			}
		}

		/// <summary>The names of the live variables the controller has values for (channel R).</summary>
		public List<string> VariableNames()
		{
			List<string> names = new List<string>(new string[] { "ControlState_R", "MajorRevision_R", "MinorRevision_R",
				"DdrRevision_R", "ControllerStateHeartbeat_R", "ControllerTimeSeconds_R", "ControllerReasonCode_R",
				"Parm_Chk_Sum", "Ctrl_Stat" });
			foreach (string name in Values.Keys)
			{
				if (!names.Contains(name) && !name.StartsWith("Param."))
					names.Add(name);
			}
			return names;
		}

		public void RecordReboot()
		{
			LastReboot = (uint)NowSeconds();
		}

		#endregion

		#region Text helpers

		/// <summary>Parses decimal, "0x" hex, or a decimal number with a fraction (truncated).</summary>
		/// <summary>Parses decimal, "0x" hex, true/false or a number with a fraction (truncated); 0 otherwise.</summary>
		public static long ParseLong(string text)
		{
			text = (text ?? "").Trim();
			long l;
			if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) &&
				long.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out l))
				return l;
			if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
				return l;
			return (long)ParseDouble(text);
		}

		/// <summary>Parses a number ("0x" hex and true/false too); 0 when the text is none.</summary>
		public static double ParseDouble(string text)
		{
			text = (text ?? "").Trim();
			double d;
			long l;
			if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) &&
				long.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out l))
				return l;
			if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				return d;
			if (text.Equals("true", StringComparison.OrdinalIgnoreCase))
				return 1;
			return 0;
		}

		private static uint ParseHex(string text)
		{
			uint code;
			return uint.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code) ? code : 0u;
		}

		/// <summary>The variable name without its channel suffix ("_R", "_S", "_T").</summary>
		private static string BaseName(string name)
		{
			int us = name.LastIndexOf('_');
			if (us > 0 && us == name.Length - 2 && "RST".IndexOf(name[name.Length - 1]) >= 0)
				return name.Substring(0, us);
			return name;
		}

		private static long NowSeconds()
		{
			return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		}

		private static void Line(StringBuilder sb, string key, string value)
		{
			sb.Append(key).Append('=').AppendLine(value ?? "");
		}

		private static bool ToBool(string value)
		{
			return value.Equals("true", StringComparison.OrdinalIgnoreCase) || value == "1";
		}

		private static uint ToUInt(string value)
		{
			return value.Length == 0 ? 0u : (uint)ParseLong(value);
		}

		private static long ToLong(string value)
		{
			return value.Length == 0 ? 0L : ParseLong(value);
		}

		private static List<string> ToList(string value)
		{
			List<string> list = new List<string>();
			foreach (string item in value.Split(';'))
			{
				if (item.Trim().Length > 0)
					list.Add(item.Trim());
			}
			return list;
		}

		private static DateTime ToDate(string value)
		{
			DateTime date;
			return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : DateTime.MinValue;
		}

		private static string DateText(DateTime date)
		{
			return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		#endregion
	}
}
