// Plain stand-in for the LS2100 controller.
using System;
using System.Collections;
using System.Globalization;
using QuataTro.Automation;

namespace QuataTro.Comm.Controller
{
	/// <summary>The command connection to the controller's DSP; connected together with its DeviceConnection.</summary>
	public class AdlDspCommandConnection : IAdlDspCommandConnection
	{
		#region Fields

		// Ctrl_Stat bits the keypad reads: pump 1/2 selected, pump 1/2 running, blower 1/2 selected, blower 1/2 running.
		private const uint PumpSelected1 = 0x01000000u;
		private const uint PumpSelected2 = 0x02000000u;
		private const uint PumpRunning1 = 0x04000000u;
		private const uint PumpRunning2 = 0x08000000u;
		private const uint BlowerSelected1 = 0x10000000u;
		private const uint BlowerSelected2 = 0x20000000u;
		private const uint BlowerRunning1 = 0x40000000u;
		private const uint BlowerRunning2 = 0x80000000u;
		private const uint FaultBits = 0x0000000Cu;	// trip and alarm

		private DeviceConnection m_Connection;
		private LiveData m_LiveData;
		private bool m_Connected;
		private bool m_PingOnConnect = true;

		#endregion

		public AdlDspCommandConnection(DeviceConnection connection, LiveData liveData)
		{
			m_Connection = connection;
			m_LiveData = liveData;
		}

		#region Properties

		public bool IsConnected
		{
			get { return m_Connected; }
		}

		/// <summary>Set by the DeviceConnection when it connects or disconnects.</summary>
		internal bool Connected
		{
			set { m_Connected = value; }
		}

		public LiveData LiveData
		{
			get { return m_LiveData; }
		}

		/// <summary>The state of the controller while connected and answering, else null.</summary>
		internal ControllerState State
		{
			get
			{
				ControllerState state;
				return Open(out state).OK ? state : null;
			}
		}

		public bool PingOnConnect
		{
			set { m_PingOnConnect = value; }
		}

		#endregion

		public void Disconnect()
		{
			m_Connected = false;
		}

		#region Commands

		public ICommandReturn ControlCommand(AdlControlCmd cmd, object data)
		{
			return ControlCommand(cmd, data, false);
		}

		/// <summary>RESET reboots the controller, NORMAL_RESET clears the active faults, CHANGE_PUMP/CHANGE_BLOWER swap the selection.</summary>
		public ICommandReturn ControlCommand(AdlControlCmd cmd, object data, bool wait)
		{
			lock (ControllerState.FileLock)
			{
				ControllerState state;
				CommandReturn cr = Open(out state);
				if (!cr.OK)
					return cr;
				string text;
				uint bits = state.Values.TryGetValue("Ctrl_Stat", out text) ? (uint)ControllerState.ParseLong(text) : 0u;
				uint oldBits = bits;
				switch (cmd)
				{
					case AdlControlCmd.RESET:
						state.RecordReboot();
						break;
					case AdlControlCmd.NORMAL_RESET:
						state.ActiveFaults.Clear();	// the fault history keeps them
						bits &= ~FaultBits;
						break;
					case AdlControlCmd.CHANGE_PUMP:
						bits = Swap(bits, PumpSelected1, PumpSelected2, PumpRunning1, PumpRunning2);
						break;
					case AdlControlCmd.CHANGE_BLOWER:
						bits = Swap(bits, BlowerSelected1, BlowerSelected2, BlowerRunning1, BlowerRunning2);
						break;
				}
				if (bits != oldBits)
					state.Values["Ctrl_Stat"] = "0x" + bits.ToString("X8");
				state.Save();
				return cr;
			}
		}

		/// <summary>Selects the other unit (unit 1 when none is selected); a running unit follows the selection.</summary>
		private static uint Swap(uint bits, uint selected1, uint selected2, uint running1, uint running2)
		{
			bool toSecond = (bits & selected1) != 0;
			bool running = (bits & (running1 | running2)) != 0;
			bits &= ~(selected1 | selected2 | running1 | running2);
			bits |= toSecond ? selected2 : selected1;
			if (running)
				bits |= toSecond ? running2 : running1;
			return bits;
		}

		public ICommandReturn ReadCatalogInfo(out QuataTro.Comm.ICatalogInfo info)
		{
			info = null;
			ControllerState state;
			CommandReturn cr = Open(out state);
			if (cr.OK)
				info = new CatalogInfo(state.CatalogName);
			return cr;
		}

		public ICommandReturn ReadRevisionInfo(out string type, out string version, out DateTime date)
		{
			type = "";
			version = "";
			date = DateTime.MinValue;
			ControllerState state;
			CommandReturn cr = Open(out state);
			if (cr.OK)
			{
				type = state.DspFirmwareType;
				version = state.DspFirmwareVersion;
				date = state.DspFirmwareDate;
			}
			return cr;
		}

		public ICommandReturn ReadBootMonitorRevision(out string monitor, out string version, out DateTime date)
		{
			monitor = "";
			version = "";
			date = DateTime.MinValue;
			ControllerState state;
			CommandReturn cr = Open(out state);
			if (cr.OK)
			{
				monitor = state.BootMonitorName;
				version = state.BootMonitorVersion;
				date = state.BootMonitorDate;
			}
			return cr;
		}

		/// <summary>Reads the value of the DSP variable at the address (decimal, or else hex, as the variable lists it).</summary>
		public ICommandReturn ReadOneItem(AdlMemoryType memType, uint address, object dataType, ref object value)
		{
			lock (ControllerState.FileLock)
			{
				ControllerState state;
				CommandReturn cr = Open(out state);
				if (!cr.OK)
					return cr;
				IDspVariable var = FindDspVariable(address);
				uint heartbeat = state.Heartbeat;
				string text = var == null ? null : state.ValueOf(var.Name);
				if (text == null)
					return new CommandReturn(false, string.Format("The controller has no value at address {0}.", address));
				value = LiveValueSample.Typed(text, dataType as string);
				if (state.Heartbeat != heartbeat)
					state.Save();
				return cr;
			}
		}

		private IDspVariable FindDspVariable(uint address)
		{
			IEnumerable vars = m_Connection.Device.DspConfig.VariableList as IEnumerable;
			if (vars == null)
				return null;
			IDspVariable hexMatch = null;
			foreach (object item in vars)
			{
				IDspVariable var = item as IDspVariable;
				uint a;
				if (var == null)
					continue;
				if (uint.TryParse(var.Address, NumberStyles.Integer, CultureInfo.InvariantCulture, out a) && a == address)
					return var;
				if (hexMatch == null && uint.TryParse(var.Address, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out a) && a == address)
					hexMatch = var;
			}
			return hexMatch;
		}

		private CommandReturn Open(out ControllerState state)
		{
			state = null;
			if (!m_Connected)
				return new CommandReturn(false, string.Format("Not connected to the DSP of {0}.", m_Connection.Device.Name));
			try
			{
				state = m_Connection.OpenController();
				return new CommandReturn(true, "");
			}
			catch (Exception e)
			{
				return new CommandReturn(false, e.Message);
			}
		}

		#endregion
	}
}
