/*
 * A Windows Forms user control that shows a device's status (two bargraphs, eight readouts,
 * heartbeat and fault lamps, four pump/blower labels) and offers three command keys plus a connect
 * toggle. Key clicks leave the control only as strings on the Command event, and the toggle only
 * raises Connect. The host answers by setting Connected, which enables or disables every child
 * except the toggle's panel. While connected, a one-second timer sweeps the heartbeat lamp up and
 * down. The constructor must call InitializeComponent before it fills the index arrays and creates
 * the two lamps.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using QuataTro.UI.Dsp;

namespace QuataTro.UI.LS2100
{
    public class LS2100Keypad : System.Windows.Forms.UserControl
    {
        #region Control creation & destruction
        private System.Windows.Forms.ImageList imageListKeys;
        private KPKey keyResetFaults;
        private Bargraph kpBargraph0;
        private Bargraph kpBargraph1;
        private KPReadout kpReadout2;
        private KPReadout kpReadout0;
        private KPReadout kpReadout1;
        private KPReadout kpReadout3;
        private KPReadout kpReadout4;
        private KPReadout kpReadout7;
        private KPReadout kpReadout6;
        private KPReadout kpReadout5;
        private System.Windows.Forms.ImageList imageListHeartBeat;
        private System.Windows.Forms.ImageList imageListFault;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer timerHeartBeat;
        private System.Windows.Forms.ToolBarButton buttonConnect;
        private System.Windows.Forms.ToolBar toolBarConnect;
        private System.Windows.Forms.Panel panelConnect;
        private System.Windows.Forms.ImageList imageListMisc;
        private KPKey keyChangePump;
        private KPKey keyChangeBlower;
        private System.Windows.Forms.Label m_lblPumpSelected;
        private System.Windows.Forms.Label m_lblPumpRunning;
        private System.Windows.Forms.Label m_lblBlowerRunning;
        private System.Windows.Forms.Label m_lblBlowerSelected;

        public LS2100Keypad()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // The designer's Arial font and empty captions are replaced by a generic sans-serif
            // font and resource strings. This must follow InitializeComponent, because before that
            // call the keys are still null.
            keyChangePump.ButtonFont = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 7);
            keyChangePump.ButtonText = LS2100ComponentUIResources.ChangePump;
            keyChangeBlower.ButtonFont = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 7);
            keyChangeBlower.ButtonText = LS2100ComponentUIResources.ChangeBlower;
            keyResetFaults.ButtonFont = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 7);
            keyResetFaults.ButtonText = LS2100ComponentUIResources.ResetFaults;

            // Readout k is the designer's kpReadoutk. Readouts 0 and 1 sit at x=15 beside the two
            // bars, 2–4 form the row at y=101, and 5–7 the row at y=142.
            Bargraph[0] = kpBargraph0;
            Bargraph[1] = kpBargraph1;
            Readout[0] = kpReadout0;
            Readout[1] = kpReadout1;
            Readout[2] = kpReadout2;
            Readout[3] = kpReadout3;
            Readout[4] = kpReadout4;
            Readout[5] = kpReadout5;
            Readout[6] = kpReadout6;
            Readout[7] = kpReadout7;

            this.BackgroundImage = DspUIResources.KeypadBackground;

            Connected = false;
            for (int i=0; i<2; i++)
            {
                // The lamps are added to Controls, so later changes to Connected enable and
                // disable them along with the designer controls.
                KPIndicator kp = new KPIndicator();
                m_Indicators[i] = kp;
                kp.BackColor = Color.White;
                // -1 is outside the ranges that the HeartBeatIndex and FaultIndex setters clamp
                // to, so only this line can set it.
                kp.Index = -1;
                // The lamps are stacked 27 pixels apart: i=0 at y=22, i=1 at y=49.
                kp.Location = new System.Drawing.Point(233, 22 + i*27);
                Controls.Add(kp);
            }
            m_Indicators[0].Images = imageListHeartBeat;
            m_Indicators[1].Images = imageListFault;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // components owns the image lists and the timer created with it, so they are released
            // here, before the base class disposes the child controls.
            if( disposing )
            {
                if(components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LS2100Keypad));
            this.imageListKeys = new System.Windows.Forms.ImageList(this.components);
            this.keyChangePump = new QuataTro.UI.Dsp.KPKey();
            this.keyResetFaults = new QuataTro.UI.Dsp.KPKey();
            this.keyChangeBlower = new QuataTro.UI.Dsp.KPKey();
            this.kpBargraph0 = new QuataTro.UI.Dsp.Bargraph();
            this.kpBargraph1 = new QuataTro.UI.Dsp.Bargraph();
            this.kpReadout0 = new QuataTro.UI.Dsp.KPReadout();
            this.kpReadout1 = new QuataTro.UI.Dsp.KPReadout();
            this.kpReadout2 = new QuataTro.UI.Dsp.KPReadout();
            this.kpReadout3 = new QuataTro.UI.Dsp.KPReadout();
            this.kpReadout4 = new QuataTro.UI.Dsp.KPReadout();
            this.kpReadout7 = new QuataTro.UI.Dsp.KPReadout();
            this.kpReadout6 = new QuataTro.UI.Dsp.KPReadout();
            this.kpReadout5 = new QuataTro.UI.Dsp.KPReadout();
            this.imageListHeartBeat = new System.Windows.Forms.ImageList(this.components);
            this.imageListFault = new System.Windows.Forms.ImageList(this.components);
            this.timerHeartBeat = new System.Windows.Forms.Timer(this.components);
            this.toolBarConnect = new System.Windows.Forms.ToolBar();
            this.buttonConnect = new System.Windows.Forms.ToolBarButton();
            this.imageListMisc = new System.Windows.Forms.ImageList(this.components);
            this.panelConnect = new System.Windows.Forms.Panel();
            this.m_lblPumpSelected = new System.Windows.Forms.Label();
            this.m_lblPumpRunning = new System.Windows.Forms.Label();
            this.m_lblBlowerRunning = new System.Windows.Forms.Label();
            this.m_lblBlowerSelected = new System.Windows.Forms.Label();
            this.panelConnect.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageListKeys
            // 
            this.imageListKeys.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageListKeys.ImageSize = new System.Drawing.Size(39, 39);
            this.imageListKeys.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListKeys.ImageStream")));
            this.imageListKeys.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // keyChangePump
            // 
            this.keyChangePump.BackColor = System.Drawing.Color.Transparent;
            this.keyChangePump.BitmapList = this.imageListKeys;
            this.keyChangePump.ButtonFont = new System.Drawing.Font("Arial", 7F);
            this.keyChangePump.ButtonText = "";
            this.keyChangePump.Color = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(85)), ((System.Byte)(173)));
            this.keyChangePump.Enabled = false;
            this.keyChangePump.Location = new System.Drawing.Point(336, 31);
            this.keyChangePump.Name = "keyChangePump";
            this.keyChangePump.Size = new System.Drawing.Size(39, 39);
            this.keyChangePump.TabIndex = 1;
            this.keyChangePump.Click += new System.EventHandler(this.keyChangePump_Click);
            // 
            // keyResetFaults
            // 
            this.keyResetFaults.BackColor = System.Drawing.Color.Transparent;
            this.keyResetFaults.BitmapList = this.imageListKeys;
            this.keyResetFaults.ButtonFont = new System.Drawing.Font("Arial", 7F);
            this.keyResetFaults.ButtonText = "";
            this.keyResetFaults.Color = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(85)), ((System.Byte)(173)));
            this.keyResetFaults.Enabled = false;
            this.keyResetFaults.Location = new System.Drawing.Point(283, 31);
            this.keyResetFaults.Name = "keyResetFaults";
            this.keyResetFaults.Size = new System.Drawing.Size(39, 39);
            this.keyResetFaults.TabIndex = 1;
            this.keyResetFaults.Click += new System.EventHandler(this.keyResetFaults_Click);
            // 
            // keyChangeBlower
            // 
            this.keyChangeBlower.BackColor = System.Drawing.Color.Transparent;
            this.keyChangeBlower.BitmapList = this.imageListKeys;
            this.keyChangeBlower.ButtonFont = new System.Drawing.Font("Arial", 7F);
            this.keyChangeBlower.ButtonText = "";
            this.keyChangeBlower.Color = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(85)), ((System.Byte)(173)));
            this.keyChangeBlower.Enabled = false;
            this.keyChangeBlower.Location = new System.Drawing.Point(336, 85);
            this.keyChangeBlower.Name = "keyChangeBlower";
            this.keyChangeBlower.Size = new System.Drawing.Size(39, 39);
            this.keyChangeBlower.TabIndex = 1;
            this.keyChangeBlower.Click += new System.EventHandler(this.keyChangeBlower_Click);
            // 
            // kpBargraph0
            // 
            this.kpBargraph0.BackColor = System.Drawing.Color.White;
            this.kpBargraph0.Location = new System.Drawing.Point(98, 20);
            this.kpBargraph0.MaxText = "100%";
            this.kpBargraph0.MaxValue = 100;
            this.kpBargraph0.MinText = "0";
            this.kpBargraph0.MinValue = 0;
            this.kpBargraph0.Name = "kpBargraph0";
            this.kpBargraph0.Size = new System.Drawing.Size(135, 32);
            this.kpBargraph0.TabIndex = 2;
            this.kpBargraph0.Value = 0;
            // 
            // kpBargraph1
            // 
            this.kpBargraph1.BackColor = System.Drawing.Color.White;
            this.kpBargraph1.Location = new System.Drawing.Point(98, 61);
            this.kpBargraph1.MaxText = "100%";
            this.kpBargraph1.MaxValue = 100;
            this.kpBargraph1.MinText = "0";
            this.kpBargraph1.MinValue = 0;
            this.kpBargraph1.Name = "kpBargraph1";
            this.kpBargraph1.Size = new System.Drawing.Size(135, 32);
            this.kpBargraph1.TabIndex = 3;
            this.kpBargraph1.Value = 0;
            // 
            // kpReadout0
            // 
            this.kpReadout0.BackColor = System.Drawing.Color.White;
            this.kpReadout0.Description = "";
            this.kpReadout0.ImeMode = System.Windows.Forms.ImeMode.On;
            this.kpReadout0.Location = new System.Drawing.Point(15, 20);
            this.kpReadout0.Name = "kpReadout0";
            this.kpReadout0.Size = new System.Drawing.Size(77, 26);
            this.kpReadout0.TabIndex = 4;
            this.kpReadout0.Value = "";
            // 
            // kpReadout1
            // 
            this.kpReadout1.BackColor = System.Drawing.Color.White;
            this.kpReadout1.Description = "";
            this.kpReadout1.ImeMode = System.Windows.Forms.ImeMode.On;
            this.kpReadout1.Location = new System.Drawing.Point(15, 61);
            this.kpReadout1.Name = "kpReadout1";
            this.kpReadout1.Size = new System.Drawing.Size(77, 26);
            this.kpReadout1.TabIndex = 5;
            this.kpReadout1.Value = "";
            // 
            // kpReadout2
            // 
            this.kpReadout2.BackColor = System.Drawing.Color.White;
            this.kpReadout2.Description = "";
            this.kpReadout2.ImeMode = System.Windows.Forms.ImeMode.On;
            this.kpReadout2.Location = new System.Drawing.Point(15, 101);
            this.kpReadout2.Name = "kpReadout2";
            this.kpReadout2.Size = new System.Drawing.Size(77, 26);
            this.kpReadout2.TabIndex = 6;
            this.kpReadout2.Value = "";
            // 
            // kpReadout3
            // 
            this.kpReadout3.BackColor = System.Drawing.Color.White;
            this.kpReadout3.Description = "";
            this.kpReadout3.ImeMode = System.Windows.Forms.ImeMode.On;
            this.kpReadout3.Location = new System.Drawing.Point(92, 101);
            this.kpReadout3.Name = "kpReadout3";
            this.kpReadout3.Size = new System.Drawing.Size(77, 26);
            this.kpReadout3.TabIndex = 7;
            this.kpReadout3.Value = "";
            // 
            // kpReadout4
            // 
            this.kpReadout4.BackColor = System.Drawing.Color.White;
            this.kpReadout4.Description = "";
            this.kpReadout4.ImeMode = System.Windows.Forms.ImeMode.On;
            this.kpReadout4.Location = new System.Drawing.Point(171, 101);
            this.kpReadout4.Name = "kpReadout4";
            this.kpReadout4.Size = new System.Drawing.Size(77, 26);
            this.kpReadout4.TabIndex = 8;
            this.kpReadout4.Value = "";
            // 
            // kpReadout7
            // 
            this.kpReadout7.BackColor = System.Drawing.Color.White;
            this.kpReadout7.Description = "";
            this.kpReadout7.ImeMode = System.Windows.Forms.ImeMode.On;
            this.kpReadout7.Location = new System.Drawing.Point(171, 142);
            this.kpReadout7.Name = "kpReadout7";
            this.kpReadout7.Size = new System.Drawing.Size(77, 26);
            this.kpReadout7.TabIndex = 11;
            this.kpReadout7.Value = "";
            // 
            // kpReadout6
            // 
            this.kpReadout6.BackColor = System.Drawing.Color.White;
            this.kpReadout6.Description = "";
            this.kpReadout6.ImeMode = System.Windows.Forms.ImeMode.On;
            this.kpReadout6.Location = new System.Drawing.Point(92, 142);
            this.kpReadout6.Name = "kpReadout6";
            this.kpReadout6.Size = new System.Drawing.Size(77, 26);
            this.kpReadout6.TabIndex = 10;
            this.kpReadout6.Value = "";
            // 
            // kpReadout5
            // 
            this.kpReadout5.BackColor = System.Drawing.Color.White;
            this.kpReadout5.Description = "";
            this.kpReadout5.ImeMode = System.Windows.Forms.ImeMode.On;
            this.kpReadout5.Location = new System.Drawing.Point(15, 142);
            this.kpReadout5.Name = "kpReadout5";
            this.kpReadout5.Size = new System.Drawing.Size(77, 26);
            this.kpReadout5.TabIndex = 9;
            this.kpReadout5.Value = "";
            // 
            // imageListHeartBeat
            // 
            this.imageListHeartBeat.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageListHeartBeat.ImageSize = new System.Drawing.Size(12, 12);
            this.imageListHeartBeat.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListHeartBeat.ImageStream")));
            this.imageListHeartBeat.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // imageListFault
            // 
            this.imageListFault.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageListFault.ImageSize = new System.Drawing.Size(12, 12);
            this.imageListFault.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListFault.ImageStream")));
            this.imageListFault.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // timerHeartBeat
            // 
            this.timerHeartBeat.Interval = 1000;
            this.timerHeartBeat.Tick += new System.EventHandler(this.timerHeartBeat_Tick);
            // 
            // toolBarConnect
            // 
            this.toolBarConnect.AutoSize = false;
            this.toolBarConnect.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
                                                                                               this.buttonConnect});
            this.toolBarConnect.ButtonSize = new System.Drawing.Size(22, 22);
            this.toolBarConnect.Divider = false;
            this.toolBarConnect.Dock = System.Windows.Forms.DockStyle.None;
            this.toolBarConnect.DropDownArrows = true;
            this.toolBarConnect.ImageList = this.imageListMisc;
            this.toolBarConnect.Location = new System.Drawing.Point(3, 0);
            this.toolBarConnect.Name = "toolBarConnect";
            this.toolBarConnect.ShowToolTips = true;
            this.toolBarConnect.Size = new System.Drawing.Size(24, 25);
            this.toolBarConnect.TabIndex = 13;
            this.toolBarConnect.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarConnect_ButtonClick);
            // 
            // buttonConnect
            // 
            this.buttonConnect.ImageIndex = 0;
            // 
            // imageListMisc
            // 
            this.imageListMisc.ImageSize = new System.Drawing.Size(16, 16);
            this.imageListMisc.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListMisc.ImageStream")));
            this.imageListMisc.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // panelConnect
            // 
            this.panelConnect.BackColor = System.Drawing.SystemColors.Control;
            this.panelConnect.Controls.Add(this.toolBarConnect);
            this.panelConnect.Location = new System.Drawing.Point(405, 156);
            this.panelConnect.Name = "panelConnect";
            this.panelConnect.Size = new System.Drawing.Size(28, 25);
            this.panelConnect.TabIndex = 14;
            // 
            // m_lblPumpSelected
            // 
            this.m_lblPumpSelected.BackColor = System.Drawing.Color.White;
            this.m_lblPumpSelected.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_lblPumpSelected.Location = new System.Drawing.Point(20, 178);
            this.m_lblPumpSelected.Name = "m_lblPumpSelected";
            this.m_lblPumpSelected.Size = new System.Drawing.Size(95, 15);
            this.m_lblPumpSelected.TabIndex = 15;
            this.m_lblPumpSelected.Text = "Pump Selected:";
            // 
            // m_lblPumpRunning
            // 
            this.m_lblPumpRunning.BackColor = System.Drawing.Color.White;
            this.m_lblPumpRunning.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_lblPumpRunning.Location = new System.Drawing.Point(20, 199);
            this.m_lblPumpRunning.Name = "m_lblPumpRunning";
            this.m_lblPumpRunning.Size = new System.Drawing.Size(95, 15);
            this.m_lblPumpRunning.TabIndex = 16;
            this.m_lblPumpRunning.Text = "Pump Running:";
            // 
            // m_lblBlowerRunning
            // 
            this.m_lblBlowerRunning.BackColor = System.Drawing.Color.White;
            this.m_lblBlowerRunning.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_lblBlowerRunning.Location = new System.Drawing.Point(147, 199);
            this.m_lblBlowerRunning.Name = "m_lblBlowerRunning";
            this.m_lblBlowerRunning.Size = new System.Drawing.Size(95, 15);
            this.m_lblBlowerRunning.TabIndex = 17;
            this.m_lblBlowerRunning.Text = "Blower Running:";
            // 
            // m_lblBlowerSelected
            // 
            this.m_lblBlowerSelected.BackColor = System.Drawing.Color.White;
            this.m_lblBlowerSelected.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_lblBlowerSelected.Location = new System.Drawing.Point(147, 178);
            this.m_lblBlowerSelected.Name = "m_lblBlowerSelected";
            this.m_lblBlowerSelected.Size = new System.Drawing.Size(95, 15);
            this.m_lblBlowerSelected.TabIndex = 18;
            this.m_lblBlowerSelected.Text = "Blower Selected:";
            // 
            // LS2100Keypad
            // 
            this.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.Controls.Add(this.m_lblBlowerSelected);
            this.Controls.Add(this.m_lblBlowerRunning);
            this.Controls.Add(this.m_lblPumpRunning);
            this.Controls.Add(this.m_lblPumpSelected);
            this.Controls.Add(this.panelConnect);
            this.Controls.Add(this.kpReadout0);
            this.Controls.Add(this.kpReadout1);
            this.Controls.Add(this.kpReadout2);
            this.Controls.Add(this.kpReadout3);
            this.Controls.Add(this.kpReadout4);
            this.Controls.Add(this.kpReadout5);
            this.Controls.Add(this.kpReadout6);
            this.Controls.Add(this.kpReadout7);
            this.Controls.Add(this.kpBargraph0);
            this.Controls.Add(this.kpBargraph1);
            this.Controls.Add(this.keyChangePump);
            this.Controls.Add(this.keyResetFaults);
            this.Controls.Add(this.keyChangeBlower);
            this.Name = "LS2100Keypad";
            this.Size = new System.Drawing.Size(453, 252);
            this.panelConnect.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Keypad buttons/readouts/lamps
        /// <summary>
        /// Both arrays are public and are filled by the constructor. Callers write values through
        /// index 0–1 and 0–7.
        /// </summary>
        public Bargraph[] Bargraph = new Bargraph[2];
        public KPReadout[] Readout = new KPReadout[8];

        /// <summary>
        /// Element 0 is the heartbeat lamp, element 1 the fault lamp.
        /// </summary>
        KPIndicator[] m_Indicators = new KPIndicator[2];
        [Browsable(true)]
        public int HeartBeatIndex
        {
            get { return m_Indicators[0].Index; }
            // Clamped to 0..4, so 7 becomes 4 and -3 becomes 0.
            set { m_Indicators[0].Index = Math.Max(Math.Min(4,value),0); }
        }

        [Browsable(true)]
        public int FaultIndex
        {
            get { return m_Indicators[1].Index; }
            // Clamped to 0..2.
            set { m_Indicators[1].Index = Math.Max(Math.Min(2,value),0); }
        }

        #endregion

        #region Pump/Blower Indicators
        /// <summary>
        /// The label text is replaced whole, so a caller that sets it loses the designer's "Pump
        /// Selected:" caption unless it includes that text.
        /// </summary>
        public string PumpSelected
        {
            get  { return m_lblPumpSelected.Text; }
            set { m_lblPumpSelected.Text = value; }
        }

        public string PumpRunning
        {
            get { return m_lblPumpRunning.Text; }
            set { m_lblPumpRunning.Text = value; }
        }

        public string BlowerSelected
        {
            get  { return m_lblBlowerSelected.Text; }
            set { m_lblBlowerSelected.Text = value; }
        }

        public string BlowerRunning
        {
            get { return m_lblBlowerRunning.Text; }
            set { m_lblBlowerRunning.Text = value; }
        }

        /// <summary>
        /// Only the blower labels are hidden; keyChangeBlower stays visible. They are hidden also
        /// while the keypad itself is not shown yet.
        /// </summary>
        public void HideBlowerControls()
        {
            m_lblBlowerSelected.Visible = false;
            m_lblBlowerRunning.Visible = false;
        }

        public void ShowBlowerControls()
        {
            // Only the selected label is tested. In this class both labels are always shown and
            // hidden together, so it stands for the pair.
            if ( !m_lblBlowerSelected.Visible) {
                m_lblBlowerSelected.Visible = true;
                m_lblBlowerRunning.Visible = true;
            }
        }

        #endregion

        #region Heartbeat management
        bool m_AutoHeartBeat = false;
        /// <summary>
        /// Direction of the heartbeat sweep; true means the index is rising.
        /// </summary>
        bool m_AutoHeartBeatUp = true;

        [Browsable(true)]
        public bool AutoHeartBeat
        {
            get { return m_AutoHeartBeat; }
            // The flag and the timer are set in one chained assignment, so turning this off also
            // stops the ticks.
            set { m_AutoHeartBeat = timerHeartBeat.Enabled = value; }
        }

        private void timerHeartBeat_Tick(object sender, System.EventArgs e)
        {
            // While disconnected the lamp is held at 0 each second and the sweep direction is kept
            // as it was.
            if ( !m_Connected ) {
                HeartBeatIndex = 0;
                return;
            }

            // Connected sequence, one step per tick: 0,1,2,3,4,3,2,1,0,1,… At 4 the index goes to
            // 3 and the direction flips down. At 0 it goes to 1 and the direction flips up.
            if ( m_AutoHeartBeatUp ) {
                if ( HeartBeatIndex == 4 ) {
                    HeartBeatIndex = 3;
                    m_AutoHeartBeatUp = false;
                    return;
                }
                HeartBeatIndex++;
                return;
            }
            if ( HeartBeatIndex == 0 ) {
                HeartBeatIndex = 1;
                m_AutoHeartBeatUp = true;
                return;
            }
            HeartBeatIndex--;
        }
        #endregion

        #region Connect checkbox
        bool m_Connected = false;
        public bool Connected
        {
            get { return m_Connected; }
            set
            {
                // Assigning the current value does nothing, so the toolbar and child controls
                // change only on a real transition.
                if ( m_Connected != value ) {
                    m_Connected = value;
                    // The click handler only raises Connect, so the pushed look of the button
                    // follows this property, set by the host.
                    toolBarConnect.Buttons[0].Pushed = m_Connected;
                    foreach ( Control c in Controls) {
                        // panelConnect holds the connect toggle and is skipped so that the user
                        // can still reconnect.
                        if ( c != panelConnect )
                            c.Enabled = m_Connected;
                    }
                }
            }
        }

        public event System.EventHandler Connect;
        private void toolBarConnect_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            if (Connect != null) {
                Connect(this, new System.EventArgs());
            }
        }
        #endregion

        #region Keypad button handling
        /// <summary>
        /// command is one of "ResetFaults", "ChangePump" or "ChangeBlower", sent by the three key
        /// handlers below.
        /// </summary>
        public delegate void KeypadCommandEventHandler( object sender, string command );
        public event KeypadCommandEventHandler Command;

        void FireCommand( string command)
        {
            // With no subscriber, a key press is silently dropped.
            if ( Command != null) {
                Command(this, command);
            }
        }

        private void keyResetFaults_Click(object sender, System.EventArgs e)
        {
            FireCommand("ResetFaults");
        }

        private void keyChangePump_Click(object sender, System.EventArgs e)
        {
            FireCommand("ChangePump");
        }

        private void keyChangeBlower_Click(object sender, System.EventArgs e)
        {
            FireCommand("ChangeBlower");
        }
        #endregion
    }
}
