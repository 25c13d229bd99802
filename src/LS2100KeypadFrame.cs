/*
 * Shows a live keypad panel for an LS2100 device. A poll timer reads nine device variables through
 * a live data list and copies them onto the keypad's readouts, bargraphs and pump and blower
 * labels, while keypad button events become control commands. The constructor that takes a device
 * resolves the variables and starts the timer. StartLiveData and StopLiveData own the single list
 * in m_LiveList, and each start first releases any earlier list. The tick tracks connection
 * changes through m_Online, and closing, disposing or a runtime parameter change releases or
 * rebuilds the list.
 */
namespace QuataTro.UI.LS2100
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using QuataTro.Util;
	using QuataTro.UI.Sys;
	using QuataTro.Automation;
	using QuataTro.DocumentView;

	/// <summary>
	/// Summary description for LS2100KeypadFrame.
	/// </summary>
	public class LS2100KeypadFrame : System.Windows.Forms.Form, IView
	{
		private LS2100ComponentProxy m_Proxy;							// component proxy
		private ILS2100Device m_Device;									// device reference
		/// <summary>
		/// Slots 0 to 7 are meter readouts, with 0 and 1 also driving the bargraphs, and slot 8 is
		/// the control status word; the arrays below are all indexed this way.
		/// </summary>
		private const int NumberOfVars = 9;						// number of keypad variables being monitored
		private System.Windows.Forms.Timer m_LiveUpdateTimer;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// When false the tick handler refreshes the connection flag but reads no values.
		/// </summary>
		private bool m_Online;
		private LS2100Keypad keypad1;
		private ILiveClientList m_LiveList;		// Live Clients List
		private IDspVariable[] m_Variables;						// LS2100 variables list
		private ILiveClientVar[] m_LiveVariables;	// Live clients for the LS2100 variables

		/// <summary>
		/// Constructor
		/// </summary>
		public LS2100KeypadFrame()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Only this constructor resolves variables and enables the timer; the parameterless one
        /// leaves m_Device null, and the tick and button handlers dereference it.
        /// </summary>
        public LS2100KeypadFrame(LS2100ComponentProxy proxy, ILS2100Device device) : this()
		{
			m_Proxy = proxy;
			m_Device = device;					// must assign it before calling the member function

			if (m_Device != null)
			{
				InitializeLiveData();
				m_LiveUpdateTimer.Enabled = true;	// start live polling
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				// Releases the live list from the device before the timer and other components are
				// disposed.
				StopLiveData();	// stop live data polling

				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}
		
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LS2100KeypadFrame));
            this.m_LiveUpdateTimer = new System.Windows.Forms.Timer(this.components);
            this.keypad1 = new QuataTro.UI.LS2100.LS2100Keypad();
            this.SuspendLayout();
            // 
            // m_LiveUpdateTimer
            // 
            this.m_LiveUpdateTimer.Interval = 300;
            this.m_LiveUpdateTimer.Tick += new System.EventHandler(this.m_LiveUpdateTimer_Tick);
            // 
            // keypad1
            // 
            this.keypad1.AutoHeartBeat = true;
            this.keypad1.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.keypad1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("keypad1.BackgroundImage")));
            this.keypad1.Connected = false;
            this.keypad1.FaultIndex = 0;
            this.keypad1.HeartBeatIndex = 0;
            this.keypad1.Location = new System.Drawing.Point(0, 0);
            this.keypad1.Name = "keypad1";
            this.keypad1.Size = new System.Drawing.Size(453, 252);
            this.keypad1.TabIndex = 0;
            this.keypad1.Connect += new System.EventHandler(this.keypad1_Connect);
            this.keypad1.Command += new QuataTro.UI.LS2100.LS2100Keypad.KeypadCommandEventHandler(this.keypad1_Command);
            // 
            // LS2100KeypadFrame
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(447, 232);
            this.Controls.Add(this.keypad1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "LS2100KeypadFrame";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "LS2100 Keypad";
            this.Closed += new System.EventHandler(this.LS2100KeypadFrame_Closed);
            this.ResumeLayout(false);

		}

		#region event handlers

		private void keypad1_Connect(object sender, System.EventArgs e)
		{
			using (new WaitCursor(this))
			{
				// Acts as a toggle. After a disconnect the keypad's Connected flag is left for the
				// next tick to refresh; after a connect attempt it is set at once from the
				// resulting state.
				if (m_Device.DeviceConnection.IsConnected)
				{
					m_Device.DeviceConnection.Disconnect();
				}
				else
				{
					m_Proxy.ConnectToComponent(m_Device, false);
					keypad1.Connected = m_Device.DeviceConnection.IsConnected;
				}
			}
		}

		private void LS2100KeypadFrame_Closed(object sender, System.EventArgs e)
		{
			StopLiveData();	// stop live data polling

			if (Document.Views.Contains(this))
				Document.RemoveView(this);
		}
		#endregion

		#region Live data
		public void SyncronizeOnline()
		{
			StopLiveData();
			// m_Online ends up true only if a new list was created and the device is connected.
			m_Online = StartLiveData();
		}

		/// <summary>
		/// Online property
		/// </summary>
		public bool Online 
		{
			get 
			{ 
				return m_Online; 
			}
			set
			{
				// Turning online on keeps polling only when StartLiveData reports a connected
				// device; otherwise both flag and timer stay off. Turning it off also releases the
				// list.
				if (value)
				{
					if (StartLiveData())
					{
						m_Online = true;
						m_LiveUpdateTimer.Enabled = true;	// start live polling
					}
					else
					{
						m_Online = false;
						m_LiveUpdateTimer.Enabled = false;	// stop live polling
					}
				}
				else
				{
					m_Online = false;
					m_LiveUpdateTimer.Enabled = false;	// stop live polling
					StopLiveData();	// stop live data polling
				}
			}
		}

		private void OnConnected()
		{
			if (m_Online)
			{
				StartLiveData();
			}
		}

		private void OnDisconnected()
		{
			if (!m_Online)
			{
				StopLiveData();	// stop live data polling
			}
		}

		private void m_LiveUpdateTimer_Tick(object sender, System.EventArgs e)
		{
			// Comparing the connection with m_Online detects edges: on connect the flag is set
			// before OnConnected so StartLiveData runs; on disconnect it is cleared before
			// OnDisconnected so the list is released.
			if (m_Device.DeviceConnection.IsConnected)	// just connected
			{
				if (!m_Online)
				{
					m_Online = true;
					OnConnected();
				}
			}
			else		// disconnected
			{
				if (m_Online)
				{
					m_Online = false;
					OnDisconnected();
				}
			}

			keypad1.Connected = m_Device.DeviceConnection.IsConnected;

			if (!m_Online)
				return;

			// read keypad variables
			//
			for (int i=0; i<NumberOfVars; i++)
			{
				ILiveClientVar cv = m_LiveVariables[i];
				if (cv != null)
				{
					ILiveValueSample lv = cv.GetCurrentValue();
					if (lv != null)
					{
						// Slots 0 and 1 also fall into the bargraph branch below, so they update
						// both a readout and a bargraph.
						if (i < 8)		// load meter
						{
							IDspVariable loadvar = cv.Variable as IDspVariable;
							if (loadvar != null)
							{
								keypad1.Readout[i].Value = loadvar.ScaledValue(lv);
							}
						}
						if (i < 2)		// flow bargraph
						{
							double steps = lv.ToDouble(0);												// the current step number
							double perc = 0.0;																	// the flow percentage value
							IDspVariable flowvar = cv.Variable as IDspVariable;
							if (flowvar != null)
							{
								IDspScaleGroup sg = m_Device.DspConfig.DspScaleGroupDict[flowvar.ScaleGroup];
								if ((sg != null) && (sg.BaseParameter != null))
								{
									IDspParameter basepar = m_Device.DspConfig.ParameterList[sg.BaseParameter];
									if (basepar != null)
									{
										double baseval = double.Parse(basepar.Value);
										// The raw step count is divided by the scale group's base
										// parameter, e.g. 250 steps with a base of 1000 gives
										// 0.25, shown as 25. A missing scale group or base
										// parameter leaves the bar at 0.
										perc = steps/baseval;
									}
								}
							}
							keypad1.Bargraph[i].Value = perc*100.0;
						}
						if (i == 8)	// Control variables (bits)
						{
							double val = lv.ToDouble(0);
							// The status word arrives as a double and is truncated to an unsigned
							// bit set tested below.
							uint bits = (uint)val;

							// pump
							//
							if ((bits & 0x01000000u) == 0x01000000u)
							{
								keypad1.PumpSelected = string.Format(LS2100ComponentUIResources.PumpSelected, "1");
							}
							else if ((bits & 0x02000000u) == 0x02000000u)
							{
								keypad1.PumpSelected = string.Format(LS2100ComponentUIResources.PumpSelected, "2");
							}
							else
							{
								keypad1.PumpSelected = string.Format(LS2100ComponentUIResources.PumpSelected, "0");
							}

							if ((bits & 0x04000000u) == 0x04000000u)
							{
								keypad1.PumpRunning = string.Format(LS2100ComponentUIResources.PumpRunning, "1");
							}
							else if ((bits & 0x08000000u) == 0x08000000u)
							{
								keypad1.PumpRunning = string.Format(LS2100ComponentUIResources.PumpRunning, "2");
							}
							else
							{
								keypad1.PumpRunning = string.Format(LS2100ComponentUIResources.PumpRunning, GlobalResources.Off);
							}

							// blower
							//
							if ((bits & 0x00800000u) == 0x00800000u)
							{
								keypad1.ShowBlowerControls();

								if ((bits & 0x10000000u) == 0x10000000u)
								{
									keypad1.BlowerSelected = string.Format(LS2100ComponentUIResources.BlowerSelected, "1");
								}
								else if ((bits & 0x20000000u) == 0x20000000u)
								{
									keypad1.BlowerSelected = string.Format(LS2100ComponentUIResources.BlowerSelected, "2");
								}
								else
								{
									keypad1.BlowerSelected = string.Format(LS2100ComponentUIResources.BlowerSelected, "0");
								}

								if ((bits & 0x40000000u) == 0x40000000u)
								{
									keypad1.BlowerRunning = string.Format(LS2100ComponentUIResources.BlowerRunning, "1");
								}
								else if ((bits & 0x80000000u) == 0x80000000u)
								{
									keypad1.BlowerRunning = string.Format(LS2100ComponentUIResources.BlowerRunning, "2");
								}
								else
								{
									keypad1.BlowerRunning = string.Format(LS2100ComponentUIResources.BlowerRunning, GlobalResources.Off);
								}
							}
							else
							{
								keypad1.HideBlowerControls();
							}
						}
					}	// if lv != null
				}	// if cv != null
			}	// for i
		}
	
		/// <summary>
		/// Initialize live data variables
		/// </summary>
		private void InitializeLiveData()
		{
			// New arrays are built below, so the old list is released before its client slots are
			// replaced.
			StopLiveData();	// release all the live data clients

			m_Variables = new IDspVariable[NumberOfVars];
			m_LiveVariables = new ILiveClientVar[NumberOfVars];
			IDspParameter[] pars = new IDspParameter[NumberOfVars];
			IDspParameterList parlist = m_Device.DspConfig.ParameterList;
			IDspVariableList varlist = m_Device.DspConfig.VariableList;
			IDspVariable var = null;

			for (int i=0; i<NumberOfVars; i++)
			{
				if (i == 8) // control variable
				{
					var = varlist["Ctrl_Stat"];
					if (var != null)
					{
						m_Variables[i] = var;
					}
				}
				else
				{
					// Slot i takes parameter Kd_Met_{i+1}_Adr, e.g. slot 0 reads Kd_Met_1_Adr;
					// only a pointer parameter yields a variable, which also labels the readout. A
					// slot that resolves nothing stays null and is skipped by StartLiveData and
					// the tick.
					IDspParameter par = parlist[string.Format("Kd_Met_{0}_Adr",(i+1))];
					if (par != null)
					{
						pars[i] = par;
						if (par.IsPointer)
						{
							var = par.GetPointerVar();
							if (var != null)
							{
                                keypad1.Readout[i].Description = var.LongName;
								m_Variables[i] = var;
							}
						}
					}
				}
			}

			if (m_Online)
				StartLiveData();
		}

		/// <summary>
		/// Starts live data
		/// </summary>
		private bool StartLiveData()
		{
			StopLiveData();	// a list started before is released first
			// The list is created and filled even while the device is disconnected, but started
			// only when connected.
			m_LiveList = m_Device.DspCommandConnection.LiveData.AddList(null); // create live data list
			if (m_LiveList == null)
			{
				return false;
			}

			for (int i=0; i<NumberOfVars; i++)
			{
				if (m_Variables[i] != null)
				{
					m_LiveVariables[i] = m_LiveList.Add(m_Variables[i]);	// add variables to the live data list
				}
				else
				{
					m_LiveVariables[i] = null;
				}
			}

			if (m_Device.DeviceConnection.IsConnected)
			{
				m_LiveList.Start(500);	// start live clients
			}
			// Returns whether polling started, that is whether the device is connected.
			return m_Device.DeviceConnection.IsConnected;
		}

		/// <summary>
		/// Stop live data
		/// </summary>
		private void StopLiveData()
		{
			if (m_LiveList == null)
				return;

			// Clearing the field makes later calls return at once until a new list is created.
			m_Device.DeviceConnection.LiveData.RemoveList(m_LiveList);
			m_LiveList = null;
		}
		#endregion

		#region Commands
		void SendAdlCommand(AdlControlCmd cmd)
		{
			// Commands are dropped while the keypad shows disconnected, a state refreshed by the
			// last tick or connect attempt.
			if (!keypad1.Connected)
				return;

			m_Device.DspCommandConnection.ControlCommand(cmd, null);
		}
		#endregion

		private void keypad1_Command(object sender, string command)
		{
			// Unknown command strings are ignored.
			switch (command)
			{
				case "ResetFaults": // reset faults
					SendAdlCommand(AdlControlCmd.NORMAL_RESET);
					break;
				case "ChangePump": // change pump
					SendAdlCommand(AdlControlCmd.CHANGE_PUMP);
					break;
				case "ChangeBlower": // change blower
					SendAdlCommand(AdlControlCmd.CHANGE_BLOWER);
					break;
			}
		}

		#region IView Members

		public void OnUpdate(object sender, object hint, System.Enum flags)
		{
			if (flags is UpdateFlag && (UpdateFlag)flags == UpdateFlag.RUNTIME_CHANGED && hint is IDspParameter)
			{
				// InitializeLiveData already restarts the list when online; the StartLiveData call
				// after it releases that list first, so one list is registered at the end.
				StopLiveData();

				InitializeLiveData();

				StartLiveData();
			}
		}

		public bool Close()
		{
			base.Close();
			// Reports success whenever the form's close has been requested.
			return true;
		}

		public QuataTro.DocumentView.IDocument Document
		{
			get 
			{ 
				return m_Document; 
			}
			set
			{
				m_Document = value;
			}
		}
		#endregion

		#region private members
		private QuataTro.DocumentView.IDocument m_Document;
		#endregion



	}
}
