/*
 * Shows the live status of a single R controller in a two-column list view, refreshed once a
 * second by a timer. OnUpdate reacts to connection changes. On Ethernet it only enables the timer,
 * whose tick polls the configuration state until the controller is up and then calls StartList;
 * for other devices StartList runs at once. StartList registers live-data lists on the device
 * connection and on the DSP command connection. Each tick reads their current samples, writes text
 * and colour into fixed rows, and sets the parent status tab's alert level. A heartbeat that must
 * be seen changing gates most rows, and double-clicking certain rows opens reason-code,
 * diagnostic, parameter-comparison or fault views.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using QuataTro.Automation;
using QuataTro.DocumentView;
using QuataTro.Util;
using QuataTro.UI.Sys;
using QuataTro.UI.ComboDeviceUI;
using QuataTro.UI.Dsp;

namespace QuataTro.UI.LS2100
{
    /// <summary>
    /// The hosting tab passes in the StatusTab through Init and the device through Device or
    /// Component. Both must be set before the lists are started, because StopList and the tick
    /// write to m_StatusTab and read Device.
    /// </summary>
    public class LS2100Status : UserControl, IAuxTabsChildControl
    {
        /// <summary>
        /// Receives the alert level computed each tick and is reset to None by StopList; it is set
        /// only through Init.
        /// </summary>
        private StatusTab m_StatusTab;
        private ILS2100Device m_Device;
        /// <summary>
        /// Row items are recreated by every Refresh, each with one value subitem at index 1. The
        /// tick, ProcessDspSamples and CheckControllerOnLineState overwrite that subitem's text and
        /// colour.
        /// </summary>
        private ListViewItem m_RunStateItem;
        private ListViewItem m_FaultStateItem;
        private ListViewItem m_ParameterEqualityItem;
        private ListViewItem m_ControlItem;
        private ListViewItem m_EqualityItem;
        private ListViewItem m_DdrRevisionItem;
        private ListViewItem m_DesignatedControllerItem;
        private ListViewItem m_FrameSyncItem;
        private ListViewItem m_UDHComunicatorItem;
        private ListViewItem m_FrameIdleItem;
        private ListViewItem m_SystemIdleItem;
        private ListViewItem m_ForcedVariablesItem;
        private ListViewItem m_HeartBeatItem;
        private ListViewItem m_ControllerTime;
        private ListViewItem m_ControllerDiag;
        /// <summary>
        /// Maps reason code numbers to their definitions. It is filled once in the Load handler and
        /// read by the double-click handler for the Control State row.
        /// </summary>
        private IntToIReasonCodeAssociation m_ReasonCodeDict;

        #region Constructors and Destructor
        /// <summary>
        /// Builds the designer controls first, then creates the empty reason-code map and cursor
        /// point; the map is only populated later, when the control loads.
        /// </summary>
        public LS2100Status()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            m_ReasonCodeDict = new IntToIReasonCodeAssociation();
            m_CursorPosition = new Point();
        }

        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is released here; the live lists are unregistered
            // through StopList.
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region IAuxTabsChildControl implementation
        /// <summary>
        /// Stores the tab whose AlertState this control drives. It must run before any StopList or
        /// tick, since both write to it.
        /// </summary>
        public void Init(StatusTab tab)
        {
            m_StatusTab = tab;
        }

        /// <summary>
        /// Uses the same backing field as Component, so setting either one replaces the device the
        /// other returns.
        /// </summary>
        public ILS2100Device Device
        {
            get { return m_Device; }
            set { m_Device = value; }
        }

        /// <summary>
        /// Private view over the map created in the constructor and filled on load.
        /// </summary>
        IntToIReasonCodeAssociation ReasonCodes
        {
            get { return m_ReasonCodeDict; }
        }

        #endregion
        /// <summary>
        /// Maps a numeric control state to a display name and colour. The colour depends only on
        /// the number: 218 gives green, 223 gives red and anything else dark orange. The name is
        /// found by formatting the number as uppercase hex with no prefix and comparing it,
        /// case-sensitively, to each IControlState.Code, so 218 matches a Code of "DA". If nothing
        /// matches, an empty string is returned and the caller shows the decimal number instead.
        /// </summary>
        string ControlStateInfo(int controlStateCode, out Color color)
        {
            string codeStr = string.Format("{0:X}", controlStateCode);
            if (controlStateCode == 218)
            {
                color = Color.Green;
            }
            else if (controlStateCode == 223)
            {
                color = Color.Red;
            }
            else
            {
                color = Color.DarkOrange;
            }
            foreach (IControlState controlState in Device.ControlStates)
            {
                if (codeStr == controlState.Code)
                {
                    return controlState.Name;
                }
            }
            return "";
        }

        #region Windows Forms Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ListViewEx m_ListView;
        /// <summary>
        /// Ticks every 1000 ms. StartList enables it, and for Ethernet so does OnUpdate; StopList
        /// disables it.
        /// </summary>
        private System.Windows.Forms.Timer m_LiveDataTimer;
        private Label m_ConnectedLabel;
        /// <summary>
        /// Live list on the DSP command connection holding Ctrl_Stat and Parm_Chk_Sum; it is null
        /// whenever it is not registered.
        /// </summary>
        private ILiveClientList m_DspLiveList;
        /// <summary>
        /// Live list on the device connection holding the controller status variables; it is only
        /// created for Ethernet devices.
        /// </summary>
        private ILiveClientList m_AclLiveList;
        /// <summary>
        /// Last heartbeat value read. -1 means no sample has arrived since the last StopList, which
        /// makes the first sample count as not incrementing.
        /// </summary>
        int m_HeartBeat_R = -1;
        /// <summary>
        /// For Ethernet, false makes each tick poll the configuration state instead of reading live
        /// data. OnUpdate clears it when it sees the connection drop.
        /// </summary>
        bool m_ControllerIsOnLine = false;
        /// <summary>
        /// Variable names looked up in Device.Symbols for the controller list. A name is only shown
        /// if it matches a case label in the tick handler's switch.
        /// </summary>
        string[] SimplexLiveDataStatusNames =
{
    "ControlState_R",
    "MajorRevision_R",
    "MinorRevision_R",
    "DdrRevision_R",
    "DesignatedController_R",
    "Is_Synced_R",
    "UDHCommunicator_R",
    "IdleTime_R",
    "FrameIdleTime_R",
    "Forces_R",
    "ControllerReasonCode_R",
    "ControllerStateHeartbeat_R",
    "ControllerTimeSeconds_R",
    "L3Diag_R",
};

        /// <summary>
        /// Names looked up in the DSP variable list; ProcessDspSamples matches them by name.
        /// </summary>
        string[] DspLiveDataStatusNames =
{
    "Ctrl_Stat",
    "Parm_Chk_Sum",
};


        /// <summary> 
        /// Initialize all inits.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_ListView = new QuataTro.Util.ListViewEx();
            this.m_LiveDataTimer = new System.Windows.Forms.Timer(this.components);
            this.m_ConnectedLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_ListView
            // 
            this.m_ListView.AllowReorder = false;
            this.m_ListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ListView.FullRowSelect = true;
            this.m_ListView.GridLines = true;
            this.m_ListView.Location = new System.Drawing.Point(0, 0);
            this.m_ListView.MultiSelect = false;
            this.m_ListView.Name = "m_ListView";
            this.m_ListView.NeedsEraseBackground = true;
            this.m_ListView.Size = new System.Drawing.Size(320, 256);
            this.m_ListView.TabIndex = 0;
            this.m_ListView.View = System.Windows.Forms.View.Details;
            this.m_ListView.DoubleClick += new System.EventHandler(this.m_ListView_DoubleClick);
            this.m_ListView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.m_ListView_MouseMove);
            // 
            // m_LiveDataTimer
            // 
            this.m_LiveDataTimer.Interval = 1000;
            this.m_LiveDataTimer.Tick += new System.EventHandler(this.m_LiveDataTimer_Tick);
            // 
            // m_ConnectedLabel
            // 
            this.m_ConnectedLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_ConnectedLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_ConnectedLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_ConnectedLabel.Location = new System.Drawing.Point(0, 233);
            this.m_ConnectedLabel.Name = "m_ConnectedLabel";
            this.m_ConnectedLabel.Size = new System.Drawing.Size(320, 23);
            this.m_ConnectedLabel.TabIndex = 2;
            this.m_ConnectedLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // LS2100Status
            // 
            this.Controls.Add(this.m_ConnectedLabel);
            this.Controls.Add(this.m_ListView);
            this.Name = "LS2100Status";
            this.Size = new System.Drawing.Size(320, 256);
            this.Load += new System.EventHandler(this.LS2100Status_Load);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Copies the device's reason codes into the map and then builds the rows with Refresh.
        /// With no device or no reason codes it returns before Refresh, so the list view gets no
        /// rows.
        /// </summary>
        private void LS2100Status_Load(object sender, EventArgs e)
        {
            if (this.Device == null || Device.ReasonCodes == null)
            {
                return;
            }
            IReasonCode[] reasonCodes = Device.ReasonCodes;
            foreach (IReasonCode def in reasonCodes)
            {
                ReasonCodes.Add(def.Code, def);
            }
            Refresh();
        }

        /// <summary>
        /// Last mouse position inside the list view. It is kept because the DoubleClick event
        /// arguments carry no coordinates.
        /// </summary>
        Point m_CursorPosition;

        private void m_ListView_MouseMove(object sender, MouseEventArgs e)
        {
            m_CursorPosition.X = e.X;
            m_CursorPosition.Y = e.Y;
        }

        /// <summary>
        /// Finds the row and column under the last recorded mouse position and acts on the clicked
        /// row, chosen by its label text. Rows other than the four handled here ignore
        /// double-clicks.
        /// </summary>
        private void m_ListView_DoubleClick(object sender, EventArgs e)
        {
            ListViewItem clickedItem = m_ListView.GetItemAt(
                m_CursorPosition.X, m_CursorPosition.Y);
            int clickedSubitemIndex = -1;
            if (clickedItem != null)
            {
                clickedSubitemIndex = m_ListView.GetClickedSubitem(clickedItem,
                    m_CursorPosition.X, m_CursorPosition.Y);
            }
            // -1 means no row was hit and 0 means the label column; neither has anything to open.
            if (clickedSubitemIndex <= 0)
            {
                return;
            }
            if (clickedItem.Text == ComponentUIResources.ControlState)
            {
                // Only subitem 1, the R controller column, maps to the stored reason code. A code
                // of 0 means none has been read yet, so no dialog opens.
                int reasonCode = 0;
                switch (clickedSubitemIndex)
                {
                    case 1:
                        reasonCode = m_ReasonCode_R;
                        break;
                }
                if (reasonCode == 0)
                {
                    return;
                }
                // The null check skips codes for which the map returns no definition.
                IReasonCode reasonCodeDef = ReasonCodes[reasonCode];
                if (reasonCodeDef != null)
                {
                    // Shows the code and reason as the text and the help as user text, in a
                    // read-only modal editor that is disposed once it closes.
                    TextEditor editor = new TextEditor();
                    editor.ReadOnly = true;
                    editor.Text =
                        reasonCodeDef.Code.ToString() + " - "
                        + reasonCodeDef.Reason;
                    editor.UserText = reasonCodeDef.Help;
                    editor.ShowDialog();
                    editor.Dispose();
                }
            }
            else if (clickedItem.Text == ComponentUIResources.ControllerDiagnostic)
            {
                // Diagnostics open only when the host form is an LS2100FrameWnd and the cell shows
                // Yes, which the tick sets when L3Diag_R is true.
                LS2100FrameWnd wnd =
                    this.ParentForm as LS2100FrameWnd;

                if (wnd != null &&
                    clickedItem.SubItems[clickedSubitemIndex].Text == GlobalResources.Yes)
                {
                    wnd.ViewDiagnostics();
                }
            }
            else if (clickedItem.Text == GlobalResources.ParameterEquality)
            {
                // Reads the checksum from the DSP on demand rather than using the last live
                // sample, so the comparison uses the current value.
                IDspVariable var =
                    Device.DspConfig.VariableList["Parm_Chk_Sum"];

                if (var == null) return;
                using (WaitCursor cursor = new WaitCursor(this.ParentForm))
                {
                    if (Device.DspCommandConnection.IsConnected)
                    {
                        object value = null;
                        // The variable's address is converted to uint for the read, and the value
                        // read is converted back to uint through its string form.
                        uint address =
                            System.Convert.ToUInt32(var.Address);
                        ICommandReturn stat =
                            Device.DspCommandConnection.ReadOneItem(
                            AdlMemoryType.LiveData, address, var.DataType, ref value);
                        if (stat.OK)
                        {
                            uint controller_Parm_Chk_Sum =
                                System.Convert.ToUInt32(
                                value.ToString());

                            uint dsp_Parm_Chk_Sum =
                                Device.DspConfig.ParameterChecksum;

                            // The comparison report opens only on a mismatch. Equal checksums, a
                            // failed read or no DSP connection show nothing.
                            if (controller_Parm_Chk_Sum != dsp_Parm_Chk_Sum)
                            {
                                DspReports.CompareParameters(Device, this.ParentForm);
                            }
                        }
                    }
                }
            }
            else if (clickedItem.Text == GlobalResources.FaultState)
            {
                // Faults are read through the DSP command connection, which must be connected;
                // otherwise the click does nothing.
                IAdlDspCommandConnection connDsp = Device.DspCommandConnection;
                using (WaitCursor cursor = new WaitCursor(this.ParentForm))
                {
                    if (Device.DspCommandConnection.IsConnected)
                    {
                        // With active faults, the fault dialog opens modally and is disposed
                        // afterwards; without them, an information box reports that none were
                        // found.
                        if (Device.HasActiveFaults())
                        {
                            ComboDeviceFaultDialog fDialog =
                                new ComboDeviceFaultDialog(Device, connDsp, true);

                            fDialog.ShowDialog();
                            fDialog.Dispose();
                        }
                        else
                        {
                            MessageBox.Show(this, GlobalResources.NoFaultsFound,
                                Application.ProductName, MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Tag stored in each DSP live variable's ClientHandle. StartList sets it to R when the
        /// connected address maps to channel 0 of the first network adapter.
        /// </summary>
        private enum ConnectedController : uint
        {
            NotConnected = 0,
            R = 1,
        }
        /// <summary>
        /// Latest ControllerReasonCode_R value. It is stored each tick whatever the heartbeat
        /// state, and StopList resets it to 0.
        /// </summary>
        int m_ReasonCode_R;
        /// <summary>
        /// NotHealthy covers a heartbeat sample with any ValidCountMask flag, and the state before
        /// any sample. NotIncrementing means valid but unchanged or the first value. Incrementing
        /// means valid and different from the previous value.
        /// </summary>
        private enum HeartBeatState : uint
        {
            NotHealthy = 0,
            NotIncrementing = 1,
            Incrementing = 2,
        }
        ConnectedController m_ConnectedController = ConnectedController.NotConnected;
        /// <summary>
        /// Counts ticks where ControlState_R arrives while the heartbeat is NotHealthy. Any valid
        /// heartbeat sample resets it, as do StopList and a live-data reconnect.
        /// </summary>
        int m_NumberOfUnhealthyTicks = 0;
        HeartBeatState m_HeartBeat_R_OK = HeartBeatState.NotHealthy;
        /// <summary>
        /// Rebuilds the list view from scratch: two columns and fifteen rows in a fixed order, each
        /// with one empty value subitem. The tick and CheckControllerOnLineState write to
        /// SubItems[1] of the row fields, so this must run before them. Calling it again drops all
        /// shown values until the next tick fills them.
        /// </summary>
        public override void Refresh()
        {

            // Clear removes both the columns and the items, so the old row fields stop belonging
            // to the view until they are replaced below.
            m_ListView.Clear();
            // Setup column headers
            m_ListView.Columns.Add(ComponentUIResources.Attribute,
                    -2, HorizontalAlignment.Left);
            // -2 asks WinForms to size the column to its header; the width loop at the end
            // overrides both widths.
            m_ListView.Columns.Add(LS2100ComponentUIResources.RController,
                    -2, HorizontalAlignment.Left);

            //  Setup all rows
            m_RunStateItem = new ListViewItem(GlobalResources.RunState);
            // Turning off the item style lets each value subitem carry its own colour. The same
            // applies to every row below.
            m_RunStateItem.UseItemStyleForSubItems = false;

            m_FaultStateItem = new ListViewItem(GlobalResources.FaultState);
            m_FaultStateItem.UseItemStyleForSubItems = false;

            m_ParameterEqualityItem = new ListViewItem(GlobalResources.ParameterEquality);
            m_ParameterEqualityItem.UseItemStyleForSubItems = false;

            m_ControlItem = new ListViewItem(ComponentUIResources.ControlState);
            m_ControlItem.UseItemStyleForSubItems = false;

            m_EqualityItem = new ListViewItem(ComponentUIResources.ControllerEquality);
            m_EqualityItem.UseItemStyleForSubItems = false;

            m_DdrRevisionItem = new ListViewItem(ComponentUIResources.DDREquality);
            m_DdrRevisionItem.UseItemStyleForSubItems = false;

            m_DesignatedControllerItem = new ListViewItem(ComponentUIResources.DesignatedController);
            m_DesignatedControllerItem.UseItemStyleForSubItems = false;

            m_FrameSyncItem = new ListViewItem(ComponentUIResources.FrameSync);
            m_FrameSyncItem.UseItemStyleForSubItems = false;

            m_UDHComunicatorItem = new ListViewItem(ComponentUIResources.UDHCommunicator);
            m_UDHComunicatorItem.UseItemStyleForSubItems = false;

            m_SystemIdleItem = new ListViewItem(ComponentUIResources.SystemIdleTime);
            m_SystemIdleItem.UseItemStyleForSubItems = false;

            m_FrameIdleItem = new ListViewItem(ComponentUIResources.FrameIdleTime);
            m_FrameIdleItem.UseItemStyleForSubItems = false;

            m_ForcedVariablesItem = new ListViewItem(ComponentUIResources.NumberofForcedVariables);
            m_ForcedVariablesItem.UseItemStyleForSubItems = false;

            m_HeartBeatItem = new ListViewItem(ComponentUIResources.HeartBeat);
            m_HeartBeatItem.UseItemStyleForSubItems = false;

            m_ControllerTime = new ListViewItem(ComponentUIResources.ControllerTime);
            m_ControllerTime.UseItemStyleForSubItems = false;

            m_ControllerDiag = new ListViewItem(ComponentUIResources.ControllerDiagnostic);
            m_ControllerDiag.UseItemStyleForSubItems = false;

            // This is the display order. The double-click handler finds rows by label text, not by
            // position.
            m_ListView.Items.Add(m_RunStateItem);
            m_ListView.Items.Add(m_FaultStateItem);
            m_ListView.Items.Add(m_ParameterEqualityItem);
            m_ListView.Items.Add(m_ControlItem);
            m_ListView.Items.Add(m_EqualityItem);
            m_ListView.Items.Add(m_DdrRevisionItem);
            m_ListView.Items.Add(m_DesignatedControllerItem);
            m_ListView.Items.Add(m_FrameSyncItem);
            m_ListView.Items.Add(m_UDHComunicatorItem);
            m_ListView.Items.Add(m_SystemIdleItem);
            m_ListView.Items.Add(m_FrameIdleItem);
            m_ListView.Items.Add(m_ForcedVariablesItem);
            m_ListView.Items.Add(m_HeartBeatItem);
            m_ListView.Items.Add(m_ControllerTime);
            m_ListView.Items.Add(m_ControllerDiag);

            // Index 1 must exist before anything writes SubItems[1]; ClearListViewSubItems also
            // depends on it.
            m_RunStateItem.SubItems.Add("");
            m_FaultStateItem.SubItems.Add("");
            m_ParameterEqualityItem.SubItems.Add("");
            m_ControlItem.SubItems.Add("");
            m_EqualityItem.SubItems.Add("");
            m_DdrRevisionItem.SubItems.Add("");
            m_DesignatedControllerItem.SubItems.Add("");
            m_FrameSyncItem.SubItems.Add("");
            m_UDHComunicatorItem.SubItems.Add("");
            m_SystemIdleItem.SubItems.Add("");
            m_FrameIdleItem.SubItems.Add("");
            m_ForcedVariablesItem.SubItems.Add("");
            m_HeartBeatItem.SubItems.Add("");
            m_ControllerTime.SubItems.Add("");
            m_ControllerDiag.SubItems.Add("");

            // At the default width of 320, the loop below makes the label column 150 wide and the
            // R column 320 − 150 = 170.
            int width = m_ListView.Width;

            // Last column grabs remaining space
            int colIndex = 1;
            foreach (ColumnHeader ch in m_ListView.Columns)
            {
                // colIndex counts from 1, so it equals Count only on the last column.
                if (colIndex == m_ListView.Columns.Count)
                {
                    ch.Width = width;
                }
                else
                {
                    // First column gets 150, second what left gets subtracted
                    // so last column gets what remains.
                    // Have to do this because only way to kill space taken up
                    // by scroll bars is to have last column set of width.
                    ch.Width = 150;
                    width -= 150;
                    colIndex++;
                }
            }
        }

        /// <summary>
        /// True only when a device is set and its device connection reports connected.
        /// </summary>
        private bool Online
        {
            get
            {
                if (Device == null)
                {
                    return false;
                }
                else
                {
                    return Device.DeviceConnection.IsConnected;
                }
            }
        }

        /// <summary>
        /// Registers the live-data lists and starts sampling. It first calls StopList, so a repeat
        /// call replaces any registered lists and resets the heartbeat state. The controller list
        /// is created only for Ethernet devices, and the DSP list only while the DSP command
        /// connection is connected. Each list is started with 500, and the timer is then enabled to
        /// read their values.
        /// </summary>
        private void StartList()
        {
            // If downloading FPGA, ignore start request, only when 
            // finished will list be started.
            if (ToolboxGlobal.Values.Contains("DownloadInProgress"))
            {
                return;
            }
            // StopList clears the label, alert and reason code, so the connected label set below
            // has to come after it.
            StopList();
            int channel = 0;
            System.Net.IPAddress connectedIPAddress =
                Device.DeviceConnection.IPAddress;
            // Only the first network adapter is consulted. If the connected IP address maps to
            // channel 0, the R controller is marked as connected; otherwise m_ConnectedController
            // keeps its previous value and the label stays empty.
            INetworkAdapter nw =
                Device.NetworkAdapters[0];
            if (nw != null)
            {
                // Is it is on the R controller?
                channel = nw.ChannelNumber(connectedIPAddress);
                if (channel == 0)
                {
                    m_ConnectedController = ConnectedController.R;
                    m_ConnectedLabel.Text = string.Format(ComponentUIResources.ConnectedTo,
                        Device.Name, "R");
                }
            }
            if (Device.CommType == Automation.CommType.Ethernet)
            {
                if (m_AclLiveList == null)
                {
                    m_AclLiveList =
                        Device.DeviceConnection.LiveData.AddList(this);

                    // This returns false only for a null list; on failure the list is unregistered
                    // and the timer stays disabled.
                    if (!AddAclLiveVarsToList(m_AclLiveList))
                    {
                        Device.DeviceConnection.LiveData.RemoveList(m_AclLiveList);
                        m_AclLiveList = null;
                        return;
                    }
                }
            }
            if (m_DspLiveList == null && Device.DspCommandConnection.IsConnected)
            {
                m_DspLiveList = Device.DspCommandConnection.LiveData.AddList(this);

                // Each DSP variable is tagged with the connected-controller value, so
                // ProcessDspSamples can read it back from ClientHandle.
                if (!AddDspLiveVarsToList(m_DspLiveList, m_ConnectedController))
                {
                    Device.DspCommandConnection.LiveData.RemoveList(m_DspLiveList);
                    m_DspLiveList = null;
                    return;
                }
            }
            if (Device.DspCommandConnection.IsConnected)
            {
                m_DspLiveList.Start(500);
            }
            if (Device.CommType == Automation.CommType.Ethernet)
            {
                m_AclLiveList.Start(500);
            }
            // The timer is enabled last, so the first tick reads lists that have already been
            // started.
            m_LiveDataTimer.Enabled = true;
        }

        /// <summary>
        /// Unregisters both live lists, disables the timer, sets the tab alert to None, clears the
        /// connected label and every value cell, and resets the reason code and heartbeat tracking.
        /// Device must be set whenever either list is non-null, since removal goes through its
        /// connections.
        /// </summary>
        private void StopList()
        {
            if (m_DspLiveList != null)
            {
                Device.DspCommandConnection.LiveData.RemoveList(m_DspLiveList);
                m_DspLiveList = null;
            }
            if (m_AclLiveList != null)
            {
                Device.DeviceConnection.LiveData.RemoveList(m_AclLiveList);
                m_AclLiveList = null;
            }
            m_LiveDataTimer.Enabled = false;
            m_StatusTab.AlertState = StatusTab.AlertType.None;
            m_ConnectedLabel.Text = "";
            this.m_ReasonCode_R = 0;
            // The heartbeat starts again from no sample, so it is not trusted until it is seen
            // to increment on the new lists.
            m_HeartBeat_R = -1;
            m_HeartBeat_R_OK = HeartBeatState.NotHealthy;
            m_NumberOfUnhealthyTicks = 0;
            // Clearing cells needs the rows that Refresh built; the labels in column 0 are kept.
            ClearListViewSubItems();
        }


        /// <summary>
        /// Queries the controller's configuration state and updates m_ControllerIsOnLine.
        /// UpAndRunning sets it to true. Failed, LoadConfig and PowerUp set it to false and write
        /// coloured text into the Control State cell, with a Trip or Warning alert. Any other state
        /// leaves the flag unchanged. While a download is in progress it returns false without
        /// querying.
        /// </summary>
        bool CheckControllerOnLineState()
        {
            // If downloading FPGA, ignore start request, only when 
            // finished will list be started.
            if (ToolboxGlobal.Values.Contains("DownloadInProgress"))
            {
                return false;
            }
            SysConfigState configState = default(SysConfigState);
            ICommandReturn stat =
                Device.DeviceConnection.Cmd.GetConfigState(ref configState);

            // If it fails assume it is on line but starting to generate
            // error messages.
            if (!stat.OK)
            {
                m_ControllerIsOnLine = true;
            }
            // This still runs after a failed query. In that case the default configState is
            // compared, and the online flag already set above stays true unless a branch below
            // sets it to false.
            if (configState == SysConfigState.UpAndRunning)
            {
                m_ControllerIsOnLine = true;
            }
            else if (configState == SysConfigState.Failed)
            {
                m_ControlItem.SubItems[1].ForeColor = Color.Red;
                m_ControlItem.SubItems[1].Text = GlobalResources.Failed;
                m_StatusTab.AlertState = StatusTab.AlertType.Trip;
                m_ControllerIsOnLine = false;
            }
            else if (configState == SysConfigState.LoadConfig)
            {
                m_ControlItem.SubItems[1].ForeColor = Color.DarkOrange;
                m_ControlItem.SubItems[1].Text = GlobalResources.Loading;
                m_StatusTab.AlertState = StatusTab.AlertType.Warning;
                m_ControllerIsOnLine = false;
            }
            else if (configState == SysConfigState.PowerUp)
            {
                m_ControlItem.SubItems[1].ForeColor = Color.DarkOrange;
                m_ControlItem.SubItems[1].Text = GlobalResources.PowerUp;
                m_StatusTab.AlertState = StatusTab.AlertType.Warning;
                m_ControllerIsOnLine = false;
            }
            return m_ControllerIsOnLine;
        }

        /// <summary>
        /// Adds each DSP status variable found in the DSP configuration. Names that are not found
        /// are skipped, so the list can end up empty and still return true. It returns false only
        /// for a null list.
        /// </summary>
        bool AddDspLiveVarsToList(
            ILiveClientList list, ConnectedController connectedController)
        {
            IVariable var = null;
            ILiveClientVar lcVar = null;

            if (list == null)
            {
                return false;
            }
            // Add status variables
            foreach (string varName in DspLiveDataStatusNames)
            {
                var = Device.DspConfig.VariableList[varName];
                if (var != null)
                {
                    lcVar = list.Add(var);
                    lcVar.ClientHandle = connectedController;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds each controller status variable whose symbol exists and is an IControllerVariable;
        /// other names are skipped. As with the DSP version, it returns false only for a null list.
        /// </summary>
        bool AddAclLiveVarsToList(ILiveClientList list)
        {
            IVariable var = null;

            if (list == null)
            {
                return false;
            }
            // Add status variables
            foreach (string varName in SimplexLiveDataStatusNames)
            {
                var = Device.Symbols[varName] as IControllerVariable;
                if (var != null)
                {
                    list.Add(var);
                }
            }
            return true;
        }

        /// <summary>
        /// Blanks every value subitem while keeping the label at index 0. Colours are left as they
        /// were until the next values written set them again.
        /// </summary>
        void ClearListViewSubItems()
        {
            foreach (ListViewItem item in m_ListView.Items)
            {
                bool firstSubItem = true;
                foreach (ListViewItem.ListViewSubItem subItem in item.SubItems)
                {
                    if (!firstSubItem)
                    {
                        subItem.Text = "";
                    }
                    firstSubItem = false;
                }
            }
        }

        /// <summary> 
        /// Periodically updates the status rows from the live data.
        /// </summary>
        private void m_LiveDataTimer_Tick(object sender, EventArgs e)
        {
            // statusWarn and statusFault collect the worst condition seen this tick.
            // ProcessDspSamples assigns both, and the controller samples can only raise them. At
            // the end, a fault gives Trip, otherwise a warning gives Warning, otherwise Normal.
            bool statusWarn = false;
            bool statusFault = false;
            bool paramUnequal = false;

            // For Ethernet, while the controller is not known to be up, the tick polls the
            // configuration state instead of reading samples. The timer is stopped during the
            // poll. If the controller is up, StartList restarts the lists and re-enables the
            // timer; otherwise the timer restarts for another poll a second later.
            if (Device.CommType == Automation.CommType.Ethernet &&
                m_ControllerIsOnLine == false)
            {
                statusFault = true;
                m_LiveDataTimer.Stop();
                if (CheckControllerOnLineState())
                {
                    statusFault = false; // eventually to be set by live data.
                    StartList();
                    return;
                }
                m_LiveDataTimer.Start();
                return;
            }
            // BeginUpdate holds repainting until EndUpdate at the end of the tick, so all cells
            // change in one redraw; the early returns above come before it.
            m_ListView.BeginUpdate();

            TimeType time;
            // The DSP list is null when the DSP connection was down at StartList; the Run State,
            // Fault State and Parameter Equality rows then keep their last text.
            if (m_DspLiveList != null)
            {
                ILiveValueSample[] dspSamples =
                    m_DspLiveList.GetCurrentValues();
                ProcessDspSamples(dspSamples,
                    out statusWarn, out statusFault);
            }

            // Reset Samples
            if (m_AclLiveList != null)
            {
                ILiveValueSample[] samples =
                    m_AclLiveList.GetCurrentValues();

                IVariable var;

                int controlStateCode;
                Color valueColor;
                string valueText;
                int heartBeat;
                int majorRevision;
                int minorRevision;
                int ddrRevision;
                int designatedController;
                int isSynced;
                float idleTime;
                string idleTimeText;
                float frameIdleTime;
                string frameIdleTimeText;
                uint controllerSeconds = 0;

                foreach (
                    ILiveValueSample sample in samples)
                {
                    // Samples are handled in the order GetCurrentValues returns them. Each case
                    // reads m_HeartBeat_R_OK as it stands when that sample is reached, which may
                    // still be the result from the previous tick.
                    var = sample.LiveVar.Variable as IVariable;

                    switch (var.Name)
                    {
                        case "ControlState_R":
                            // Without an incrementing heartbeat, the cell turns dark orange and
                            // shows either a not-communicating message or the connection mode. The
                            // break below skips the control-state lookup.
                            if (m_HeartBeat_R_OK !=
                                HeartBeatState.Incrementing)
                            {
                            m_ControlItem.SubItems[1].ForeColor =
                                Color.DarkOrange;
                                if (m_HeartBeat_R_OK == HeartBeatState.NotHealthy)
                                {
                                    // On the fifth counted tick in a row (count above 4), the
                                    // live-data link is disconnected and connected again. Any
                                    // exception from Connect is caught and ignored, and the count
                                    // starts again from zero.
                                    ++m_NumberOfUnhealthyTicks;
                                    if (m_NumberOfUnhealthyTicks > 4)
                                    {
                                        m_ControlItem.SubItems[1].Text =
                                           GlobalResources.NotCommunicating;
                                        Device.DeviceConnection.LiveData.Disconnect();
                                        try
                                        {
                                            Device.DeviceConnection.LiveData.Connect();
                                        }
                                        catch (Exception)
                                        {
                                        }
                                        m_NumberOfUnhealthyTicks = 0;
                                    }
                                }
                                else
                                {
                                    // A valid but unchanging heartbeat shows the mode of the
                                    // command connection. Normal, Sd6000_Boot and Sd6000_Serialize
                                    // each map to a mode text, None gives an empty cell, and any
                                    // other type shows Unknown.
                                    if (Device.DeviceConnection.Cmd.ConnectionType == SdiConnectionType.Normal)
                                    {
                                        m_ControlItem.SubItems[1].Text =
                                            GlobalResources.FirmwareLoadMode;
                                    }
                                    else if (Device.DeviceConnection.Cmd.ConnectionType == SdiConnectionType.Sd6000_Boot)
                                    {
                                        m_ControlItem.SubItems[1].Text =
                                            GlobalResources.BaseLoadMode;
                                    }
                                    else if (Device.DeviceConnection.Cmd.ConnectionType == SdiConnectionType.Sd6000_Serialize)
                                    {
                                        m_ControlItem.SubItems[1].Text =
                                            GlobalResources.ProgramMode;
                                    }
                                    else if (Device.DeviceConnection.Cmd.ConnectionType == SdiConnectionType.None)
                                    {
                                        m_ControlItem.SubItems[1].Text = "";
                                    }
                                    else
                                    {
                                        m_ControlItem.SubItems[1].Text =
                                            GlobalResources.Unknown;
                                    }
                                }
                                break;
                            }
                            {
                                // Reached only with an incrementing heartbeat. Unknown codes show
                                // as decimal numbers, and the colour still follows
                                // ControlStateInfo's 218/223 rule.
                                controlStateCode = (int)sample.ToInt64(0);
                                valueText =
                                    ControlStateInfo(controlStateCode, out valueColor);
                                if (valueText == "")
                                {
                                    m_ControlItem.SubItems[1].Text =
                                        controlStateCode.ToString();
                                }
                                else
                                {
                                    m_ControlItem.SubItems[1].Text =
                                        valueText;
                                }
                                m_ControlItem.SubItems[1].ForeColor =
                                           valueColor;
                                break;
                            }

                        case "ControllerStateHeartbeat_R":
                            {
                                heartBeat = (int)sample.ToInt64(0);
                                // Any bit set under ValidCountMask is treated as an unhealthy
                                // heartbeat and trips the tab. The value is still stored and shown
                                // below.
                                if ((sample.SampleFlag & SampleFlagType.ValidCountMask)
                                    != 0)
                                {
                                    m_HeartBeat_R_OK = HeartBeatState.NotHealthy;
                                    statusFault = true;
                                }
                                else
                                {
                                    // A valid sample ends a run of unhealthy ticks.
                                    m_NumberOfUnhealthyTicks = 0;
                                    // A change counts, not only an increase. With a previous value
                                    // of -1 (none yet), a first sample of 7 gives NotIncrementing;
                                    // a next sample of 8 gives Incrementing; a repeat of 8 drops
                                    // back to NotIncrementing with a warning.
                                    if (m_HeartBeat_R != -1 &&
                                        heartBeat != m_HeartBeat_R)
                                    {
                                        m_HeartBeat_R_OK =
                                            HeartBeatState.Incrementing;
                                    }
                                    else
                                    {
                                        m_HeartBeat_R_OK =
                                            HeartBeatState.NotIncrementing;
                                        statusWarn = true;
                                    }
                                }
                                // Report value if it is there.
                                string textValue;
                                textValue = LiveDataFormatter.GetFormattedValueText
                                    (sample, 0, "", false);
                                // Stored even for unhealthy samples, so the next comparison uses
                                // this value.
                                m_HeartBeat_R = heartBeat;

                                m_HeartBeatItem.SubItems[1].Text = textValue;
                                m_HeartBeatItem.SubItems[1].ForeColor =
                                    LiveDataFormatter.GetFormattedValueColor(sample);
                                break;
                            }

                        case "MajorRevision_R":
                            if (m_HeartBeat_R_OK ==
                                HeartBeatState.Incrementing)
                            {
                                majorRevision = (int)sample.ToInt64(0);
                                // The controller's major revision must equal the device's
                                // MajorRevision.Seconds cast to int. A value of 0 counts as
                                // different even if both are 0. A mismatch shows red and trips the
                                // tab.
                                if ((int)Device.MajorRevision.Seconds !=
                                    majorRevision ||
                                    majorRevision == 0)
                                {
                                    m_EqualityItem.SubItems[1].Text =
                                        GlobalResources.MajorDifference;
                                    m_EqualityItem.SubItems[1].ForeColor =
                                        Color.Red;
                                    // paramUnequal makes the minor-revision case leave this red
                                    // text in place, but only when this sample is handled before
                                    // MinorRevision_R in the same tick.
                                    paramUnequal = true;
                                    statusFault = true;
                                }
                            }
                            else
                            {
                                m_EqualityItem.SubItems[1].Text = "";
                            }
                            break;

                        case "MinorRevision_R":
                            if (m_HeartBeat_R_OK ==
                                HeartBeatState.Incrementing)
                            {
                                minorRevision = (int)sample.ToInt64(0);
                                // A minor mismatch, or 0, shows dark orange only if no major
                                // mismatch was seen earlier this tick. Otherwise a match shows
                                // Equal in green, and after a major mismatch the cell is not
                                // touched.
                                if (!paramUnequal &&
                                    ((int)Device.MinorRevision.Seconds !=
                                    minorRevision ||
                                    minorRevision == 0))
                                {
                                    m_EqualityItem.SubItems[1].Text =
                                        GlobalResources.NotEqual;
                                    m_EqualityItem.SubItems[1].ForeColor =
                                        Color.DarkOrange;
                                    statusWarn = true;
                                }
                                else
                                {
                                    if (paramUnequal == false)
                                    {
                                        m_EqualityItem.SubItems[1].Text =
                                            GlobalResources.Equal;
                                        m_EqualityItem.SubItems[1].ForeColor =
                                            Color.Green;
                                    }
                                }
                            }
                            else
                            {
                                m_EqualityItem.SubItems[1].Text = "";
                            }
                            break;

                        case "DdrRevision_R":
                            if (m_HeartBeat_R_OK ==
                                HeartBeatState.Incrementing)
                            {
                                ddrRevision = (int)sample.ToInt64(0);
                                // Compared against the device's DDR revision the same way as the
                                // revisions above, with 0 also counting as different, but a
                                // mismatch only warns.
                                if ((int)Device.DynamicDataRecorders.DdrRevision.Seconds !=
                                    ddrRevision ||
                                    ddrRevision == 0)
                                {
                                    m_DdrRevisionItem.SubItems[1].Text =
                                        GlobalResources.NotEqual;
                                    m_DdrRevisionItem.SubItems[1].ForeColor =
                                        Color.DarkOrange;
                                    statusWarn = true;
                                }
                                else
                                {
                                    m_DdrRevisionItem.SubItems[1].Text =
                                        GlobalResources.Equal;
                                    m_DdrRevisionItem.SubItems[1].ForeColor =
                                        Color.Green;
                                }
                            }
                            else
                            {
                                m_DdrRevisionItem.SubItems[1].Text = "";
                            }
                            break;

                        case "DesignatedController_R":
                            if (m_HeartBeat_R_OK == HeartBeatState.Incrementing)
                            {
                                designatedController = (int)sample.ToInt64(0);
                                // 1 is the only value shown as the R controller. Any other value
                                // shows Unknown in red without changing the alert.
                                if (designatedController == 1)
                                {
                                    m_DesignatedControllerItem.SubItems[1].Text = LS2100ComponentUIResources.RController;
                                    m_DesignatedControllerItem.SubItems[1].ForeColor = Color.Green;
                                }
                                else
                                {
                                    m_DesignatedControllerItem.SubItems[1].Text = GlobalResources.Unknown;
                                    m_DesignatedControllerItem.SubItems[1].ForeColor = Color.Red;
                                }
                            }
                            else
                            {
                                m_DesignatedControllerItem.SubItems[1].Text = "";
                            }
                            break;

                        case "Is_Synced_R":
                            if (m_HeartBeat_R_OK == HeartBeatState.Incrementing)
                            {
                                isSynced = (int)sample.ToInt64(0);
                                // Any value other than 1 shows No and raises a warning.
                                if (isSynced == 1)
                                {
                                    m_FrameSyncItem.SubItems[1].Text = GlobalResources.Yes;
                                    m_FrameSyncItem.SubItems[1].ForeColor = Color.Green;
                                }
                                else
                                {
                                    m_FrameSyncItem.SubItems[1].Text = GlobalResources.No;
                                    m_FrameSyncItem.SubItems[1].ForeColor = Color.DarkOrange;
                                    statusWarn = true;
                                }
                            }
                            else
                            {
                                m_FrameSyncItem.SubItems[1].Text = "";
                            }
                            break;

                        case "UDHCommunicator_R":
                            if (m_HeartBeat_R_OK == HeartBeatState.Incrementing)
                            {
                                int udhc = (int)sample.ToInt64(0);
                                // 0 and 1 are both shown in green. Other values show Unknown in
                                // red without raising the alert.
                                if (udhc == 0)
                                {
                                    m_UDHComunicatorItem.SubItems[1].Text = GlobalResources.No;
                                    m_UDHComunicatorItem.SubItems[1].ForeColor = Color.Green;
                                }
                                else if (udhc == 1)
                                {
                                    m_UDHComunicatorItem.SubItems[1].Text = GlobalResources.Yes;
                                    m_UDHComunicatorItem.SubItems[1].ForeColor = Color.Green;
                                }
                                else
                                {
                                    m_UDHComunicatorItem.SubItems[1].Text = GlobalResources.Unknown;
                                    m_UDHComunicatorItem.SubItems[1].ForeColor = Color.Red;
                                }
                            }
                            else
                            {
                                m_UDHComunicatorItem.SubItems[1].Text = "";
                            }
                            break;

                        case "IdleTime_R":
                            if (m_HeartBeat_R_OK == HeartBeatState.Incrementing)
                            {
                                idleTime = (float)sample.ToDouble(0);
                                // Formatted with at least two integer digits and one decimal, so 5
                                // shows as 05.0. Below 10 the cell turns dark orange and warns.
                                idleTimeText =
                                    string.Format("{0:00.0}", idleTime);

                                m_SystemIdleItem.SubItems[1].Text =
                                    idleTimeText;
                                if (idleTime < 10)
                                {
                                    m_SystemIdleItem.SubItems[1].ForeColor =
                                        Color.DarkOrange;
                                    statusWarn = true;
                                }
                                else
                                {
                                    m_SystemIdleItem.SubItems[1].ForeColor =
                                        Color.Green;
                                }
                            }
                            else
                            {
                                m_SystemIdleItem.SubItems[1].Text = "";
                            }
                            break;

                        case "FrameIdleTime_R":
                            if (m_HeartBeat_R_OK == HeartBeatState.Incrementing)
                            {
                                frameIdleTime = (float)sample.ToDouble(0);
                                frameIdleTimeText =
                                    string.Format("{0:00.0}", frameIdleTime);
                                m_FrameIdleItem.SubItems[1].Text =
                                    frameIdleTimeText;
                                // Uses the same format as system idle time, but the warning
                                // threshold here is 20.
                                if (frameIdleTime < 20)
                                {
                                    m_FrameIdleItem.SubItems[1].ForeColor =
                                        Color.DarkOrange;
                                    statusWarn = true;
                                }
                                else
                                {
                                    m_FrameIdleItem.SubItems[1].ForeColor =
                                        Color.Green;
                                }
                            }
                            else
                            {
                                m_FrameIdleItem.SubItems[1].Text = "";
                            }
                            break;

                        case "Forces_R":
                            if (m_HeartBeat_R_OK == HeartBeatState.Incrementing)
                            {
                                // Shown as an integer, always in green, and never changes the
                                // alert.
                                m_ForcedVariablesItem.SubItems[1].Text =
                                    sample.ToInt64(0).ToString();
                                m_ForcedVariablesItem.SubItems[1].ForeColor =
                                    Color.Green;
                            }
                            else
                            {
                                m_ForcedVariablesItem.SubItems[1].Text = "";
                            }
                            break;

                        case "ControllerTimeSeconds_R":
                            if (m_HeartBeat_R_OK ==
                                HeartBeatState.Incrementing)
                            {
                                // The seconds value is cast to uint and converted through TimeType
                                // to a local date and time for display.
                                controllerSeconds = (uint)sample.ToInt64(0);
                                time = new TimeType(controllerSeconds);
                                m_ControllerTime.SubItems[1].Text = time.ToLocalDateTime().ToString();
                                m_ControllerTime.SubItems[1].ForeColor = Color.Green;
                            }
                            else
                            {
                                m_ControllerTime.SubItems[1].Text = "";
                            }
                            break;

                        case "ControllerReasonCode_R":
                            // Kept whatever the heartbeat state, for the Control State
                            // double-click.
                            m_ReasonCode_R = (int)sample.ToInt64(0);
                            break;

                        case "L3Diag_R":
                            if (m_HeartBeat_R_OK == HeartBeatState.Incrementing)
                            {
                                // A true flag shows Yes in red and trips the tab; the double-click
                                // handler opens diagnostics on that Yes.
                                bool boolValue = sample.ToBool(0);
                                if (boolValue)
                                {
                                    m_ControllerDiag.SubItems[1].ForeColor = Color.Red;
                                    m_ControllerDiag.SubItems[1].Text = GlobalResources.Yes;
                                    statusFault = true;
                                }
                                else
                                {
                                    m_ControllerDiag.SubItems[1].ForeColor = Color.Green;
                                    m_ControllerDiag.SubItems[1].Text = GlobalResources.No;
                                }
                            }
                            else
                            {

                                m_ControllerDiag.SubItems[1].Text = "";
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            // If neither list supplied a sample that raised a flag, the tab is set to Normal.
            if (statusFault)
            {
                m_StatusTab.AlertState = StatusTab.AlertType.Trip;
            }
            else if (statusWarn)
            {
                m_StatusTab.AlertState = StatusTab.AlertType.Warning;
            }
            else
            {
                m_StatusTab.AlertState = StatusTab.AlertType.Normal;
            }

            m_ListView.EndUpdate();

        }
        /// <summary>
        /// Writes the Run State, Fault State and Parameter Equality cells from DSP samples and
        /// reports warnings and faults through the out flags, which start false. Only column 1 is
        /// written, as there is a single controller column.
        /// </summary>
        void ProcessDspSamples(ILiveValueSample[] dspSamples,
            out bool statusWarn, out bool statusFault)
        {
            statusWarn = false;
            statusFault = false;

            IVariable var;
            int column;
            ConnectedController connectedController;
            uint ctrlStat;

            foreach (
                ILiveValueSample sample in dspSamples)
            {
                column = 1;
                connectedController = (ConnectedController)sample.LiveVar.ClientHandle;
                var = sample.LiveVar.Variable as IVariable;

                switch (var.Name)
                {
                    case "Ctrl_Stat":
                        ctrlStat = (uint)sample.ToInt64(0);
                        m_RunStateItem.SubItems[column].Text =
                           GlobalResources.NotReady;
                        m_RunStateItem.SubItems[column].ForeColor = Color.DarkOrange;
                        // Bits are tested in order, so later ones overwrite earlier text: 0 gives
                        // Not Ready, 1 (bit 0) gives Ready, and 2 or 3 (bit 1) give Running.
                        if ((ctrlStat & 1u) == 1u)
                        {
                            m_RunStateItem.SubItems[column].Text =
                                GlobalResources.Ready;
                            m_RunStateItem.SubItems[column].ForeColor = Color.Green;
                        }
                        if ((ctrlStat & 2u) == 2u)
                        {
                            m_RunStateItem.SubItems[column].Text =
                                 GlobalResources.Running;
                            m_RunStateItem.SubItems[column].ForeColor = Color.Green;
                        }

                        // Failed Takes precedence over Alarm
                        if ((ctrlStat & 4u) == 4u)
                        {
                            // For example, 12 has both bit 2 and bit 3 set and shows Trip, because
                            // bit 2 is checked first; 8 alone shows Alarm and warns.
                            m_FaultStateItem.SubItems[column].ForeColor = Color.Red;
                            m_FaultStateItem.SubItems[column].Text =
                                GlobalResources.Trip;
                            statusFault = true;
                        }
                        else if ((ctrlStat & 8u) == 8u)
                        {
                            m_FaultStateItem.SubItems[column].ForeColor = Color.DarkOrange;
                            m_FaultStateItem.SubItems[column].Text =
                                GlobalResources.Alarm;
                            statusWarn = true;
                        }
                        else
                        {
                            m_FaultStateItem.SubItems[column].ForeColor = Color.Green;
                            m_FaultStateItem.SubItems[column].Text =
                                GlobalResources.NoFaults;
                        }
                        break;

                    case "Parm_Chk_Sum":
                        uint controller_Parm_Chk_Sum =
                            (uint)sample.ToInt64(0);
                        uint dsp_Parm_Chk_Sum =
                            Device.DspConfig.ParameterChecksum;
                        // The live checksum must equal the configured ParameterChecksum exactly.
                        // Any difference shows red and trips the tab, and double-clicking this row
                        // then opens the comparison report.
                        if (controller_Parm_Chk_Sum == dsp_Parm_Chk_Sum)
                        {
                            m_ParameterEqualityItem.SubItems[column].Text =
                                GlobalResources.Equal;
                            m_ParameterEqualityItem.SubItems[column].ForeColor =
                                Color.Green;
                        }
                        else
                        {
                            m_ParameterEqualityItem.SubItems[column].Text =
                                GlobalResources.NotEqual;
                            m_ParameterEqualityItem.SubItems[column].ForeColor =
                                Color.Red;
                            statusFault = true;
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Reacts only to UpdateFlag values with the ComponentConnection bit set; other flag types
        /// and bits are ignored. When connected, Ethernet devices only enable the timer, so the
        /// tick waits for the controller to be up before starting the lists, while other devices
        /// start the lists at once. When disconnected, the online flag is cleared so a later
        /// reconnect goes through the polling path again, and StopList tears everything down.
        /// </summary>
        public void OnUpdate(IDocument doc, object sender, object hint, Enum flags)
        {
            if (!(flags is UpdateFlag))
            {
                return;
            }
            UpdateFlag uFlags = (UpdateFlag)flags;

            if ((uFlags & (UpdateFlag.ComponentConnection)) != 0)
            {
                if (Online)
                {
                    if (Device.CommType == Automation.CommType.Ethernet)
                    {
                        m_LiveDataTimer.Enabled = true;
                    }
                    else
                    {
                        StartList();
                    }
                }
                else
                {
                    m_ControllerIsOnLine = false;
                    StopList();
                }
            }
        }

        #region IAuxTabsChildControl Members


        /// <summary>
        /// Not used by this control: the getter returns null and the setter discards its value.
        /// </summary>
        public IVectorableUI ComponentFrame
        {
            get
            {
                return null;
            }
            set
            {

            }
        }

        /// <summary>
        /// Shares m_Device with Device. A component that is not an ILS2100Device sets it to null.
        /// </summary>
        public ISystemComponent Component
        {
            get
            {
                return m_Device;
            }
            set
            {
                m_Device = value as ILS2100Device;
            }
        }

        #endregion
    }
}
