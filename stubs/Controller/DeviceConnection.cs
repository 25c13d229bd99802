// Plain stand-in for the LS2100 controller.
using System;
using System.ComponentModel;
using System.Net;
using QuataTro.Automation;

namespace QuataTro.Comm.Controller
{
	/// <summary>
	/// The connection of a device to its controller (the file-backed ControllerState): the SDI
	/// command channel, live data and the DSP command connection, connected together.
	/// </summary>
	public class DeviceConnection : IComboDeviceConnection
	{
		#region Fields

		private ILS2100Device m_Device;
		private IPAddress m_IPAddress;
		private bool m_Connected;
		private bool m_SuppressEvents;
		private SdiCommand m_Cmd;
		private LiveData m_LiveData;
		private AdlDspCommandConnection m_DspCommandConnection;

		#endregion

		public DeviceConnection(ILS2100Device device)
		{
			m_Device = device;
			m_LiveData = new LiveData(this);
			m_Cmd = new SdiCommand(this);
			m_DspCommandConnection = new AdlDspCommandConnection(this, m_LiveData);
		}

		#region Properties

		public ILS2100Device Device
		{
			get { return m_Device; }
		}

		public IPAddress IPAddress
		{
			get { return m_IPAddress; }
			set { m_IPAddress = value; }
		}

		public bool IsConnected
		{
			get { return m_Connected; }
		}

		public SdiCommand Cmd
		{
			get { return m_Cmd; }
		}

		public LiveData LiveData
		{
			get { return m_LiveData; }
		}

		public AdlDspCommandConnection DspCommandConnection
		{
			get { return m_DspCommandConnection; }
		}

		IAdlDspCommandConnection IComboDeviceConnection.DspCommandConnection
		{
			get { return m_DspCommandConnection; }
		}

		public bool SuppressConnectionEvents
		{
			set { m_SuppressEvents = value; }
		}

		#endregion

		#region Events

		public event ConnectionWarningEvent ConnectionWarningEvent;
		public event ConnectionEvent ConnectionEvent;

		#endregion

		#region Connect and disconnect

		/// <summary>Connects the command channel, live data and the DSP connection; throws when no controller answers.</summary>
		public void Connect()
		{
			ControllerState state = OpenController();

			// A controller that holds another device's parameters is a reason to ask first.
			if (!m_SuppressEvents && ConnectionWarningEvent != null && state.CatalogName.Length > 0 &&
				string.Compare(state.CatalogName, m_Device.Name, true) != 0)
			{
				CancelEventArgs ea = new CancelEventArgs();
				ConnectionWarningEvent(this, string.Format("The controller at {0} holds the parameters of '{1}', not of '{2}'. Connect anyway?",
					m_IPAddress, state.CatalogName, m_Device.Name), ea);
				if (ea.Cancel)
					return;
			}

			bool wasConnected = m_Connected;
			m_Cmd.Connect();
			m_LiveData.Connect();
			m_DspCommandConnection.Connected = true;
			m_Connected = true;
			if (!wasConnected && !m_SuppressEvents && ConnectionEvent != null)
				ConnectionEvent(this, new ConnectionEventData(null));
		}

		public void Disconnect()
		{
			bool wasConnected = m_Connected;
			m_Cmd.Disconnect();
			m_LiveData.Disconnect();
			m_DspCommandConnection.Connected = false;
			m_Connected = false;
			if (wasConnected && !m_SuppressEvents && ConnectionEvent != null)
				ConnectionEvent(this, new ConnectionEventData(null));
		}

		/// <summary>Live samples read as not valid until the next Connect.</summary>
		public void SuspendLiveData()
		{
			m_LiveData.Suspended = true;
		}

		/// <summary>The state of the controller that answers at IPAddress; throws a clear error when none does.</summary>
		public ControllerState OpenController()
		{
			if (m_IPAddress == null)
				throw new GEException("{0}", string.Format("No IP address is set for the connection to {0}.", m_Device.Name));
			ControllerState state = ControllerState.Open(m_Device);
			if (state == null)
				throw new GEException("{0}", string.Format("No LS2100 controller answers at {0} (no controller.txt in {1})",
					m_IPAddress, m_Device.WorkingDirectory));
			if (!state.AnswersAt(m_IPAddress))
				throw new GEException("{0}", string.Format("No LS2100 controller answers at {0} (controller.txt in {1} answers at {2})",
					m_IPAddress, m_Device.WorkingDirectory, string.Join(";", state.IPAddresses.ToArray())));
			return state;
		}

		#endregion
	}

	/// <summary>The SDI command channel to the controller.</summary>
	public class SdiCommand
	{
		#region Fields

		private DeviceConnection m_Connection;
		private bool m_Connected;
		private Exception m_ExceptionThatCausedClose;

		#endregion

		public SdiCommand(DeviceConnection connection)
		{
			m_Connection = connection;
		}

		#region Connection

		public bool IsConnected
		{
			get { return m_Connected; }
		}

		public Exception ExceptionThatCausedClose
		{
			get { return m_ExceptionThatCausedClose; }
		}

		/// <summary>What the controller reports for the channel; None while not connected.</summary>
		public SdiConnectionType ConnectionType
		{
			get
			{
				ControllerState state = m_Connected ? ControllerState.Open(m_Connection.Device) : null;
				return state == null ? SdiConnectionType.None : state.ConnectionType;
			}
		}

		/// <summary>Connects when a controller answers; otherwise keeps the reason in ExceptionThatCausedClose.</summary>
		public void Connect()
		{
			try
			{
				m_Connection.OpenController();
				m_ExceptionThatCausedClose = null;
				m_Connected = true;
			}
			catch (Exception e)
			{
				m_ExceptionThatCausedClose = e;
				m_Connected = false;
			}
		}

		public void Disconnect()
		{
			m_Connected = false;
		}

		#endregion

		#region Commands

		public ICommandReturn GetApplicationRevision(out IApplicationRevision revision)
		{
			revision = null;
			ControllerState state;
			CommandReturn cr = Open(out state);
			if (cr.OK)
				revision = new ApplicationRevision(state.AppMajorRevision, state.AppMinorRevision,
					state.FlashMajorRevision, state.FlashMinorRevision);
			return cr;
		}

		/// <summary>The firmware revision (named LS2100 or MK6E) and the base load revision.</summary>
		public ICommandReturn GetRevs(out ISdiRevInfo[] revisions)
		{
			revisions = null;
			ControllerState state;
			CommandReturn cr = Open(out state);
			if (cr.OK)
				revisions = new ISdiRevInfo[] {
					new SdiRevInfo(state.FirmwareProductName, state.FirmwareRevision),
					new SdiRevInfo("BASELOAD", state.BaseLoadRevision) };
			return cr;
		}

		/// <summary>The value of the controller variable at the (hex) address, or null when none answers.</summary>
		public ICommandReturn GetVariableValue(uint address, out object value)
		{
			value = null;
			lock (ControllerState.FileLock)
			{
				ControllerState state;
				CommandReturn cr = Open(out state);
				if (!cr.OK)
					return cr;
				foreach (string name in state.VariableNames())
				{
					IVariable var = m_Connection.Device.Symbols[name] as IVariable;
					uint varAddress;
					if (var != null && uint.TryParse(var.Address, System.Globalization.NumberStyles.HexNumber, null, out varAddress) &&
						varAddress == address)
					{
						string text = state.ValueOf(name);
						if (name.StartsWith("ControlState"))
							value = (ushort)ControllerState.ParseLong(text);	// the control state is a 16-bit word
						else
							value = LiveValueSample.Typed(text, null);
						if (name.StartsWith("ControllerStateHeartbeat"))
							state.Save();
						return cr;
					}
				}
				return new CommandReturn(false, string.Format("The controller has no variable at address {0:X}.", address));
			}
		}

		public ICommandReturn GetConfigState(ref SysConfigState configState)
		{
			ControllerState state;
			CommandReturn cr = Open(out state);
			if (cr.OK)
				configState = state.ConfigState;
			return cr;
		}

		private CommandReturn Open(out ControllerState state)
		{
			state = null;
			if (!m_Connected)
				return new CommandReturn(false, string.Format("Not connected to the controller of {0}.", m_Connection.Device.Name));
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

	/// <summary>The result of a controller command.</summary>
	public class CommandReturn : ICommandReturn
	{
		private bool m_OK;
		private string m_Message;

		public CommandReturn(bool ok, string message)
		{
			m_OK = ok;
			m_Message = message;
		}

		public bool OK
		{
			get { return m_OK; }
		}

		public string Message
		{
			get { return m_Message; }
		}
	}

	public class ApplicationRevision : IApplicationRevision
	{
		private TimeType m_RunningMajor;
		private TimeType m_RunningMinor;
		private TimeType m_FlashMajor;
		private TimeType m_FlashMinor;

		public ApplicationRevision(uint runningMajor, uint runningMinor, uint flashMajor, uint flashMinor)
		{
			m_RunningMajor = new TimeType(runningMajor);
			m_RunningMinor = new TimeType(runningMinor);
			m_FlashMajor = new TimeType(flashMajor);
			m_FlashMinor = new TimeType(flashMinor);
		}

		public TimeType RunningMajorRev
		{
			get { return m_RunningMajor; }
		}

		public TimeType RunningMinorRev
		{
			get { return m_RunningMinor; }
		}

		public TimeType ActiveFlashMajorRev
		{
			get { return m_FlashMajor; }
		}

		public TimeType ActiveFlashMinorRev
		{
			get { return m_FlashMinor; }
		}
	}

	public class SdiRevInfo : ISdiRevInfo
	{
		private string m_Name;
		private string m_Revision;

		public SdiRevInfo(string name, string revision)
		{
			m_Name = name;
			m_Revision = revision;
		}

		public string Name
		{
			get { return m_Name; }
		}

		public string Revision
		{
			get { return m_Revision; }
		}
	}

	public class CatalogInfo : ICatalogInfo
	{
		private string m_Name;

		public CatalogInfo(string name)
		{
			m_Name = name;
		}

		public string Name
		{
			get { return m_Name; }
		}
	}
}
