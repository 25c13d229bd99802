/*
 * Shows a device's general settings as a tree, with a property grid below it and a detail area on
 * the right that changes with the selected tree node. Setting Device builds the tree. Selecting a
 * node wraps its tag in a property grid proxy that has property-specific editors and
 * value-changing checks, and it may place a summary text box, an attribute grid, a VME register
 * grid or a protected-view link in the right panel. The right panel holds one detail view at a
 * time, and CloseDetailView disposes the old view before a new one is placed. The Document must be
 * set for undo and redo notifications, which rerun the attribute calculations and add
 * change-history entries.
 */
using System;
using System.Net;
using QuataTro.Util;
using QuataTro.InternalInterfaces;
using QuataTro.Automation;
using QuataTro.DocumentView;
using QuataTro.UI.Sys;
using QuataTro.UI.Controller;
using QuataTro.UI.Dsp;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Resources;


namespace QuataTro.UI.LS2100
{
    public class LS2100GeneralEditControl : BaseEditControl, IView
    {
        /// <summary>
        /// Backs the Document property and is handed to every property grid proxy and variable grid
        /// this control creates.
        /// </summary>
        private IDocument m_ComponentDoc;
        private ILS2100Device m_Device;
        private System.Windows.Forms.Panel m_LeftPanel;
        private System.Windows.Forms.Panel m_RightPanel;
        private FloatingControlContainer m_FloatingControlContainer;
        private FloatingControl m_PropGridFloatingControl;
        private PropertyGridEx m_DevicePropertyGrid;
        private TreeViewEx m_GenTreeView;
        private FloatingControl m_TreeViewFloatingControl;
        private string m_GeneralText;
        private string m_ReqInfoText;
        private string m_AttribsText;
        private string m_NetworkAdaptorsText;
        private string m_VmeRegisterText;
        private SplitterEx m_VertSplitter;
        /// <summary>
        /// The single control shown in the right panel; the property setter only stores it, so
        /// replacing it must go through CloseDetailView to remove and dispose the old one.
        /// </summary>
        protected Control m_DetailView;
        private System.Windows.Forms.HelpProvider m_HelpProvider;
        /// <summary>
        /// These editors are static, so every instance of this control hands the property grid the
        /// same editor objects.
        /// </summary>
        private static UITextEditor m_TextEditor = new UITextEditor();
        private static UIProtectionPasswordEditor m_PasswordEditor = new UIProtectionPasswordEditor();
        private static UIIPAddressEditor m_IPAddressEditor = new UIIPAddressEditor();
        /// <summary>
        /// Category name of the last selected VME node, read by OnVariableDataGrid_IsVisible; "All"
        /// shows every register variable.
        /// </summary>
        private string m_VmeIOCategory;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public LS2100GeneralEditControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // The designer adds the tree and grid to the left panel directly; they are taken out
            // here so each can become the content of a floating control instead.
            m_LeftPanel.Controls.Remove(m_GenTreeView);
            m_LeftPanel.Controls.Remove(m_DevicePropertyGrid);
            m_TreeViewFloatingControl.SetContent(m_GenTreeView);
            // Only the tree pane gets an ideal size; the property grid pane keeps the designer's
            // 0x0.
            m_TreeViewFloatingControl.IdealSize = new System.Drawing.Size(150, 175);
            m_PropGridFloatingControl.SetContent(m_DevicePropertyGrid);

            // The tree pane goes at index 0 and the property grid at index 1, stacked vertically.
            m_FloatingControlContainer.Add(m_TreeViewFloatingControl, 0);
            m_FloatingControlContainer.Add(m_PropGridFloatingControl, 1);
            m_FloatingControlContainer.VerticalLayout = true;

            // Captions are read once, because LoadTreeView uses them each time it rebuilds the
            // nodes.
            m_GeneralText = GlobalResources.General;
            m_ReqInfoText = GlobalResources.ReqInfo;
            m_AttribsText = GlobalResources.Attributes;
            m_NetworkAdaptorsText = GlobalResources.NetworkAdapters;
            m_VmeRegisterText = GlobalResources.VmeRegisterIF;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Handlers are removed so the document and device, whose events hold references to
            // this control, stop calling into it after disposal; Dispose unsubscribes only from
            // the document and device held at that moment.
            if (disposing)
            {
                // A control disposed before any document was assigned has no handlers to remove.
                if (Document != null && Document.CTS != null)
                {
                    Document.CTS.OnRedo -= new ChangeTrackingEventHandler(OnChangeTrackingRedo);
                    Document.CTS.OnUndo -= new ChangeTrackingEventHandler(OnChangeTrackingUndo);
                }
                if (m_Device != null)
                    m_Device.Protection.Authorized -= new QuataTro.Automation.AuthorizedEventHandler(OnAuthorized);

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        public ILS2100Device Device
        {
            get
            {
                return m_Device;
            }
            set
            {
                // Setting the same device again skips the rebuild, which would otherwise clear the
                // tree and add another Authorized handler. The handler on the previous device is
                // removed.
                if (m_Device == value)
                    return;

                if (m_Device != null)
                    m_Device.Protection.Authorized -= new QuataTro.Automation.AuthorizedEventHandler(OnAuthorized);
                m_Device = value;
                
				// Without a device the tree is emptied, so no node of the previous device is left.
				if (m_Device == null)
				{
					m_GenTreeView.Nodes.Clear();
					return;
				}

                LoadTreeView();
            }
        }

        /// <summary>
        /// Setting this property neither parents nor disposes anything; callers close the old view
        /// first and add the new one to m_RightPanel themselves.
        /// </summary>
        public Control DetailView
        {
            get { return m_DetailView; }
            set { m_DetailView = value; }
        }


        /// <summary>
        /// Builds a General root tagged with the device, with children for attributes, requisition
        /// info, network adapters (one child per adapter) and VME registers (All, with References
        /// and Feedbacks below it). The tag type of each node decides what
        /// m_GenTreeView_AfterSelect shows.
        /// </summary>
        private void LoadTreeView()
        {
            m_GenTreeView.Nodes.Clear();
            if (m_Device == null)
                return;
			
			TreeNodeEx genRootNode = new TreeNodeEx(m_GeneralText);
            genRootNode.Tag = m_Device;
            m_GenTreeView.Nodes.Add(genRootNode);

            TreeNodeEx attribsNode = new TreeNodeEx(m_AttribsText);
            attribsNode.Tag = m_Device.DeviceAttributes;
            genRootNode.Nodes.Add(attribsNode);
            // This handler is added on every tree load; the Device setter and Dispose remove it.
            m_Device.Protection.Authorized += new QuataTro.Automation.AuthorizedEventHandler(OnAuthorized);

            TreeNodeEx requisitionNode = new TreeNodeEx(m_ReqInfoText);
            requisitionNode.Tag = m_Device.ReqInfo;
            genRootNode.Nodes.Add(requisitionNode);

            // Create network adaptor heirarchy
            TreeNodeEx nwAdaptorSetNode = new TreeNodeEx(m_NetworkAdaptorsText);
            // The adapter group node has no Tag, so selecting it falls through to the final else
            // branch of AfterSelect and only closes the detail view.
            genRootNode.Nodes.Add(nwAdaptorSetNode);

            foreach (INetworkAdapter adapter in m_Device.NetworkAdapters)
            {
                // Each adapter node is captioned with the resource format string filled in with
                // that adapter's number, and is tagged with the adapter itself.
                string s = String.Format(GlobalResources.NetworkAdapterNumber, adapter.AdapterNumber);
                TreeNodeEx nodeAdapter = new TreeNodeEx(s);
                nodeAdapter.Tag = adapter;
                nwAdaptorSetNode.Nodes.Add(nodeAdapter);
            }

            // Create VME registers hierarchy
            IVmeIoInterface vmeio = m_Device.DeviceVmeIoInterface;
            {
                TreeNodeEx vmeRegisterNode = new TreeNodeEx(m_VmeRegisterText);
                // The pointer names are compared in OnVariableDataGrid_IsVisible: "All" shows
                // every variable, and "References" or "Feedbacks" must equal a variable's
                // Category. The nodes are added even when vmeio is null; AfterSelect checks the
                // interface before it builds a grid.
                vmeRegisterNode.Tag = new VmeIOPointer("All", vmeio);
                genRootNode.Nodes.Add(vmeRegisterNode);

                // ExpandAll runs before the References and Feedbacks children are added to the VME
                // node.
                m_GenTreeView.ExpandAll();

                TreeNodeEx vmeIONode = new TreeNodeEx(GlobalResources.References);
                vmeIONode.Tag = new VmeIOPointer("References", vmeio);
                vmeRegisterNode.Nodes.Add(vmeIONode);
                vmeIONode = new TreeNodeEx(GlobalResources.Feedbacks);
                vmeIONode.Tag = new VmeIOPointer("Feedbacks", vmeio);
                vmeRegisterNode.Nodes.Add(vmeIONode);
            }
            // After Nodes.Clear, selecting the root is a change of selection, so AfterSelect runs
            // and shows the device in the property grid along with the summary view.
            m_GenTreeView.SelectedNode = genRootNode;

			// ParentForm is null while the control is not on a form, so help is configured only
			// when the tree loads after the control has been placed in an IComponentFrameWnd form.
			if(this.ParentForm is IComponentFrameWnd)
			{
				IComponentFrameWnd frameWnd = this.ParentForm as IComponentFrameWnd;
				m_HelpProvider.HelpNamespace = frameWnd.LocalizedHelpFileName();
				m_HelpProvider.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
				m_HelpProvider.SetHelpKeyword(this, "GeneralTab.htm");
			}
		}

        /// <summary>
        /// Replaces the detail view with a read-only multiline text box that lists the name,
        /// product version and online state. It is called from AfterSelect for the device node and
        /// from OnUpdate.
        /// </summary>
        void LoadSummaryView()
        {
            // The summary belongs to the device node only; any other node keeps its own view.
            if (m_Device == null || m_GenTreeView.SelectedNode == null || !(m_GenTreeView.SelectedNode.Tag is ILS2100Device))
                return;

            CloseDetailView();

            // A missing DeviceConnection counts as offline, the same as a connection that is not
            // connected.
            bool online = m_Device.DeviceConnection != null && m_Device.DeviceConnection.IsConnected;
            TextBox summary = new TextBox();
            summary.Multiline = true;
            summary.ReadOnly = true;
            summary.Text = GlobalResources.Name + ": " + m_Device.Name + Environment.NewLine +
                LS2100ComponentUIResources.ProductVersion + ": " + m_Device.ProductVersion + Environment.NewLine +
                LS2100ComponentUIResources.Online + ": " + (online ? GlobalResources.Yes : GlobalResources.No);

            DetailView = summary;
            DetailView.Parent = m_RightPanel;
            m_RightPanel.Controls.Add(DetailView);
            DetailView.Dock = System.Windows.Forms.DockStyle.Fill;
        }

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            this.m_LeftPanel = new System.Windows.Forms.Panel();
            this.m_TreeViewFloatingControl = new QuataTro.Util.FloatingControl();
            this.m_GenTreeView = new QuataTro.Util.TreeViewEx();
            this.m_DevicePropertyGrid = new QuataTro.Util.PropertyGridEx();
            this.m_FloatingControlContainer = new QuataTro.Util.FloatingControlContainer();
            this.m_PropGridFloatingControl = new QuataTro.Util.FloatingControl();
            this.m_VertSplitter = new QuataTro.Util.SplitterEx();
            this.m_RightPanel = new System.Windows.Forms.Panel();
            this.m_HelpProvider = new System.Windows.Forms.HelpProvider();
            this.m_LeftPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_LeftPanel
            // 
            this.m_LeftPanel.Controls.Add(this.m_TreeViewFloatingControl);
            this.m_LeftPanel.Controls.Add(this.m_GenTreeView);
            this.m_LeftPanel.Controls.Add(this.m_DevicePropertyGrid);
            this.m_LeftPanel.Controls.Add(this.m_FloatingControlContainer);
            this.m_LeftPanel.Controls.Add(this.m_PropGridFloatingControl);
            this.m_LeftPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.m_LeftPanel.Location = new System.Drawing.Point(0, 0);
            this.m_LeftPanel.Name = "m_LeftPanel";
            this.m_LeftPanel.Size = new System.Drawing.Size(296, 280);
            this.m_LeftPanel.TabIndex = 0;
            // 
            // m_TreeViewFloatingControl
            // 
            this.m_TreeViewFloatingControl.Caption = "Device Settings";
            this.m_TreeViewFloatingControl.EqualSize = true;
            this.m_TreeViewFloatingControl.Host = null;
            this.m_TreeViewFloatingControl.IdealSize = new System.Drawing.Size(0, 0);
            this.m_TreeViewFloatingControl.Location = new System.Drawing.Point(24, 40);
            this.m_TreeViewFloatingControl.Name = "m_TreeViewFloatingControl";
            this.m_TreeViewFloatingControl.Resizable = true;
            this.m_TreeViewFloatingControl.Size = new System.Drawing.Size(48, 40);
            this.m_TreeViewFloatingControl.TabIndex = 3;
            // 
            // m_GenTreeView
            // 
            this.m_GenTreeView.CustomSort = false;
            this.m_GenTreeView.Document = null;
            this.m_GenTreeView.HideSelection = false;
            this.m_GenTreeView.ImageIndex = -1;
            this.m_GenTreeView.LastExpanded = null;
            this.m_GenTreeView.Location = new System.Drawing.Point(80, 16);
            this.m_GenTreeView.MultipleSelect = false;
            this.m_GenTreeView.Name = "m_GenTreeView";
            this.m_GenTreeView.SelectedImageIndex = -1;
            this.m_GenTreeView.TabIndex = 2;
            this.m_GenTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_GenTreeView_AfterSelect);
            // 
            // m_DevicePropertyGrid
            // 
            this.m_DevicePropertyGrid.BackColor = System.Drawing.SystemColors.Control;
            this.m_DevicePropertyGrid.CommandsVisibleIfAvailable = true;
            this.m_DevicePropertyGrid.LargeButtons = false;
            this.m_DevicePropertyGrid.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.m_DevicePropertyGrid.Location = new System.Drawing.Point(80, 136);
            this.m_DevicePropertyGrid.Name = "m_DevicePropertyGrid";
            this.m_DevicePropertyGrid.TabIndex = 1;
            this.m_DevicePropertyGrid.Text = "propertyGrid1";
            this.m_DevicePropertyGrid.ViewBackColor = System.Drawing.SystemColors.Window;
            this.m_DevicePropertyGrid.ViewForeColor = System.Drawing.SystemColors.WindowText;
            // 
            // m_FloatingControlContainer
            // 
            this.m_FloatingControlContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_FloatingControlContainer.Location = new System.Drawing.Point(0, 0);
            this.m_FloatingControlContainer.Name = "m_FloatingControlContainer";
            this.m_FloatingControlContainer.Size = new System.Drawing.Size(296, 280);
            this.m_FloatingControlContainer.TabIndex = 0;
            this.m_FloatingControlContainer.TrackParentTab = true;
            this.m_FloatingControlContainer.VerticalLayout = true;
            // 
            // m_PropGridFloatingControl
            // 
            this.m_PropGridFloatingControl.Caption = "Device Properties";
            this.m_PropGridFloatingControl.EqualSize = true;
            this.m_PropGridFloatingControl.Host = this.m_FloatingControlContainer;
            this.m_PropGridFloatingControl.IdealSize = new System.Drawing.Size(0, 0);
            this.m_PropGridFloatingControl.Location = new System.Drawing.Point(24, 176);
            this.m_PropGridFloatingControl.Name = "m_PropGridFloatingControl";
            this.m_PropGridFloatingControl.Resizable = true;
            this.m_PropGridFloatingControl.Size = new System.Drawing.Size(40, 40);
            this.m_PropGridFloatingControl.TabIndex = 2;
            // 
            // m_VertSplitter
            // 
            this.m_VertSplitter.AccentColor = System.Drawing.SystemColors.ControlLightLight;
            this.m_VertSplitter.FillColor = System.Drawing.SystemColors.Control;
            this.m_VertSplitter.Location = new System.Drawing.Point(296, 0);
            this.m_VertSplitter.Name = "m_VertSplitter";
            this.m_VertSplitter.ShadeColor = System.Drawing.SystemColors.ControlDark;
            this.m_VertSplitter.Size = new System.Drawing.Size(5, 280);
            this.m_VertSplitter.TabIndex = 1;
            this.m_VertSplitter.TabStop = false;
            // 
            // m_RightPanel
            // 
            this.m_RightPanel.AutoScroll = true;
            this.m_RightPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_RightPanel.Location = new System.Drawing.Point(301, 0);
            this.m_RightPanel.Name = "m_RightPanel";
            this.m_RightPanel.Size = new System.Drawing.Size(259, 280);
            this.m_RightPanel.TabIndex = 2;
            // 
            // LS2100GeneralEditControl
            // 
            this.Controls.Add(this.m_RightPanel);
            this.Controls.Add(this.m_VertSplitter);
            this.Controls.Add(this.m_LeftPanel);
            this.Name = "LS2100GeneralEditControl";
            this.Size = new System.Drawing.Size(560, 280);
            this.m_LeftPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		#region IView Members

		/// <summary>
		/// The property grid is refreshed first, whatever the flags are, so edited values show even
		/// when the summary is not rebuilt.
		/// </summary>
		public void OnUpdate(object sender, object hint, System.Enum flags)
		{
			m_DevicePropertyGrid.Refresh();

			// A CH_DEVICE_ONLINE_STATE or ComponentChanged flag triggers a summary reload; the
			// property grid is refreshed on every update.
			if(flags != null && flags is UpdateFlag)
			{
				UpdateFlag updateCode = (UpdateFlag)flags;
                // For example, flags equal to ComponentChanged alone give a nonzero AND, so
                // LoadSummaryView runs, and it returns at once unless the device node is selected.
                // A flag value that is not an UpdateFlag never triggers the reload.
                if ((updateCode & (UpdateFlag.CH_DEVICE_ONLINE_STATE | UpdateFlag.ComponentChanged)) != 0)
                {
                    LoadSummaryView();
                }
			}
		}

		/// <summary>
		/// Always reports success; the view is removed from the document's view list only when a
		/// document is set.
		/// </summary>
		public bool Close()
		{
			if(Document != null)
            {
				Document.Views.Remove(this);
            }
			return true;
		}
		#endregion

		/// <summary>
		/// Dispatches on the Tag of the selected node, and the first matching type wins. Each
		/// branch builds a proxy for the property grid and either replaces or closes the detail
		/// view.
		/// </summary>
		void m_GenTreeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			object selTag = m_GenTreeView.SelectedNode.Tag;
			PropGridDataObjectProxy dataObjectProxy = null;
            if (selTag is ILS2100Device)
            {
                // Device properties use the device resource manager for their display texts,
                // custom editors from MakeLS2100DeviceEditor, and the checks in
                // GeneralNodeValueChanging before any value changes.
                dataObjectProxy = new PropGridDataObjectProxy(selTag,
                             LS2100ComponentUIResources.ResourceManager,
                             m_ComponentDoc,
                             typeof(QuataTro.Automation.ILS2100Device));
                dataObjectProxy.EditorHandler = new PropertyEditorCreateHandler(MakeLS2100DeviceEditor);
                dataObjectProxy.ValueChanging += new PropertyEditorValueChangingHandler(GeneralNodeValueChanging);

				// LoadSummaryView closes the previous detail view itself before it shows the
				// summary.
				LoadSummaryView();

				m_DevicePropertyGrid.SelectedObject = dataObjectProxy;
            }
			else if (selTag is IDeviceAttributeList)
            {
				dataObjectProxy = new PropGridDataObjectProxy(selTag,
                             ControllerUIResources.ResourceManager,
                             m_ComponentDoc,
                             typeof(QuataTro.Automation.IDeviceAttributeList));
                dataObjectProxy.EditorHandler = new PropertyEditorCreateHandler(MakeLS2100DeviceEditor);
				// The attribute grid is built from the device's own attribute list, read through
				// IUserAttributeList for its Symbols. SelectVariableDataGrid returns null without
				// ModifyData access, and in that case no ValueChanged handler is added.
				IVariableDataGrid attribGrid = SelectVariableDataGrid(((IUserAttributeList)m_Device.DeviceAttributes).Symbols, m_Device.DeviceAttributes);
                if (attribGrid != null)
                    attribGrid.ValueChanged += new PropertyEditorValueChangedHandler(OnAttributeValueChanged);
                m_DevicePropertyGrid.SelectedObject = dataObjectProxy;
            }
            else if (selTag is IRequisitionInfo)
            {
				// Requisition info gets neither an editor factory nor a value-changing check, so
				// the grid's default editors apply.
				dataObjectProxy = new PropGridDataObjectProxy(selTag,
                             ControllerUIResources.ResourceManager,
                             m_ComponentDoc,
                             typeof(QuataTro.Automation.IRequisitionInfo));

				CloseDetailView();

                m_DevicePropertyGrid.SelectedObject = dataObjectProxy;
            }
            else if (selTag is INetworkAdapter)
            {
				dataObjectProxy = new PropGridDataObjectProxy(selTag,
                             ControllerUIResources.ResourceManager,
                             m_ComponentDoc,
                             typeof(QuataTro.Automation.INetworkAdapter));
                // Only adapter edits get the IP address editor and the reachability and online
                // checks in NetworkAdapterValueChanging.
                dataObjectProxy.EditorHandler = new PropertyEditorCreateHandler(MakeNetworkAdapterEditor);
                dataObjectProxy.ValueChanging += new PropertyEditorValueChangingHandler(NetworkAdapterValueChanging);

				CloseDetailView();

                m_DevicePropertyGrid.SelectedObject = dataObjectProxy;
            }
			else if (selTag is VmeIOPointer && Device.DeviceVmeIoInterface != null)
			{
				CloseDetailView();
				VariableDataGrid dataGrid = new VariableDataGrid(typeof(IVmeIoVariable), Document, LS2100ComponentUIResources.ResourceManager, "VmeIoVariable");
				VmeIOPointer registers = selTag as VmeIOPointer;
				dataGrid.IsVisibleCallback = new VariableDataGrid.IsVisibleObjectHandler(OnVariableDataGrid_IsVisible);
				// The visibility callback reads this field, so it is set to the selected node's
				// category before the grid receives its items.
				m_VmeIOCategory = registers.Name;
				dataGrid.PropertyGrid = m_DevicePropertyGrid;
				dataGrid.ShowLiveDataWhenDeviceConnected = true;
				dataGrid.SetDefaultColumnSort("Register", true, false);
				// Items are taken from the device's interface and not from the pointer; the
				// category filter is what makes the three VME nodes differ.
				dataGrid.Items = Device.DeviceVmeIoInterface.Symbols;
				DetailView = dataGrid;
				DetailView.Parent = m_RightPanel;
				m_RightPanel.Controls.Add(DetailView);
				DetailView.Dock = System.Windows.Forms.DockStyle.Fill;
				dataGrid.UpdatePropertyGrid();
			}
			else
            {
				//Nothing was matched above.

                CloseDetailView();
            }
		}

		/// <summary>
		/// Filters the VME register grid. For example, under "Feedbacks" a variable whose Category
		/// is "References" is hidden, while under "All" every IVmeIoVariable shows. Any object that
		/// is not an IVmeIoVariable is hidden.
		/// </summary>
		private bool OnVariableDataGrid_IsVisible(object obj)
		{
			IVmeIoVariable variable = obj as IVmeIoVariable;

            if (variable != null)
			{
				if (m_VmeIOCategory == "All" || m_VmeIOCategory == variable.Category)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Only an IDeviceAttributeList container gets a grid. Without ModifyData access it shows
		/// the protected notice and returns null. Any other container returns null and leaves the
		/// detail view as it is.
		/// </summary>
		protected IVariableDataGrid SelectVariableDataGrid(ISymbolList list, object container)
        {
			VariableDataGrid dataGrid = null;

            IDeviceAttributeList attribList = container as IDeviceAttributeList;

            if (attribList != null)
            {
                // Without ModifyData access no grid is made and null is returned; the caller hooks
                // ValueChanged only on a grid.
                if(attribList.Protection.CanAccess(QuataTro.Automation.AccessRight.ModifyData))
                {
                    // The list must also implement IUserAttributeList, because the add and remove
                    // callbacks below are bound to its methods.
                    IUserAttributeList userAttribList = container as IUserAttributeList;
				    dataGrid = new VariableDataGrid(typeof(IDeviceAttribute), Document, ControllerUIResources.ResourceManager, "DeviceAttribute");
					// AddSymbol backs both the create and the add callbacks.
					VariableDataGrid.CreateNewObjectHandler createHandler = new VariableDataGrid.CreateNewObjectHandler(userAttribList.AddSymbol);
					dataGrid.CreateNewObjectCallback = createHandler;
					dataGrid.AddObjectCallback = new VariableDataGrid.AddObjectHandler(userAttribList.AddSymbol);
                    dataGrid.RemoveObjectCallback = new VariableDataGrid.RemoveObjectHandler(userAttribList.RemoveSymbol);
					// The grid has no live data, no multi-row editing and no new-row line, so rows
					// change only through the callbacks above. The type, prompt and array-length
					// columns are removed from view.
					dataGrid.ShowLiveDataWhenDeviceConnected = false;
					dataGrid.PropertyGridAllowMultiRowEdit = false;
					dataGrid.AllowAddNewRow = false;
					dataGrid.PropertyGrid = m_DevicePropertyGrid;
					dataGrid.PropertyGridEditorCreateCallback = new PropertyEditorCreateHandler(OnMakePropertyGridEditor);
					dataGrid.RemoveColumn("DataType");
					dataGrid.RemoveColumn("PromptForInput");
					dataGrid.RemoveColumn("ArrayLength");
                }
                else
                {
                    SelectProtectedView();
                }
            }

            // The grid is docked in the right panel before its Items are assigned.
            if (dataGrid != null)
            {
				CloseDetailView();

				DetailView = dataGrid;
				DetailView.Parent = m_RightPanel;
				m_RightPanel.Controls.Add(DetailView);
				DetailView.Dock = System.Windows.Forms.DockStyle.Fill;
			}

            if (dataGrid != null)
            {
                dataGrid.Items = list;
            }

            return dataGrid;
        }

        /// <summary>
        /// Only the "Value" property gets a custom editor, built for the current document; null for
        /// any other name leaves the grid's default.
        /// </summary>
        private object OnMakePropertyGridEditor(object[] objs, string propertyName)
        {
            if (propertyName == "Value")
            {
                UIAttributeValueEditor editor = new UIAttributeValueEditor(Document);
                return editor;
            }
            return null;
        }

        protected void SelectProtectedView()
        {
            // Still a panel, nothing needs to change
            Panel protectNotice = null;
            // Any Panel already in the detail slot is kept as it is, which makes repeated calls
            // cheap.
            if (DetailView != null && DetailView is Panel)
            {
                return;
            }

            CloseDetailView();

            protectNotice = new Panel();
            DetailView = protectNotice;
			DetailView.Parent = m_RightPanel;
			m_RightPanel.Controls.Add(DetailView);
			DetailView.Dock = System.Windows.Forms.DockStyle.Fill;

            // Clicking the link asks for ModifyData authorization through
            // OpenViewLinkLabelClicked.
            LinkLabel link = new LinkLabel();

            link.Location = new System.Drawing.Point(32, 32);
            link.Name = "linkLabel1";
            link.Size = new System.Drawing.Size(250, 24);
            link.TabIndex = 1;
            link.TabStop = true;
            link.Text = GlobalResources.ClickToOpenProtectedView;

            link.LinkClicked += new LinkLabelLinkClickedEventHandler(OpenViewLinkLabelClicked);
            protectNotice.Controls.Add(link);
        }

        /// <summary>
        /// The old view is detached, removed and disposed, so no caller may keep using a control it
        /// set as DetailView.
        /// </summary>
        protected void CloseDetailView()
        {
            if (DetailView != null)
            {
                // Focus goes to the tree before and after removal, so keyboard focus rests on the
                // tree and not on the control being disposed.
                m_GenTreeView.Focus();
				DetailView.Parent = null;
				m_RightPanel.Controls.Remove(DetailView);
				DetailView.Dispose();
				DetailView = null;
                m_GenTreeView.Focus();
            }
        }

        /// <summary>
        /// Passing true to CanAccess can raise an authorization prompt. Its result is not used
        /// here; the attribute view is rebuilt only through OnAuthorized. A cancelled prompt is
        /// ignored, and any other GEException is rethrown.
        /// </summary>
        void OpenViewLinkLabelClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Windows.Forms.TreeNode node = m_GenTreeView.SelectedNode;
            IDeviceAttributeList attribList = node.Tag as IDeviceAttributeList;
            if (attribList != null)
            {
                try
                {
                    attribList.Protection.CanAccess(QuataTro.Automation.AccessRight.ModifyData,true);
                }
                catch (QuataTro.Automation.GEException ex)
                {
                    if (ex.ExceptionBaseText == QuataTro.Automation.ExceptionResources.ProtectionAuthorizeCancelled )
                    {
                        return;
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// Reacts only to a ModifyData grant while an attribute list node is selected. Clearing the
        /// selection and setting it back makes AfterSelect run again for the same node, so the grid
        /// is rebuilt with the new rights.
        /// </summary>
        public void OnAuthorized(object sender, QuataTro.Automation.AuthorizedEventArgs e)
        {
            System.Windows.Forms.TreeNode node = m_GenTreeView.SelectedNode;
            IDeviceAttributeList attribList = node.Tag as IDeviceAttributeList;
            if (attribList != null && e.Right == QuataTro.Automation.AccessRight.ModifyData )
            {
                m_GenTreeView.SelectedNode = null;
                m_GenTreeView.SelectedNode = node;
            }
        }

        /// <summary>
        /// Each assignment subscribes to the new document's undo and redo events; the document's
        /// CTS must not be null.
        /// </summary>
        public IDocument Document
        {
            get
            {
                return m_ComponentDoc;
            }
            set
            {
                m_ComponentDoc = value;
                if (m_ComponentDoc != null)
                {
                    m_ComponentDoc.CTS.OnUndo += new ChangeTrackingEventHandler(OnChangeTrackingUndo);
                    m_ComponentDoc.CTS.OnRedo += new ChangeTrackingEventHandler(OnChangeTrackingRedo);
                }
            }
        }

        /// <summary>
        /// The level segment of the locator must contain a colon; the text before it is the type
        /// name. For example, "DeviceAttributeList:x" gives "DeviceAttributeList". When tree
        /// navigation fails for that type and an attribute grid is showing, the target is looked up
        /// by name and selected in the grid.
        /// </summary>
        public override bool NavigateTo(Locator loc, int level)
        {
            string typeName = loc[level];
			int colonIndex = typeName.IndexOf(":");
			typeName = typeName.Substring(0, colonIndex);

            bool isOK = m_GenTreeView.NavigateTo(loc, level);

            if (!isOK && typeName == "DeviceAttributeList")
            {
                if (m_DetailView is VariableDataGrid)
                {
					VariableDataGrid dg = m_DetailView as VariableDataGrid;
					IAttribute attr = ((IUserAttributeList)Device.DeviceAttributes)[loc.TargetName];
                    if (dg != null && attr != null)
                    {
                        return dg.NavigateToObject(attr);
                    }
                }
            }
			return isOK;
        }

		/// <summary>
		/// The location comes from the tree, so it reflects the selected node and not a row in the
		/// detail grid.
		/// </summary>
		public override QuataTro.Automation.ILocatable CurrentLocation
		{
			get
			{
				return m_GenTreeView.CurrentLocation;
			}
		}

        /// <summary>
        /// Picks the shared static editor for a device property: the text editor for Description,
        /// the password editor for the three protection rights, and the IP editor for the two
        /// unicast servers. Null means the grid's default editor.
        /// </summary>
        public object MakeLS2100DeviceEditor(Object[] dataObjects, string propertyName)
        {
            Object editor = null;

            switch (propertyName)
            {
                case "Description": editor = m_TextEditor; break;
                case "ModifyData":
                case "ViewDesign":
                case "ModifyDesign": editor = m_PasswordEditor; break;
                case "PrimaryUnicastServer":
                case "SecondaryUnicastServer":
                    editor = m_IPAddressEditor; break;
                default: break;
            }
            return editor;
        }
        
		/// <summary>
		/// Only IPAddress gets the shared IP editor; every other adapter property uses the default.
		/// </summary>
		public object MakeNetworkAdapterEditor(Object[] dataObjects, string propertyName)
        {
            Object editor = null;

            switch (propertyName)
            {
                case "IPAddress":
                    editor = m_IPAddressEditor; break;
                default: break;
            }
            return editor;
        }

        /// <summary>
        /// Only a change to Value on an IConfigurableSymbol reruns the attribute calculations, and
        /// only for that symbol's name.
        /// </summary>
        public void OnAttributeValueChanged(object proxy, object obj, string propName, object newValue)
        {
			if (propName == "Value")
			{
				IConfigurableSymbol symbol = obj as IConfigurableSymbol;
				if (symbol != null)
				{
					Device.DspConfig.DspDllIF.DoDspCalculations(DspValueAttribute.CALC_DSP_ATTRIBUTES, symbol.Name);
				}
			}
		}

        /// <summary>
        /// Runs before a device property changes. It first makes sure a user id is set, then checks
        /// ModifyDesign access unless the device is in expert mode, then asks for confirmation
        /// before CommType or Redundancy changes while the device is online. Setting ea.Cancel
        /// rejects the edit.
        /// </summary>
        private void GeneralNodeValueChanging(object proxy, object dataObject, string propName, object newValue, CancelEventArgs ea)
        {
            if (Device.DspConfig.UserId == "")
            {
                UserIdDialog dialog = new UserIdDialog();

                // OK with an empty id reopens the dialog, and any result other than OK or Cancel
                // reopens it too. Cancel sets ea.Cancel, but the checks below still run.
                while(true)
                {
                    DialogResult diagRet = dialog.ShowDialog();

                    if (diagRet == DialogResult.OK)
                    {
                        if (dialog.UserId == "")
                            continue;

                        Device.DspConfig.UserId = dialog.UserId;
                        break;
                    }
                    else if (diagRet == DialogResult.Cancel)
                    {
                        ea.Cancel = true;
                        break;
                    }
                }
                dialog.Dispose();
            }

			try
			{
				if (!Device.DspConfig.ExpertMode)
				{
					// Passing true allows an authorization prompt; any exception, including a
					// refusal, is shown to the user and cancels the edit.
					Device.CanAccess (QuataTro.Automation.AccessRight.ModifyDesign, true);
				}
			}
			catch (System.Exception ex)
			{
				ExceptionMessageBox.Show(this, ex, Application.ProductName);
				ea.Cancel = true;
				return;
			}

			if (propName == "CommType" &&
				Device != null  &&
				Device.DspCommandConnection != null &&
				Device.DspCommandConnection.IsConnected)
			{
				string mesg = string.Format(ComponentUIResources.ChangingPropertyWhileOnline, Device.Name, propName);
				if (MessageBox.Show(this, mesg, Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
				{
					ea.Cancel = true;
				}
				else
				{
					// Confirming the CommType change disconnects the device before the new value
					// is applied.
					Device.DeviceConnection.Disconnect();
				}
			}

			if (propName == "Redundancy" &&
				Device != null  &&
				Device.DeviceConnection != null &&
				Device.DeviceConnection.IsConnected)
			{
				string mesg = string.Format(ControllerUIResources.ChangingRedundancyWhileOnline, Device.Name);
				if (MessageBox.Show(this, mesg, Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
				{
					ea.Cancel = true;
				}
				else
				{
					Device.DeviceConnection.Disconnect();
					// Besides disconnecting, the connection's IP address is cleared after the
					// redundancy change is confirmed.
					Device.DeviceConnection.IPAddress = null;
				}
			}
		}

		/// <summary>
		/// Handles only IPAddress edits on a single selected adapter whose AdapterNumber is 0. The
		/// new value, the subnet mask and the gateway must be parsable address strings, since
		/// IPAddress.Parse throws otherwise.
		/// </summary>
		private void NetworkAdapterValueChanging(object proxy, object dataObject, string propName, object newValue, CancelEventArgs ea)
        {
            if (propName == "IPAddress" && 
                Device != null  && 
                dataObject != null &&
                dataObject is System.Array &&    // Always passed an array of objects
                ((System.Array)dataObject).Length == 1 &&
                ((System.Array)dataObject).GetValue(0) as INetworkAdapter != null &&
                ((INetworkAdapter)((System.Array)dataObject).GetValue(0)).AdapterNumber == 0  // this is the device adapter
                )
            {

                IPAddress oldAddress = ((INetworkAdapter)((System.Array)dataObject).GetValue(0)).GetIPAddress(0);
                IPAddress newAddress = IPAddress.Parse(newValue as string);
                IPAddress subnet = IPAddress.Parse(((INetworkAdapter)((System.Array)dataObject).GetValue(0)).SubnetMask);
                IPAddress gateway = IPAddress.Parse(((INetworkAdapter)((System.Array)dataObject).GetValue(0)).Network.GatewayIPAddress);

                // Reachability is checked only when the old address tests as TRISTATE_TRUE;
                // otherwise no reachability warning is shown.
                if (IPAddressEx.IsAddressReachable(oldAddress, subnet, gateway) == Tristate.TRISTATE_TRUE)
                {
                    string warningMessage = null;
                    // A FALSE result gives the not-reachable warning, UNKNOWN gives the
                    // may-not-be-reachable warning, and TRUE gives no warning. Declining either
                    // warning cancels the edit before the online check.
                    if (IPAddressEx.IsAddressReachable(newAddress, subnet,gateway) == Tristate.TRISTATE_FALSE)
                    {
                        warningMessage = string.Format(ComponentUIResources.NewAddressNotReachable, newValue, subnet);
                    }

                    else if (IPAddressEx.IsAddressReachable(newAddress, subnet,gateway) == Tristate.TRISTATE_UNKNOWN)
                    {
                        warningMessage = string.Format(ComponentUIResources.NewAddressMayNotBeNotReachable, newValue, subnet);
                    }

                    if (warningMessage != null && MessageBox.Show(this, warningMessage, Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                    {
                        ea.Cancel = true;
                        return;
                    }
                }

				// If the device is online, a confirmation is required; once confirmed, the
				// connection is dropped and its IP address cleared.
				if (Device != null  &&
					Device.DeviceConnection != null &&
					Device.DeviceConnection.IsConnected)
				{
					string mesg = string.Format(ControllerUIResources.ChangingIPAddressWhileOnline, Device.Name);
					if (MessageBox.Show(this, mesg, Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
					{
						ea.Cancel = true;
						return;
					}
    				Device.DeviceConnection.Disconnect();
					Device.DeviceConnection.IPAddress = null;
				}

            }
        }

		/// <summary>
		/// Reacts only to undone property changes on device attributes. It reruns the attribute
		/// calculations for that attribute and logs a history entry built from the first change
		/// item only.
		/// </summary>
		private void OnChangeTrackingUndo(object sender, ChangeTrackingEventArgs cte)
		{
			if (cte.Record is UndoRecord_VarDgPropertyChange)
			{
				UndoRecord_VarDgPropertyChange rec = cte.Record as UndoRecord_VarDgPropertyChange;
                if (rec.Target is IDeviceAttribute)
				{
					IDeviceAttribute attribute = rec.Target as IDeviceAttribute;
		            UndoRecord_VarDgPropertyChange.UndoRecord_VarDgPropertyChangeItem changeItem = rec.ChangeItems[0] as UndoRecord_VarDgPropertyChange.UndoRecord_VarDgPropertyChangeItem;
                    Device.DspConfig.DspDllIF.DoDspCalculations(DspValueAttribute.CALC_DSP_ATTRIBUTES, attribute.Name);

		            string oldValueString = changeItem.OldValue.ToString();
				    // The undo entry passes the new value before the old one, because the value
				    // returns from new to old.
				    string changeString = string.Format(GlobalResources.ChangedParameterValue, attribute.Name,  changeItem.NewValue.ToString(), oldValueString);
	                Device.DspConfig.AddChangeHistoryEntry(changeString);
                }
			}
		}
		
		/// <summary>
		/// Does the same work as OnChangeTrackingUndo for redone attribute changes.
		/// </summary>
		private void OnChangeTrackingRedo(object sender, ChangeTrackingEventArgs cte)
		{
			if (cte.Record is UndoRecord_VarDgPropertyChange)
			{
				UndoRecord_VarDgPropertyChange rec = cte.Record as UndoRecord_VarDgPropertyChange;
                if (rec.Target is IDeviceAttribute)
				{
					IDeviceAttribute attribute = rec.Target as IDeviceAttribute;
		            UndoRecord_VarDgPropertyChange.UndoRecord_VarDgPropertyChangeItem changeItem = rec.ChangeItems[0] as UndoRecord_VarDgPropertyChange.UndoRecord_VarDgPropertyChangeItem;
                    Device.DspConfig.DspDllIF.DoDspCalculations(DspValueAttribute.CALC_DSP_ATTRIBUTES, attribute.Name);

		            string oldValueString = changeItem.OldValue.ToString();
				    // The redo entry passes the old value before the new one, the reverse of the
				    // order in the undo handler.
				    string changeString = string.Format(GlobalResources.ChangedParameterValue, attribute.Name, oldValueString, changeItem.NewValue.ToString());
	                Device.DspConfig.AddChangeHistoryEntry(changeString);
                }
			}
		}
   }

}
