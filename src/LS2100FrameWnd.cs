/*
 * Main editor window for one LS2100 device. It hosts a set of tabbed editing controls that all
 * share ComponentDoc. Its menus and toolbar buttons carry string tags, and m_CommandRouter maps
 * each tag to a handler registered in InitializeRouting; those handlers run build, download, DDR
 * update, upgrade, diagnostics and report commands against Device. The constructor creates the
 * controls and registers them as document views, but they receive their Device only later, in
 * InitializeView, once the proxy has loaded it. Connection state goes through the Online property,
 * which subscribes to connection events on first use, and those events are handed to the UI thread
 * before views are refreshed. Long operations set named flags in ToolboxGlobal.Values and remove
 * them in finally blocks.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Net;

using QuataTro.UI.Sys;
using QuataTro.Automation;
using QuataTro.DocumentView;
using QuataTro.Util;
using QuataTro.Reports;
using QuataTro.Comm.Dsp;
using QuataTro.Comm.Controller;
using QuataTro.UI.Dsp;
using QuataTro.UI.SoftwareTree;
using QuataTro.UI.Controller;
using QuataTro.UI.ModbusSlaveUI;
using QuataTro.UI.Protocol;
using QuataTro.UI.ComboDeviceUI;
using QuataTro.InternalInterfaces;

namespace QuataTro.UI.LS2100 {
	/// <summary>
	/// ComponentDoc, m_AuxTabs, ErrorContext, Proxy, SysComponent, HistoryPosition and HistoryCount
	/// are used throughout but are not declared in this class, so they come from the
	/// ControllerFrameWnd base chain.
	/// </summary>
	public class LS2100FrameWnd : QuataTro.UI.Controller.ControllerFrameWnd, QuataTro.DocumentView.ICommandTarget {
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem miFile;
		private System.Windows.Forms.MenuItem miEdit;
		private System.Windows.Forms.MenuItem miEditUndo;
		private System.Windows.Forms.MenuItem miEditRedo;
		private System.Windows.Forms.MenuItem miCut;
		private System.Windows.Forms.MenuItem miCopy;
		private System.Windows.Forms.MenuItem miPaste;
		private System.Windows.Forms.MenuItem miDelete;
		private System.Windows.Forms.MenuItem miHelp;
		private System.Windows.Forms.ToolBar m_ToolBar;
		private System.Windows.Forms.TabControl m_TabControl;
		private System.Windows.Forms.TabPage m_GeneralTab;
		/// <summary>
		/// Full path of the metafile shown in the Diagrams tab. m_Metaview_Load sets it, and
		/// m_Metaview_OpenDiagram compares requested paths against it without regard to case, to
		/// choose between reloading the tab and opening a separate window. It stays empty when no
		/// diagram file is enabled.
		/// </summary>
		protected string m_sDiagramRoot = "";
		/// <summary>
		/// True until the Online getter first runs. That first read subscribes to the connection's
		/// warning and connect events, and clearing this flag keeps later reads from subscribing a
		/// second time.
		/// </summary>
		private bool m_NeverConnected = true;
		/// <summary>
		/// Created in InitializeComponent, where every menu item and button gets its tag. Its Host
		/// and handlers are set only in InitializeRouting, so commands are wired only after the
		/// constructor has called that method.
		/// </summary>
		private CommandRouter m_CommandRouter;
		private System.Windows.Forms.ToolBarButton m_Save;
		private System.Windows.Forms.ImageList m_ToolbarImageList;
		private System.Windows.Forms.ToolBarButton separator1;
		private System.Windows.Forms.ToolBarButton m_PrintButton;
		private System.Windows.Forms.ToolBarButton separator2;
		private System.Windows.Forms.ToolBarButton m_BackButton;
		private System.Windows.Forms.ToolBarButton m_ForwardButton;
		private System.Windows.Forms.ToolBarButton separator3;
		private System.Windows.Forms.ToolBarButton m_UndoButton;
		private System.Windows.Forms.ToolBarButton m_RedoButton;
		private System.Windows.Forms.ToolBarButton separator4;
		private System.Windows.Forms.ToolBarButton m_CutButton;
		private System.Windows.Forms.ToolBarButton m_CopyButton;
		private System.Windows.Forms.ToolBarButton m_PasteButton;
		private System.Windows.Forms.ToolBarButton m_DeleteButton;
		private System.Windows.Forms.ToolBarButton separator5;
		private System.Windows.Forms.ToolBarButton m_FindButton;
		private System.Windows.Forms.ToolBarButton separator6;
		private System.Windows.Forms.ToolBarButton m_BuildButton;
		private System.Windows.Forms.ToolBarButton separator7;
		private System.Windows.Forms.ToolBarButton m_DownloadButton;
		private System.Windows.Forms.ToolBarButton m_UpdateDdr;
		private System.Windows.Forms.ToolBarButton separator8;
		private System.Windows.Forms.ToolBarButton m_DeviceOnlineButton;
		private System.Windows.Forms.MenuItem m_SaveMenuItem;
		private System.Windows.Forms.MenuItem miOptions;
		private System.Windows.Forms.MenuItem miOptionsSettings;
		/// <summary>
		/// The designer does not create this control. The constructor builds it, places it on
		/// m_SoftwareTab and registers it as a view, and the overridden SoftwareControl property
		/// exposes it to the base class.
		/// </summary>
		private QuataTro.UI.SoftwareTree.SoftwareControl m_SoftwareControl;
		private ParameterSettingsControl m_ParameterSettingsControl;
		private TabPage m_DiagramsTab;
		private TabPage m_SettingsTab;
		private TabPage m_SoftwareTab;
		private TabPage m_EgdTab;
		private TabPage m_ModbusSlaveTab;
		private ModbusSlaveControl m_ModbusSlaveControl;
		private MenuItem menuItem1;
		private MenuItem miFind;
		private MenuItem m_FileUpgradeMenuItem;
		private MenuItem menuItem2;
		private MenuItem menuItem3;
		private MenuItem menuItem4;
		private MenuItem menuItem6;
		private MenuItem menuItem12;
		private MenuItem menuItem15;
		private MenuItem menuItem16;
		private MenuItem menuItem22;
		private MenuItem menuItem25;
		private MenuItem m_ViewForcesMenuItem;
		private MenuItem m_ViewGlobalVariablesMenuItem;
		private LS2100GeneralEditControl m_LS2100GeneralEditControl;
		private MetaView m_Metaview;
		private DdrEditControl m_DDREditControl;
		private TabPage m_DDRTab;
		private ProtocolEditControl m_ProtocolEditControl;
		private MenuItem m_MenuItemHelpAbout;
		private MenuItem m_MenuItemProductHelp;
		private MenuItem m_HelpContentsMenuItem;
		private MenuItem m_InitSetupMenuItem;
		private MenuItem m_DownloadFlashBootLoaderMenuItem;
		private MenuItem m_DeviceDownloadItem;
		private MenuItem m_UpdateDdrMenuItem;
		private MenuItem m_ViewSetTimeMenuItem;
		private MenuItem m_DeviceUploadItem;
		/// <summary>
		/// Status panel that the constructor places in the inherited status tab. It gets its Device
		/// and first refresh in InitializeView.
		/// </summary>
		private LS2100Status m_LS2100Status;
		private MenuItem m_FileCloseMenuItem;
		private MenuItem m_CompareDevice;
		private MenuItem mnShowWatchWindows;
		private MenuItem m_ViewTrendersMenuItem;
		private ToolBarButton m_TrenderButton;
		private ToolBarButton m_WatchWindowButton;
		private ToolBarButton m_LS2100ControlButton;
		private ToolBarButton separator9;
		private MenuItem m_ViewLS2100ControlMenuItem;
		private MenuItem m_ViewFaultList;
		private MenuItem m_ViewFaultHistory;
		private MenuItem m_OverrideListMenuItem;
		private MenuItem m_ChangeReportMenuItem;
		private MenuItem m_CompareParametersReportMenuItem;
		private MenuItem menuItem7;
		private MenuItem m_ViewDiagnosticsMenuItem;
		private MenuItem m_ViewAdvancedDiagnosticsMenuItem;
		private MenuItem m_DeviceHardwareReport;
		private MenuItem m_OverrideListReportMenuItem;
		private MenuItem m_FaultListReportMenuItem;
		private MenuItem m_FaultHistoryReportMenuItem;
		private MenuItem menuItem8;
		private MenuItem mnReportVariables;
		private MenuItem mnReportsVarConfig;
		private MenuItem mnReportsBlockPin;
		private MenuItem mnReportAlarms;
		private MenuItem mnReportEvents;
		private MenuItem mnReportNovRAM;
		private MenuItem m_DeviceOnlineMenuItem;
		private MenuItem m_BuildMenuItem;
		private MenuItem m_PackVariableMenuItem;
		private MenuItem m_DeviceUploadMenuItem;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem m_DeviceAdminTotalizersMenuItem;
		private System.Windows.Forms.MenuItem m_RestorePasswordProtection;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Keep this order. InitializeComponent must run first because it creates m_CommandRouter,
		/// the tab pages and the edit controls that every later step uses. The controls are added
		/// to ComponentDoc.Views here, before any device exists; each one gets its Device in
		/// InitializeView.
		/// </summary>
		public LS2100FrameWnd() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Add the HowToGuides as menu items
			QuataTro.Util.HowToGuides guides = new QuataTro.Util.HowToGuides();
			// Adds the how-to guide entries under the Product Help menu item, which
			// InitializeComponent has just created.
			guides.InsertMenuItems(m_MenuItemProductHelp, true, false, true);
			// Routing is set up only after InitializeComponent has attached the tags to the menu
			// items and buttons.
			InitializeRouting();
			// The status control is built in code rather than by the designer, because it belongs
			// in the inherited status tab instead of this form's own tabs.
			m_LS2100Status = new LS2100Status();
			m_AuxTabs.StatusTab.Controls.Add(m_LS2100Status);
			m_LS2100Status.Dock = System.Windows.Forms.DockStyle.Fill;
			// Init receives the hosting tab page after the control has been added to it and
			// docked.
			m_LS2100Status.Init(m_AuxTabs.StatusTab);

			// Created in code with the same layout values the designer would produce; Dock Fill
			// makes the fixed Size matter only until the first layout.
			m_SoftwareControl = new QuataTro.UI.SoftwareTree.SoftwareControl();
			m_SoftwareControl.Dock = DockStyle.Fill; 
			m_SoftwareControl.Location = new System.Drawing.Point(0, 0);
			m_SoftwareControl.Name = "m_SoftwareControl";
			m_SoftwareControl.Size = new System.Drawing.Size(784, 335);
			m_SoftwareControl.TabIndex = 0;
			m_SoftwareTab.Controls.Add(SoftwareControl);
			// Each control is both added to ComponentDoc.Views and given Document, so that
			// ComponentDoc.UpdateAllViews broadcasts reach it. The diagram view is missing from
			// this list because m_Metaview_Load registers it once a diagram exists.
			ComponentDoc.Views.Add(m_LS2100GeneralEditControl); 
			m_LS2100GeneralEditControl.Document = ComponentDoc;
			ComponentDoc.Views.Add(m_ParameterSettingsControl); 
			m_ParameterSettingsControl.Document = ComponentDoc;
			ComponentDoc.Views.Add(SoftwareControl); 
			((IView)SoftwareControl).Document = ComponentDoc;
			// The DDR, protocol and Modbus slave controls are registered the same way, so every
			// tab except Diagrams is a view from construction onward.
			ComponentDoc.Views.Add(m_DDREditControl);
			m_DDREditControl.Document = ComponentDoc;

			ComponentDoc.Views.Add(m_ProtocolEditControl);
			m_ProtocolEditControl.Document = ComponentDoc;

			ComponentDoc.Views.Add(m_ModbusSlaveControl);
			m_ModbusSlaveControl.Document = ComponentDoc;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only when disposing is true. The container holds the
			// main menu and the toolbar image list, because both were created with it in
			// InitializeComponent.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			// The base Dispose always runs, including on the finalizer path, where disposing is
			// false.
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LS2100FrameWnd));
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.miFile = new System.Windows.Forms.MenuItem();
			this.m_SaveMenuItem = new System.Windows.Forms.MenuItem();
			this.m_FileUpgradeMenuItem = new System.Windows.Forms.MenuItem();
			this.m_CompareDevice = new System.Windows.Forms.MenuItem();
			this.m_FileCloseMenuItem = new System.Windows.Forms.MenuItem();
			this.miEdit = new System.Windows.Forms.MenuItem();
			this.miEditUndo = new System.Windows.Forms.MenuItem();
			this.miEditRedo = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.miCut = new System.Windows.Forms.MenuItem();
			this.miCopy = new System.Windows.Forms.MenuItem();
			this.miPaste = new System.Windows.Forms.MenuItem();
			this.miDelete = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.miFind = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.m_ViewForcesMenuItem = new System.Windows.Forms.MenuItem();
			this.m_ViewGlobalVariablesMenuItem = new System.Windows.Forms.MenuItem();
			this.m_ViewLS2100ControlMenuItem = new System.Windows.Forms.MenuItem();
			this.m_ViewTrendersMenuItem = new System.Windows.Forms.MenuItem();
			this.mnShowWatchWindows = new System.Windows.Forms.MenuItem();
			this.menuItem12 = new System.Windows.Forms.MenuItem();
			this.m_ViewFaultList = new System.Windows.Forms.MenuItem();
			this.m_ViewFaultHistory = new System.Windows.Forms.MenuItem();
			this.m_OverrideListMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem15 = new System.Windows.Forms.MenuItem();
			this.menuItem16 = new System.Windows.Forms.MenuItem();
			this.m_ChangeReportMenuItem = new System.Windows.Forms.MenuItem();
			this.m_CompareParametersReportMenuItem = new System.Windows.Forms.MenuItem();
			this.m_DeviceHardwareReport = new System.Windows.Forms.MenuItem();
			this.m_OverrideListReportMenuItem = new System.Windows.Forms.MenuItem();
			this.m_FaultListReportMenuItem = new System.Windows.Forms.MenuItem();
			this.m_FaultHistoryReportMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.mnReportVariables = new System.Windows.Forms.MenuItem();
			this.mnReportsVarConfig = new System.Windows.Forms.MenuItem();
			this.mnReportsBlockPin = new System.Windows.Forms.MenuItem();
			this.mnReportAlarms = new System.Windows.Forms.MenuItem();
			this.mnReportEvents = new System.Windows.Forms.MenuItem();
			this.mnReportNovRAM = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.m_ViewDiagnosticsMenuItem = new System.Windows.Forms.MenuItem();
			this.m_ViewAdvancedDiagnosticsMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem22 = new System.Windows.Forms.MenuItem();
			this.m_DeviceOnlineMenuItem = new System.Windows.Forms.MenuItem();
			this.m_BuildMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem25 = new System.Windows.Forms.MenuItem();
			this.m_InitSetupMenuItem = new System.Windows.Forms.MenuItem();
			this.m_DownloadFlashBootLoaderMenuItem = new System.Windows.Forms.MenuItem();
			this.m_DeviceDownloadItem = new System.Windows.Forms.MenuItem();
			this.m_UpdateDdrMenuItem = new System.Windows.Forms.MenuItem();
			this.m_ViewSetTimeMenuItem = new System.Windows.Forms.MenuItem();
			this.m_DeviceUploadMenuItem = new System.Windows.Forms.MenuItem();
			this.m_DeviceUploadItem = new System.Windows.Forms.MenuItem();
			this.m_PackVariableMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.m_DeviceAdminTotalizersMenuItem = new System.Windows.Forms.MenuItem();
			this.m_RestorePasswordProtection = new System.Windows.Forms.MenuItem();
			this.miOptions = new System.Windows.Forms.MenuItem();
			this.miOptionsSettings = new System.Windows.Forms.MenuItem();
			this.miHelp = new System.Windows.Forms.MenuItem();
			this.m_HelpContentsMenuItem = new System.Windows.Forms.MenuItem();
			this.m_MenuItemProductHelp = new System.Windows.Forms.MenuItem();
			this.m_MenuItemHelpAbout = new System.Windows.Forms.MenuItem();
			this.m_ToolBar = new System.Windows.Forms.ToolBar();
			this.m_Save = new System.Windows.Forms.ToolBarButton();
			this.separator1 = new System.Windows.Forms.ToolBarButton();
			this.m_PrintButton = new System.Windows.Forms.ToolBarButton();
			this.separator2 = new System.Windows.Forms.ToolBarButton();
			this.m_BackButton = new System.Windows.Forms.ToolBarButton();
			this.m_ForwardButton = new System.Windows.Forms.ToolBarButton();
			this.separator3 = new System.Windows.Forms.ToolBarButton();
			this.m_UndoButton = new System.Windows.Forms.ToolBarButton();
			this.m_RedoButton = new System.Windows.Forms.ToolBarButton();
			this.separator4 = new System.Windows.Forms.ToolBarButton();
			this.m_CutButton = new System.Windows.Forms.ToolBarButton();
			this.m_CopyButton = new System.Windows.Forms.ToolBarButton();
			this.m_PasteButton = new System.Windows.Forms.ToolBarButton();
			this.m_DeleteButton = new System.Windows.Forms.ToolBarButton();
			this.separator5 = new System.Windows.Forms.ToolBarButton();
			this.m_LS2100ControlButton = new System.Windows.Forms.ToolBarButton();
			this.separator9 = new System.Windows.Forms.ToolBarButton();
			this.m_FindButton = new System.Windows.Forms.ToolBarButton();
			this.m_WatchWindowButton = new System.Windows.Forms.ToolBarButton();
			this.m_TrenderButton = new System.Windows.Forms.ToolBarButton();
			this.separator6 = new System.Windows.Forms.ToolBarButton();
			this.m_BuildButton = new System.Windows.Forms.ToolBarButton();
			this.separator7 = new System.Windows.Forms.ToolBarButton();
			this.m_DownloadButton = new System.Windows.Forms.ToolBarButton();
			this.m_UpdateDdr = new System.Windows.Forms.ToolBarButton();
			this.separator8 = new System.Windows.Forms.ToolBarButton();
			this.m_DeviceOnlineButton = new System.Windows.Forms.ToolBarButton();
			this.m_ToolbarImageList = new System.Windows.Forms.ImageList(this.components);
			this.m_TabControl = new System.Windows.Forms.TabControl();
			this.m_GeneralTab = new System.Windows.Forms.TabPage();
			this.m_LS2100GeneralEditControl = new QuataTro.UI.LS2100.LS2100GeneralEditControl();
			this.m_SettingsTab = new System.Windows.Forms.TabPage();
			this.m_ParameterSettingsControl = new QuataTro.UI.Dsp.ParameterSettingsControl();
			this.m_DiagramsTab = new System.Windows.Forms.TabPage();
			this.m_Metaview = new QuataTro.Util.MetaView();
			this.m_SoftwareTab = new System.Windows.Forms.TabPage();
			this.m_DDRTab = new System.Windows.Forms.TabPage();
			this.m_DDREditControl = new QuataTro.UI.Controller.DdrEditControl();
			this.m_EgdTab = new System.Windows.Forms.TabPage();
			this.m_ProtocolEditControl = new QuataTro.UI.Protocol.ProtocolEditControl();
			this.m_ModbusSlaveTab = new System.Windows.Forms.TabPage();
			this.m_ModbusSlaveControl = new QuataTro.UI.ModbusSlaveUI.ModbusSlaveControl();
			this.m_CommandRouter = new QuataTro.DocumentView.CommandRouter();
			this.m_TabControl.SuspendLayout();
			this.m_GeneralTab.SuspendLayout();
			this.m_SettingsTab.SuspendLayout();
			this.m_DiagramsTab.SuspendLayout();
			this.m_DDRTab.SuspendLayout();
			this.m_EgdTab.SuspendLayout();
			this.m_ModbusSlaveTab.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.miFile,
																					  this.miEdit,
																					  this.menuItem2,
																					  this.menuItem22,
																					  this.miOptions,
																					  this.miHelp});
			// 
			// miFile
			// 
			this.m_CommandRouter.SetCmdTag(this.miFile, "");
			this.miFile.Index = 0;
			this.miFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				   this.m_SaveMenuItem,
																				   this.m_FileUpgradeMenuItem,
																				   this.m_CompareDevice,
																				   this.m_FileCloseMenuItem});
			this.miFile.Text = "File";
			// 
			// m_SaveMenuItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_SaveMenuItem, "FileSave");
			this.m_SaveMenuItem.Index = 0;
			this.m_SaveMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.m_SaveMenuItem.Text = "&Save";
			// 
			// m_FileUpgradeMenuItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_FileUpgradeMenuItem, "FileUpgrade");
			this.m_FileUpgradeMenuItem.Index = 1;
			this.m_FileUpgradeMenuItem.Text = "Upgrade";
			// 
			// m_CompareDevice
			// 
			this.m_CommandRouter.SetCmdTag(this.m_CompareDevice, "CompareDevice");
			this.m_CompareDevice.Index = 2;
			this.m_CompareDevice.Text = "Com&pare Devices...";
			// 
			// m_FileCloseMenuItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_FileCloseMenuItem, "FileClose");
			this.m_FileCloseMenuItem.Index = 3;
			this.m_FileCloseMenuItem.Text = "&Close";
			// 
			// miEdit
			// 
			this.m_CommandRouter.SetCmdTag(this.miEdit, "");
			this.miEdit.Index = 1;
			this.miEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				   this.miEditUndo,
																				   this.miEditRedo,
																				   this.menuItem5,
																				   this.miCut,
																				   this.miCopy,
																				   this.miPaste,
																				   this.miDelete,
																				   this.menuItem1,
																				   this.miFind});
			this.miEdit.Text = "Edit";
			// 
			// miEditUndo
			// 
			this.m_CommandRouter.SetCmdTag(this.miEditUndo, "EditUndo");
			this.miEditUndo.Index = 0;
			this.miEditUndo.Text = "Undo";
			// 
			// miEditRedo
			// 
			this.m_CommandRouter.SetCmdTag(this.miEditRedo, "EditRedo");
			this.miEditRedo.Index = 1;
			this.miEditRedo.Text = "Redo";
			// 
			// menuItem5
			// 
			this.m_CommandRouter.SetCmdTag(this.menuItem5, "");
			this.menuItem5.Index = 2;
			this.menuItem5.Text = "-";
			// 
			// miCut
			// 
			this.m_CommandRouter.SetCmdTag(this.miCut, "");
			this.miCut.Index = 3;
			this.miCut.Text = "Cut";
			// 
			// miCopy
			// 
			this.m_CommandRouter.SetCmdTag(this.miCopy, "");
			this.miCopy.Index = 4;
			this.miCopy.Text = "Copy";
			// 
			// miPaste
			// 
			this.m_CommandRouter.SetCmdTag(this.miPaste, "");
			this.miPaste.Index = 5;
			this.miPaste.Text = "Paste";
			// 
			// miDelete
			// 
			this.m_CommandRouter.SetCmdTag(this.miDelete, "");
			this.miDelete.Index = 6;
			this.miDelete.Text = "Delete";
			// 
			// menuItem1
			// 
			this.m_CommandRouter.SetCmdTag(this.menuItem1, "");
			this.menuItem1.Index = 7;
			this.menuItem1.Text = "-";
			// 
			// miFind
			// 
			this.m_CommandRouter.SetCmdTag(this.miFind, "EditFind");
			this.miFind.Index = 8;
			this.miFind.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
			this.miFind.Text = "&Find ...";
			// 
			// menuItem2
			// 
			this.m_CommandRouter.SetCmdTag(this.menuItem2, "");
			this.menuItem2.Index = 2;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem3,
																					  this.menuItem4,
																					  this.menuItem6,
																					  this.m_ViewForcesMenuItem,
																					  this.m_ViewGlobalVariablesMenuItem,
																					  this.m_ViewLS2100ControlMenuItem,
																					  this.m_ViewTrendersMenuItem,
																					  this.mnShowWatchWindows,
																					  this.menuItem12,
																					  this.m_ViewFaultList,
																					  this.m_ViewFaultHistory,
																					  this.m_OverrideListMenuItem,
																					  this.menuItem15,
																					  this.menuItem16,
																					  this.menuItem7});
			this.menuItem2.Text = "&View";
			// 
			// menuItem3
			// 
			this.m_CommandRouter.SetCmdTag(this.menuItem3, "GoBack");
			this.menuItem3.Index = 0;
			this.menuItem3.Shortcut = System.Windows.Forms.Shortcut.CtrlF3;
			this.menuItem3.Text = "Go Back";
			// 
			// menuItem4
			// 
			this.m_CommandRouter.SetCmdTag(this.menuItem4, "GoForward");
			this.menuItem4.Index = 1;
			this.menuItem4.Shortcut = System.Windows.Forms.Shortcut.CtrlF4;
			this.menuItem4.Text = "Go Forward";
			// 
			// menuItem6
			// 
			this.m_CommandRouter.SetCmdTag(this.menuItem6, "");
			this.menuItem6.Index = 2;
			this.menuItem6.Text = "-";
			// 
			// m_ViewForcesMenuItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_ViewForcesMenuItem, "ViewForces");
			this.m_ViewForcesMenuItem.Index = 3;
			this.m_ViewForcesMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftF;
			this.m_ViewForcesMenuItem.Text = "Forced Variables";
			// 
			// m_ViewGlobalVariablesMenuItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_ViewGlobalVariablesMenuItem, "ViewGlobalVars");
			this.m_ViewGlobalVariablesMenuItem.Index = 4;
			this.m_ViewGlobalVariablesMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlG;
			this.m_ViewGlobalVariablesMenuItem.Text = "Global Variables";
			// 
			// m_ViewLS2100ControlMenuItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_ViewLS2100ControlMenuItem, "ViewLS2100Control");
			this.m_ViewLS2100ControlMenuItem.Index = 5;
			this.m_ViewLS2100ControlMenuItem.Text = "LS2100 Control";
			// 
			// m_ViewTrendersMenuItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_ViewTrendersMenuItem, "ViewTrenders");
			this.m_ViewTrendersMenuItem.Index = 6;
			this.m_ViewTrendersMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlT;
			this.m_ViewTrendersMenuItem.Text = "Trenders";
			// 
			// mnShowWatchWindows
			// 
			this.m_CommandRouter.SetCmdTag(this.mnShowWatchWindows, "ViewWatches");
			this.mnShowWatchWindows.Index = 7;
			this.mnShowWatchWindows.Shortcut = System.Windows.Forms.Shortcut.CtrlW;
			this.mnShowWatchWindows.Text = "&Watch Windows";
			// 
			// menuItem12
			// 
			this.m_CommandRouter.SetCmdTag(this.menuItem12, "");
			this.menuItem12.Index = 8;
			this.menuItem12.Text = "-";
			// 
			// m_ViewFaultList
			// 
			this.m_CommandRouter.SetCmdTag(this.m_ViewFaultList, "ViewFaultList");
			this.m_ViewFaultList.Index = 9;
			this.m_ViewFaultList.Text = "Fault List";
			// 
			// m_ViewFaultHistory
			// 
			this.m_CommandRouter.SetCmdTag(this.m_ViewFaultHistory, "ViewFaultHistory");
			this.m_ViewFaultHistory.Index = 10;
			this.m_ViewFaultHistory.Text = "Fault History";
			// 
			// m_OverrideListMenuItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_OverrideListMenuItem, "ViewOverrideList");
			this.m_OverrideListMenuItem.Index = 11;
			this.m_OverrideListMenuItem.Text = "Override List";
			// 
			// menuItem15
			// 
			this.m_CommandRouter.SetCmdTag(this.menuItem15, "");
			this.menuItem15.Index = 12;
			this.menuItem15.Text = "-";
			// 
			// menuItem16
			// 
			this.m_CommandRouter.SetCmdTag(this.menuItem16, "");
			this.menuItem16.Index = 13;
			this.menuItem16.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.m_ChangeReportMenuItem,
																					   this.m_CompareParametersReportMenuItem,
																					   this.m_DeviceHardwareReport,
																					   this.m_OverrideListReportMenuItem,
																					   this.m_FaultListReportMenuItem,
																					   this.m_FaultHistoryReportMenuItem,
																					   this.menuItem8,
																					   this.mnReportsBlockPin,
																					   this.mnReportAlarms,
																					   this.mnReportEvents,
																					   this.mnReportNovRAM});
			this.menuItem16.Text = "&Reports";
			// 
			// m_ChangeReportMenuItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_ChangeReportMenuItem, "ChangeReport");
			this.m_ChangeReportMenuItem.Index = 0;
			this.m_ChangeReportMenuItem.Text = "Change History";
			// 
			// m_CompareParametersReportMenuItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_CompareParametersReportMenuItem, "CompareParametersReport");
			this.m_CompareParametersReportMenuItem.Index = 1;
			this.m_CompareParametersReportMenuItem.Text = "Compare Parameters to Device";
			// 
			// m_DeviceHardwareReport
			// 
			this.m_CommandRouter.SetCmdTag(this.m_DeviceHardwareReport, "DeviceHardwareReport");
			this.m_DeviceHardwareReport.Index = 2;
			this.m_DeviceHardwareReport.Text = "Device Version and Hardware Information";
			// 
			// m_OverrideListReportMenuItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_OverrideListReportMenuItem, "OverrideListReport");
			this.m_OverrideListReportMenuItem.Index = 3;
			this.m_OverrideListReportMenuItem.Text = "Override List";
			// 
			// m_FaultListReportMenuItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_FaultListReportMenuItem, "FaultListReport");
			this.m_FaultListReportMenuItem.Index = 4;
			this.m_FaultListReportMenuItem.Text = "Fault List";
			// 
			// m_FaultHistoryReportMenuItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_FaultHistoryReportMenuItem, "FaultHistoryReport");
			this.m_FaultHistoryReportMenuItem.Index = 5;
			this.m_FaultHistoryReportMenuItem.Text = "Fault History";
			// 
			// menuItem8
			// 
			this.m_CommandRouter.SetCmdTag(this.menuItem8, "");
			this.menuItem8.Index = 6;
			this.menuItem8.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mnReportVariables,
																					  this.mnReportsVarConfig});
			this.menuItem8.Text = "Variable";
			// 
			// mnReportVariables
			// 
			this.m_CommandRouter.SetCmdTag(this.mnReportVariables, "ReportGlobalVariable");
			this.mnReportVariables.Index = 0;
			this.mnReportVariables.Text = "Global";
			// 
			// mnReportsVarConfig
			// 
			this.m_CommandRouter.SetCmdTag(this.mnReportsVarConfig, "ReportVarConfig");
			this.mnReportsVarConfig.Index = 1;
			this.mnReportsVarConfig.Text = "Configuration";
			// 
			// mnReportsBlockPin
			// 
			this.m_CommandRouter.SetCmdTag(this.mnReportsBlockPin, "ReportBlockPin");
			this.mnReportsBlockPin.Index = 7;
			this.mnReportsBlockPin.Text = "Block Pin";
			// 
			// mnReportAlarms
			// 
			this.m_CommandRouter.SetCmdTag(this.mnReportAlarms, "ReportAlarm");
			this.mnReportAlarms.Index = 8;
			this.mnReportAlarms.Text = "Alarm";
			// 
			// mnReportEvents
			// 
			this.m_CommandRouter.SetCmdTag(this.mnReportEvents, "ReportEvent");
			this.mnReportEvents.Index = 9;
			this.mnReportEvents.Text = "Event";
			// 
			// mnReportNovRAM
			// 
			this.m_CommandRouter.SetCmdTag(this.mnReportNovRAM, "ReportNovRam");
			this.mnReportNovRAM.Index = 10;
			this.mnReportNovRAM.Text = "NovRAM";
			// 
			// menuItem7
			// 
			this.m_CommandRouter.SetCmdTag(this.menuItem7, "");
			this.menuItem7.Index = 14;
			this.menuItem7.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.m_ViewDiagnosticsMenuItem,
																					  this.m_ViewAdvancedDiagnosticsMenuItem});
			this.menuItem7.Text = "Diagnostics";
			// 
			// m_ViewDiagnosticsMenuItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_ViewDiagnosticsMenuItem, "ViewDiagnostics");
			this.m_ViewDiagnosticsMenuItem.Index = 0;
			this.m_ViewDiagnosticsMenuItem.Text = "Controller Diagnostics";
			// 
			// m_ViewAdvancedDiagnosticsMenuItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_ViewAdvancedDiagnosticsMenuItem, "ViewAdvancedDiagnostics");
			this.m_ViewAdvancedDiagnosticsMenuItem.Index = 1;
			this.m_ViewAdvancedDiagnosticsMenuItem.Text = "Controller Advanced Diagnostics";
			// 
			// menuItem22
			// 
			this.m_CommandRouter.SetCmdTag(this.menuItem22, "");
			this.menuItem22.Index = 3;
			this.menuItem22.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.m_DeviceOnlineMenuItem,
																					   this.m_BuildMenuItem,
																					   this.menuItem25,
																					   this.m_DeviceUploadMenuItem,
																					   this.m_DeviceUploadItem,
																					   this.m_PackVariableMenuItem,
																					   this.menuItem9,
																					   this.m_RestorePasswordProtection});
			this.menuItem22.Text = "&Device";
			// 
			// m_DeviceOnlineMenuItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_DeviceOnlineMenuItem, "DeviceOnline");
			this.m_DeviceOnlineMenuItem.Index = 0;
			this.m_DeviceOnlineMenuItem.Text = "Online";
			// 
			// m_BuildMenuItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_BuildMenuItem, "DeviceBuild");
			this.m_BuildMenuItem.Index = 1;
			this.m_BuildMenuItem.Text = "Build";
			// 
			// menuItem25
			// 
			this.m_CommandRouter.SetCmdTag(this.menuItem25, "");
			this.menuItem25.Index = 2;
			this.menuItem25.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.m_InitSetupMenuItem,
																					   this.m_DownloadFlashBootLoaderMenuItem,
																					   this.m_DeviceDownloadItem,
																					   this.m_UpdateDdrMenuItem,
																					   this.m_ViewSetTimeMenuItem});
			this.menuItem25.Text = "Download";
			// 
			// m_InitSetupMenuItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_InitSetupMenuItem, "DeviceInitSetup");
			this.m_InitSetupMenuItem.Index = 0;
			this.m_InitSetupMenuItem.Text = "Controller Initial Setup...";
			// 
			// m_DownloadFlashBootLoaderMenuItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_DownloadFlashBootLoaderMenuItem, "DownloadFlashBootLoader");
			this.m_DownloadFlashBootLoaderMenuItem.Index = 1;
			this.m_DownloadFlashBootLoaderMenuItem.Text = "Controller Flash Boot Loader...";
			// 
			// m_DeviceDownloadItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_DeviceDownloadItem, "DownloadDevice");
			this.m_DeviceDownloadItem.Index = 2;
			this.m_DeviceDownloadItem.Text = "Download Wizard...";
			// 
			// m_UpdateDdrMenuItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_UpdateDdrMenuItem, "UpdateDynamicDataRecorder");
			this.m_UpdateDdrMenuItem.Index = 3;
			this.m_UpdateDdrMenuItem.Text = "Update Dynamic Data Recorder";
			// 
			// m_ViewSetTimeMenuItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_ViewSetTimeMenuItem, "ViewSetTime");
			this.m_ViewSetTimeMenuItem.Index = 4;
			this.m_ViewSetTimeMenuItem.Text = "View/Set Time...";
			// 
			// m_DeviceUploadMenuItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_DeviceUploadMenuItem, "DeviceUpload");
			this.m_DeviceUploadMenuItem.Index = 3;
			this.m_DeviceUploadMenuItem.Text = "Upload...";
			// 
			// m_DeviceUploadItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_DeviceUploadItem, "UploadParameters");
			this.m_DeviceUploadItem.Index = 4;
			this.m_DeviceUploadItem.Text = "Upload Parameter Values from Device";
			// 
			// m_PackVariableMenuItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_PackVariableMenuItem, "PackVariables");
			this.m_PackVariableMenuItem.Index = 5;
			this.m_PackVariableMenuItem.Text = "Compress Variables";
			// 
			// menuItem9
			// 
			this.m_CommandRouter.SetCmdTag(this.menuItem9, "");
			this.menuItem9.Index = 6;
			this.menuItem9.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.m_DeviceAdminTotalizersMenuItem});
			this.menuItem9.Text = "Administer";
			// 
			// m_DeviceAdminTotalizersMenuItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_DeviceAdminTotalizersMenuItem, "DeviceAdminTotalizers");
			this.m_DeviceAdminTotalizersMenuItem.Index = 0;
			this.m_DeviceAdminTotalizersMenuItem.Text = "Totalizers";
			// 
			// m_RestorePasswordProtection
			// 
			this.m_CommandRouter.SetCmdTag(this.m_RestorePasswordProtection, "RestorePasswordProtection");
			this.m_RestorePasswordProtection.Index = 7;
			this.m_RestorePasswordProtection.Text = "&Restore Password Protection";
			// 
			// miOptions
			// 
			this.m_CommandRouter.SetCmdTag(this.miOptions, "");
			this.miOptions.Index = 4;
			this.miOptions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.miOptionsSettings});
			this.miOptions.Text = "Options";
			// 
			// miOptionsSettings
			// 
			this.m_CommandRouter.SetCmdTag(this.miOptionsSettings, "OptionsSettings");
			this.miOptionsSettings.Index = 0;
			this.miOptionsSettings.Text = "Settings";
			// 
			// miHelp
			// 
			this.m_CommandRouter.SetCmdTag(this.miHelp, "");
			this.miHelp.Index = 5;
			this.miHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				   this.m_HelpContentsMenuItem,
																				   this.m_MenuItemProductHelp,
																				   this.m_MenuItemHelpAbout});
			this.miHelp.Text = "Help";
			// 
			// m_HelpContentsMenuItem
			// 
			this.m_CommandRouter.SetCmdTag(this.m_HelpContentsMenuItem, "HelpContents");
			this.m_HelpContentsMenuItem.Index = 0;
			this.m_HelpContentsMenuItem.Text = "&Contents";
			// 
			// m_MenuItemProductHelp
			// 
			this.m_CommandRouter.SetCmdTag(this.m_MenuItemProductHelp, "ProductHelp");
			this.m_MenuItemProductHelp.Index = 1;
			this.m_MenuItemProductHelp.Text = "&Product Help";
			// 
			// m_MenuItemHelpAbout
			// 
			this.m_CommandRouter.SetCmdTag(this.m_MenuItemHelpAbout, "HelpAbout");
			this.m_MenuItemHelpAbout.Index = 2;
			this.m_MenuItemHelpAbout.Text = "&About";
			// 
			// m_ToolBar
			// 
			this.m_ToolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						 this.m_Save,
																						 this.separator1,
																						 this.m_PrintButton,
																						 this.separator2,
																						 this.m_BackButton,
																						 this.m_ForwardButton,
																						 this.separator3,
																						 this.m_UndoButton,
																						 this.m_RedoButton,
																						 this.separator4,
																						 this.m_CutButton,
																						 this.m_CopyButton,
																						 this.m_PasteButton,
																						 this.m_DeleteButton,
																						 this.separator5,
																						 this.m_LS2100ControlButton,
																						 this.separator9,
																						 this.m_FindButton,
																						 this.m_WatchWindowButton,
																						 this.m_TrenderButton,
																						 this.separator6,
																						 this.m_BuildButton,
																						 this.separator7,
																						 this.m_DownloadButton,
																						 this.m_UpdateDdr,
																						 this.separator8,
																						 this.m_DeviceOnlineButton});
			this.m_ToolBar.ButtonSize = new System.Drawing.Size(23, 22);
			this.m_CommandRouter.SetCmdTag(this.m_ToolBar, "");
			this.m_ToolBar.DropDownArrows = true;
			this.m_ToolBar.ImageList = this.m_ToolbarImageList;
			this.m_ToolBar.Location = new System.Drawing.Point(0, 0);
			this.m_ToolBar.Name = "m_ToolBar";
			this.m_ToolBar.ShowToolTips = true;
			this.m_ToolBar.Size = new System.Drawing.Size(767, 28);
			this.m_ToolBar.TabIndex = 3;
			// 
			// m_Save
			// 
			this.m_CommandRouter.SetCmdTag(this.m_Save, "FileSave");
			this.m_Save.ImageIndex = 0;
			this.m_Save.Name = "m_Save";
			this.m_Save.ToolTipText = "Save configuration (Ctrl+S)";
			// 
			// separator1
			// 
			this.m_CommandRouter.SetCmdTag(this.separator1, "");
			this.separator1.Name = "separator1";
			this.separator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// m_PrintButton
			// 
			this.m_CommandRouter.SetCmdTag(this.m_PrintButton, "FilePrint");
			this.m_PrintButton.ImageIndex = 1;
			this.m_PrintButton.Name = "m_PrintButton";
			this.m_PrintButton.ToolTipText = "Print (Ctrl+P)";
			// 
			// separator2
			// 
			this.m_CommandRouter.SetCmdTag(this.separator2, "");
			this.separator2.Name = "separator2";
			this.separator2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// m_BackButton
			// 
			this.m_CommandRouter.SetCmdTag(this.m_BackButton, "GoBack");
			this.m_BackButton.ImageIndex = 2;
			this.m_BackButton.Name = "m_BackButton";
			this.m_BackButton.ToolTipText = "Navigate Back (Ctrl+F3)";
			// 
			// m_ForwardButton
			// 
			this.m_CommandRouter.SetCmdTag(this.m_ForwardButton, "GoForward");
			this.m_ForwardButton.ImageIndex = 3;
			this.m_ForwardButton.Name = "m_ForwardButton";
			this.m_ForwardButton.ToolTipText = "Navigate Forward (Ctrl+F4)";
			// 
			// separator3
			// 
			this.m_CommandRouter.SetCmdTag(this.separator3, "");
			this.separator3.Name = "separator3";
			this.separator3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// m_UndoButton
			// 
			this.m_CommandRouter.SetCmdTag(this.m_UndoButton, "EditUndo");
			this.m_UndoButton.ImageIndex = 4;
			this.m_UndoButton.Name = "m_UndoButton";
			this.m_UndoButton.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.m_UndoButton.ToolTipText = "Undo (Ctrl+Z)";
			// 
			// m_RedoButton
			// 
			this.m_CommandRouter.SetCmdTag(this.m_RedoButton, "EditRedo");
			this.m_RedoButton.ImageIndex = 5;
			this.m_RedoButton.Name = "m_RedoButton";
			this.m_RedoButton.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
			this.m_RedoButton.ToolTipText = "Redo (Ctrl+Y)";
			// 
			// separator4
			// 
			this.m_CommandRouter.SetCmdTag(this.separator4, "");
			this.separator4.Name = "separator4";
			this.separator4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// m_CutButton
			// 
			this.m_CommandRouter.SetCmdTag(this.m_CutButton, "EditCut");
			this.m_CutButton.ImageIndex = 6;
			this.m_CutButton.Name = "m_CutButton";
			this.m_CutButton.ToolTipText = "Cut (Ctrl+X)";
			// 
			// m_CopyButton
			// 
			this.m_CommandRouter.SetCmdTag(this.m_CopyButton, "EditCopy");
			this.m_CopyButton.ImageIndex = 7;
			this.m_CopyButton.Name = "m_CopyButton";
			this.m_CopyButton.ToolTipText = "Copy (Ctrl+C)";
			// 
			// m_PasteButton
			// 
			this.m_CommandRouter.SetCmdTag(this.m_PasteButton, "EditPaste");
			this.m_PasteButton.ImageIndex = 8;
			this.m_PasteButton.Name = "m_PasteButton";
			this.m_PasteButton.ToolTipText = "Paste (Ctrl+V)";
			// 
			// m_DeleteButton
			// 
			this.m_CommandRouter.SetCmdTag(this.m_DeleteButton, "EditDelete");
			this.m_DeleteButton.ImageIndex = 9;
			this.m_DeleteButton.Name = "m_DeleteButton";
			this.m_DeleteButton.ToolTipText = "Delete (Del)";
			// 
			// separator5
			// 
			this.m_CommandRouter.SetCmdTag(this.separator5, "");
			this.separator5.Name = "separator5";
			this.separator5.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// m_LS2100ControlButton
			// 
			this.m_CommandRouter.SetCmdTag(this.m_LS2100ControlButton, "ViewLS2100Control");
			this.m_LS2100ControlButton.ImageIndex = 17;
			this.m_LS2100ControlButton.Name = "m_LS2100ControlButton";
			// 
			// separator9
			// 
			this.m_CommandRouter.SetCmdTag(this.separator9, "");
			this.separator9.Name = "separator9";
			this.separator9.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// m_FindButton
			// 
			this.m_CommandRouter.SetCmdTag(this.m_FindButton, "EditFind");
			this.m_FindButton.ImageIndex = 12;
			this.m_FindButton.Name = "m_FindButton";
			this.m_FindButton.ToolTipText = "Find (Ctrl+F)";
			// 
			// m_WatchWindowButton
			// 
			this.m_CommandRouter.SetCmdTag(this.m_WatchWindowButton, "ViewWatches");
			this.m_WatchWindowButton.ImageIndex = 13;
			this.m_WatchWindowButton.Name = "m_WatchWindowButton";
			// 
			// m_TrenderButton
			// 
			this.m_CommandRouter.SetCmdTag(this.m_TrenderButton, "ViewTrenders");
			this.m_TrenderButton.ImageIndex = 14;
			this.m_TrenderButton.Name = "m_TrenderButton";
			// 
			// separator6
			// 
			this.m_CommandRouter.SetCmdTag(this.separator6, "");
			this.separator6.Name = "separator6";
			this.separator6.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// m_BuildButton
			// 
			this.m_CommandRouter.SetCmdTag(this.m_BuildButton, "DeviceBuild");
			this.m_BuildButton.ImageIndex = 10;
			this.m_BuildButton.Name = "m_BuildButton";
			this.m_BuildButton.ToolTipText = "Build Configuration (Ctrl+B)";
			// 
			// separator7
			// 
			this.m_CommandRouter.SetCmdTag(this.separator7, "");
			this.separator7.Name = "separator7";
			this.separator7.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// m_DownloadButton
			// 
			this.m_CommandRouter.SetCmdTag(this.m_DownloadButton, "DownloadDevice");
			this.m_DownloadButton.ImageIndex = 15;
			this.m_DownloadButton.Name = "m_DownloadButton";
			this.m_DownloadButton.ToolTipText = "Download Application Code";
			// 
			// m_UpdateDdr
			// 
			this.m_CommandRouter.SetCmdTag(this.m_UpdateDdr, "UpdateDynamicDataRecorder");
			this.m_UpdateDdr.ImageIndex = 16;
			this.m_UpdateDdr.Name = "m_UpdateDdr";
			this.m_UpdateDdr.ToolTipText = "Update Dynamic Data Recorder";
			// 
			// separator8
			// 
			this.m_CommandRouter.SetCmdTag(this.separator8, "");
			this.separator8.Name = "separator8";
			this.separator8.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// m_DeviceOnlineButton
			// 
			this.m_CommandRouter.SetCmdTag(this.m_DeviceOnlineButton, "DeviceOnline");
			this.m_DeviceOnlineButton.ImageIndex = 11;
			this.m_DeviceOnlineButton.Name = "m_DeviceOnlineButton";
			this.m_DeviceOnlineButton.ToolTipText = "Go On/Offline";
			// 
			// m_ToolbarImageList
			// 
			this.m_ToolbarImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_ToolbarImageList.ImageStream")));
			this.m_ToolbarImageList.TransparentColor = System.Drawing.SystemColors.Control;
			this.m_ToolbarImageList.Images.SetKeyName(0, "");
			this.m_ToolbarImageList.Images.SetKeyName(1, "");
			this.m_ToolbarImageList.Images.SetKeyName(2, "");
			this.m_ToolbarImageList.Images.SetKeyName(3, "");
			this.m_ToolbarImageList.Images.SetKeyName(4, "");
			this.m_ToolbarImageList.Images.SetKeyName(5, "");
			this.m_ToolbarImageList.Images.SetKeyName(6, "");
			this.m_ToolbarImageList.Images.SetKeyName(7, "");
			this.m_ToolbarImageList.Images.SetKeyName(8, "");
			this.m_ToolbarImageList.Images.SetKeyName(9, "");
			this.m_ToolbarImageList.Images.SetKeyName(10, "");
			this.m_ToolbarImageList.Images.SetKeyName(11, "");
			this.m_ToolbarImageList.Images.SetKeyName(12, "");
			this.m_ToolbarImageList.Images.SetKeyName(13, "");
			this.m_ToolbarImageList.Images.SetKeyName(14, "");
			this.m_ToolbarImageList.Images.SetKeyName(15, "");
			this.m_ToolbarImageList.Images.SetKeyName(16, "");
			this.m_ToolbarImageList.Images.SetKeyName(17, "");
			// 
			// m_TabControl
			// 
			this.m_TabControl.Controls.Add(this.m_GeneralTab);
			this.m_TabControl.Controls.Add(this.m_SettingsTab);
			this.m_TabControl.Controls.Add(this.m_DiagramsTab);
			this.m_TabControl.Controls.Add(this.m_SoftwareTab);
			this.m_TabControl.Controls.Add(this.m_DDRTab);
			this.m_TabControl.Controls.Add(this.m_EgdTab);
			this.m_TabControl.Controls.Add(this.m_ModbusSlaveTab);
			this.m_TabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_TabControl.Location = new System.Drawing.Point(0, 28);
			this.m_TabControl.Name = "m_TabControl";
			this.m_TabControl.SelectedIndex = 0;
			this.m_TabControl.Size = new System.Drawing.Size(767, 375);
			this.m_TabControl.TabIndex = 4;
			this.m_TabControl.SelectedIndexChanged += new System.EventHandler(this.m_TabControl_SelectedIndexChanged);
			// 
			// m_GeneralTab
			// 
			this.m_GeneralTab.Controls.Add(this.m_LS2100GeneralEditControl);
			this.m_GeneralTab.Location = new System.Drawing.Point(4, 22);
			this.m_GeneralTab.Name = "m_GeneralTab";
			this.m_GeneralTab.Size = new System.Drawing.Size(759, 349);
			this.m_GeneralTab.TabIndex = 0;
			this.m_GeneralTab.Text = "General";
			// 
			// m_LS2100GeneralEditControl
			// 
			this.m_LS2100GeneralEditControl.DetailView = null;
			this.m_LS2100GeneralEditControl.Device = null;
			this.m_LS2100GeneralEditControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_LS2100GeneralEditControl.Document = null;
			this.m_LS2100GeneralEditControl.Location = new System.Drawing.Point(0, 0);
			this.m_LS2100GeneralEditControl.Name = "m_LS2100GeneralEditControl";
			this.m_LS2100GeneralEditControl.Size = new System.Drawing.Size(759, 349);
			this.m_LS2100GeneralEditControl.TabIndex = 0;
			// 
			// m_SettingsTab
			// 
			this.m_SettingsTab.Controls.Add(this.m_ParameterSettingsControl);
			this.m_SettingsTab.Location = new System.Drawing.Point(4, 22);
			this.m_SettingsTab.Name = "m_SettingsTab";
			this.m_SettingsTab.Size = new System.Drawing.Size(759, 349);
			this.m_SettingsTab.TabIndex = 2;
			this.m_SettingsTab.Text = "Settings";
			// 
			// m_ParameterSettingsControl
			// 
			this.m_ParameterSettingsControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_ParameterSettingsControl.Document = null;
			this.m_ParameterSettingsControl.Location = new System.Drawing.Point(0, 0);
			this.m_ParameterSettingsControl.Name = "m_ParameterSettingsControl";
			this.m_ParameterSettingsControl.Size = new System.Drawing.Size(759, 349);
			this.m_ParameterSettingsControl.TabIndex = 0;
			// 
			// m_DiagramsTab
			// 
			this.m_DiagramsTab.Controls.Add(this.m_Metaview);
			this.m_DiagramsTab.Location = new System.Drawing.Point(4, 22);
			this.m_DiagramsTab.Name = "m_DiagramsTab";
			this.m_DiagramsTab.Size = new System.Drawing.Size(759, 349);
			this.m_DiagramsTab.TabIndex = 1;
			this.m_DiagramsTab.Text = "Diagrams";
			// 
			// m_Metaview
			// 
			this.m_Metaview.BaseFilePath = "";
			this.m_Metaview.Context = null;
			this.m_Metaview.Device = null;
			this.m_Metaview.DiagramHost = null;
			this.m_Metaview.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_Metaview.Document = null;
			this.m_Metaview.HasNavigation = false;
			this.m_Metaview.Host = null;
			this.m_Metaview.Location = new System.Drawing.Point(0, 0);
			this.m_Metaview.Name = "m_Metaview";
			this.m_Metaview.ParentVector = null;
			this.m_Metaview.ShowDebugToolbar = false;
			this.m_Metaview.ShowHistoryToolbar = false;
			this.m_Metaview.ShowThreadToolbar = false;
			this.m_Metaview.ShowToolbar = true;
			this.m_Metaview.Size = new System.Drawing.Size(759, 349);
			this.m_Metaview.TabIndex = 1;
			this.m_Metaview.Load += new System.EventHandler(this.m_Metaview_Load);
			this.m_Metaview.OpenDiagram += new QuataTro.Util.MetaViewNavigate(this.m_Metaview_OpenDiagram);
			// 
			// m_SoftwareTab
			// 
			this.m_SoftwareTab.Location = new System.Drawing.Point(4, 22);
			this.m_SoftwareTab.Name = "m_SoftwareTab";
			this.m_SoftwareTab.Size = new System.Drawing.Size(759, 349);
			this.m_SoftwareTab.TabIndex = 3;
			this.m_SoftwareTab.Text = "Software";
			// 
			// m_DDRTab
			// 
			this.m_DDRTab.Controls.Add(this.m_DDREditControl);
			this.m_DDRTab.Location = new System.Drawing.Point(4, 22);
			this.m_DDRTab.Name = "m_DDRTab";
			this.m_DDRTab.Size = new System.Drawing.Size(759, 349);
			this.m_DDRTab.TabIndex = 6;
			this.m_DDRTab.Text = "Dynamic Data Recorders";
			// 
			// m_DDREditControl
			// 
			this.m_DDREditControl.DdrList = null;
			this.m_DDREditControl.Device = null;
			this.m_DDREditControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_DDREditControl.Document = null;
			this.m_DDREditControl.Location = new System.Drawing.Point(0, 0);
			this.m_DDREditControl.Name = "m_DDREditControl";
			this.m_DDREditControl.Size = new System.Drawing.Size(759, 349);
			this.m_DDREditControl.TabIndex = 0;
			// 
			// m_EgdTab
			// 
			this.m_EgdTab.Controls.Add(this.m_ProtocolEditControl);
			this.m_EgdTab.Location = new System.Drawing.Point(4, 22);
			this.m_EgdTab.Name = "m_EgdTab";
			this.m_EgdTab.Size = new System.Drawing.Size(759, 349);
			this.m_EgdTab.TabIndex = 4;
			this.m_EgdTab.Text = "Egd";
			// 
			// m_ProtocolEditControl
			// 
			this.m_ProtocolEditControl.DetailView = null;
			this.m_ProtocolEditControl.Device = null;
			this.m_ProtocolEditControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_ProtocolEditControl.Document = null;
			this.m_ProtocolEditControl.ListView = null;
			this.m_ProtocolEditControl.Location = new System.Drawing.Point(0, 0);
			this.m_ProtocolEditControl.Name = "m_ProtocolEditControl";
			this.m_ProtocolEditControl.PanelSplitter = null;
			this.m_ProtocolEditControl.Size = new System.Drawing.Size(759, 349);
			this.m_ProtocolEditControl.TabIndex = 0;
			this.m_ProtocolEditControl.UndefDetailView = null;
			this.m_ProtocolEditControl.UseTabControlDetailView = true;
			this.m_ProtocolEditControl.Workspace = null;
			// 
			// m_ModbusSlaveTab
			// 
			this.m_ModbusSlaveTab.Controls.Add(this.m_ModbusSlaveControl);
			this.m_ModbusSlaveTab.Location = new System.Drawing.Point(4, 22);
			this.m_ModbusSlaveTab.Name = "m_ModbusSlaveTab";
			this.m_ModbusSlaveTab.Size = new System.Drawing.Size(759, 349);
			this.m_ModbusSlaveTab.TabIndex = 5;
			this.m_ModbusSlaveTab.Text = "Modbus Slave";
			// 
			// m_ModbusSlaveControl
			// 
			this.m_ModbusSlaveControl.Device = null;
			this.m_ModbusSlaveControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_ModbusSlaveControl.Document = null;
			this.m_ModbusSlaveControl.Location = new System.Drawing.Point(0, 0);
			this.m_ModbusSlaveControl.Name = "m_ModbusSlaveControl";
			this.m_ModbusSlaveControl.Size = new System.Drawing.Size(759, 349);
			this.m_ModbusSlaveControl.TabIndex = 0;
			// 
			// m_CommandRouter
			// 
			this.m_CommandRouter.Host = null;
			this.m_CommandRouter.UpdateInvisibleItems = false;
			// 
			// LS2100FrameWnd
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(767, 553);
			this.Controls.Add(this.m_TabControl);
			this.Controls.Add(this.m_ToolBar);
			this.Cursor = System.Windows.Forms.Cursors.Default;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "LS2100FrameWnd";
			this.Text = "LS2100FrameWnd";
			this.Controls.SetChildIndex(this.m_ToolBar, 0);
			this.Controls.SetChildIndex(this.m_TabControl, 0);
			this.m_TabControl.ResumeLayout(false);
			this.m_GeneralTab.ResumeLayout(false);
			this.m_SettingsTab.ResumeLayout(false);
			this.m_DiagramsTab.ResumeLayout(false);
			this.m_DDRTab.ResumeLayout(false);
			this.m_EgdTab.ResumeLayout(false);
			this.m_ModbusSlaveTab.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		#region HowToGuides handling

		/// <summary>
		/// The help file root is the device type's ToString() plus "_Editor", so a device type
		/// named X gives "X_Editor". The getter reads Device, so it needs a loaded device.
		/// </summary>
		public override String HelpFileRootName
		{
			get
			{
				String sName = Device.DeviceType.ToString();
				sName += "_Editor";
				return sName;
			}
		}

		#endregion
		#region General Services
		/// <summary>
		/// Narrows the inherited Device to ILS2100Device with an as-cast, so a stored device of
		/// another type reads back as null instead of throwing. The setter stores the value into
		/// the base property unchanged.
		/// </summary>
		public new ILS2100Device Device {
			get { return base.Device as ILS2100Device; }
			set { base.Device = value; }
		}

		/// <summary>
		/// Resolves one locator segment below this device. When level is the last index, the
		/// locator points at the device itself and the General tab takes it. Otherwise the next
		/// segment's type name selects the tab and control that handles the rest of the path. For
		/// example, with Count 3 and level 1, the segment at index 2 is inspected; "DspParameter"
		/// there selects the Settings tab and calls NavigateTo with level 2.
		/// </summary>
		public override bool NavigateToPhase2(Locator loc, int level) {
			if (level == loc.Count - 1) {
				m_TabControl.SelectedTab = m_GeneralTab;
				// The General control is handed the device's own Location rather than loc, because
				// loc ends at this device.
				return m_LS2100GeneralEditControl.NavigateTo(Device.Location, level);
			}
			// The segment at level + 1 is the child to navigate into. Its instance name is read
			// here but the switch uses only the type name.
			string typeName = loc.IDTypeName(level + 1);
			string instName = loc.IDInstanceName(level + 1);

			switch (typeName) {
			case "DspParameter":
			case "DspVariable":
			case "DspCommand":
				m_TabControl.SelectedTab = m_SettingsTab;
				// ++level moves past the matched segment before the control resolves what remains.
				// The DspParameter, DspVariable and DspCommand types all go to the same settings
				// control.
				return m_ParameterSettingsControl.NavigateTo(loc, ++level);
			case "DDRs":
				m_TabControl.SelectedTab = m_DDRTab;
				return ((BaseEditControl)m_DDREditControl).NavigateTo(loc, ++level);
			case "Program":
				m_TabControl.SelectedTab = m_SoftwareTab;
				return m_SoftwareControl.NavigateTo(loc, ++level);
			case "ModbusSlave":
				m_TabControl.SelectedTab = m_ModbusSlaveTab;
				return ((BaseEditControl)m_ModbusSlaveControl).NavigateTo(loc, ++level);
			case "Metaview":
				m_TabControl.SelectedTab = m_DiagramsTab;
				return m_Metaview.NavigateTo(loc, ++level);
			default :
				// An unknown child type leaves the selected tab unchanged and reports that
				// navigation failed.
				return false;
			}
		}

		/// <summary>
		/// Reading this property has a side effect. When the base allows closing and the DSP
		/// command connection is open, the getter disconnects it and then returns true, so callers
		/// should read it only when they mean to close. When the base refuses, the getter returns
		/// false and leaves the connection untouched.
		/// </summary>
		public override bool CanClose 
		{
			get
			{
				if(base.CanClose)
				{
					if(Device != null && Device.DspCommandConnection != null &&
						Device.DspCommandConnection.IsConnected)
					{
						Device.DspCommandConnection.Disconnect();
					}
					return true;
				}
				return false;
			}
		}
		#endregion
		#region Command Routing
		/// <summary>
		/// Exposes the router so that other code can reach the same command table this window
		/// registered.
		/// </summary>
		public CommandRouter CommandRouter {
			get { return m_CommandRouter; }
		}

		/// <summary>
		/// Registers one handler per command key. These key strings must match the tags given to
		/// menu items and buttons in InitializeComponent exactly, or the item is not tied to these
		/// handlers. A second argument of null means no update handler is registered for that key
		/// here, so its enabled state is not computed in this method. The same handler serves both
		/// the menu item and the toolbar button that share a tag, such as FileSave and DeviceBuild.
		/// </summary>
		public void InitializeRouting() {
			m_CommandRouter.Host = this;
			// OnExecuted gets a callback after each routed command runs; its handler is inherited.
			m_CommandRouter.OnExecuted += new CommandRouter.ExecuteHandler(OnCommandExecuted);
			m_CommandRouter.AddHandler("FileSave", new UICommand.ExecuteHandler(OnFileSave), new UICommand.UpdateHandler(OnUpdateFileSave));
			m_CommandRouter.AddHandler("FileClose", new UICommand.ExecuteHandler(OnFileClose), null);
			m_CommandRouter.AddHandler("GoBack", new UICommand.ExecuteHandler(OnGoBack), new UICommand.UpdateHandler(OnUpdateGoBack));
			m_CommandRouter.AddHandler("GoForward", new UICommand.ExecuteHandler(OnGoForward), new UICommand.UpdateHandler(OnUpdateGoForward));
			m_CommandRouter.AddHandler("EditUndo", new UICommand.ExecuteHandler(OnEditUndo), new UICommand.UpdateHandler(OnUpdateEditUndo));
			m_CommandRouter.AddHandler("EditRedo", new UICommand.ExecuteHandler(OnEditRedo), new UICommand.UpdateHandler(OnUpdateEditRedo));
			m_CommandRouter.AddHandler("EditFind", new UICommand.ExecuteHandler(OnEditFind), null);
			m_CommandRouter.AddHandler("OptionsSettings", new UICommand.ExecuteHandler(OnOptionsSettings), null); 
			m_CommandRouter.AddHandler("FileUpgrade", new UICommand.ExecuteHandler(OnFileUpgrade), null);
			m_CommandRouter.AddHandler("ViewForces", new UICommand.ExecuteHandler(OnViewForces), null);
			m_CommandRouter.AddHandler("ViewGlobalVars", new UICommand.ExecuteHandler(OnViewGlobalVars), null);
			m_CommandRouter.AddHandler("ViewWatches", new UICommand.ExecuteHandler(OnViewWatches), null);
			m_CommandRouter.AddHandler("ViewTrenders", new UICommand.ExecuteHandler(OnViewTrenders), null);
			// DeviceOnline, GoBack, GoForward, EditUndo, EditRedo, FileSave,
			// ViewAdvancedDiagnostics, DeviceUpload and DeviceAdminTotalizers are the keys that
			// have update handlers, which set Enabled or Checked from current state.
			m_CommandRouter.AddHandler("DeviceOnline", new UICommand.ExecuteHandler(OnDeviceOnline), new UICommand.UpdateHandler(OnUpdateDeviceOnline));
			m_CommandRouter.AddHandler("HelpContents", new UICommand.ExecuteHandler(OnHelpContents), null);
			m_CommandRouter.AddHandler("ProductHelp", new UICommand.ExecuteHandler(OnProductHelp), null);
			m_CommandRouter.AddHandler("HelpAbout", new UICommand.ExecuteHandler(OnHelpAbout), null);
			m_CommandRouter.AddHandler("DeviceInitSetup", new UICommand.ExecuteHandler(OnDeviceInitSetup), null);
			m_CommandRouter.AddHandler("DownloadFlashBootLoader", new UICommand.ExecuteHandler(OnDeviceDownloadFlashBootLoader), null);
			m_CommandRouter.AddHandler("DownloadDevice", new UICommand.ExecuteHandler(OnDownloadDevice), null);
			m_CommandRouter.AddHandler("ViewSetTime", new UICommand.ExecuteHandler(OnViewSetTime), null);
			m_CommandRouter.AddHandler("UpdateDynamicDataRecorder", new UICommand.ExecuteHandler(OnUpdateDynamicDataRecorder), null);
			m_CommandRouter.AddHandler("DeviceBuild", new UICommand.ExecuteHandler(OnDeviceBuild), null);
			m_CommandRouter.AddHandler("UploadParameters", new UICommand.ExecuteHandler(OnUploadParametersFromDevice), null);
			m_CommandRouter.AddHandler("CompareDevice", new UICommand.ExecuteHandler(OnCompareDevice), null);
			m_CommandRouter.AddHandler("ViewLS2100Control", new UICommand.ExecuteHandler(OnViewLS2100Control), null);
			m_CommandRouter.AddHandler("ViewFaultList", new UICommand.ExecuteHandler(OnViewFaultList), null);
			m_CommandRouter.AddHandler("ViewFaultHistory", new UICommand.ExecuteHandler(OnViewFaultHistory), null);
			m_CommandRouter.AddHandler("ViewOverrideList", new UICommand.ExecuteHandler(OnViewOverrideList), null);
			m_CommandRouter.AddHandler("ChangeReport", new UICommand.ExecuteHandler(OnChangeReport), null);
			m_CommandRouter.AddHandler("CompareParametersReport", new UICommand.ExecuteHandler(OnCompareParametersReport), null);
			m_CommandRouter.AddHandler("ViewDiagnostics", new UICommand.ExecuteHandler(OnViewDiagnostics), null);
			m_CommandRouter.AddHandler("ViewAdvancedDiagnostics", new UICommand.ExecuteHandler(OnViewAdvancedDiagnostics), new UICommand.UpdateHandler(OnUpdateViewAdvancedDiagnostics));
			m_CommandRouter.AddHandler("FaultListReport", new UICommand.ExecuteHandler(OnFaultListReport), null);
			m_CommandRouter.AddHandler("FaultHistoryReport", new UICommand.ExecuteHandler(OnFaultHistoryReport), null);
			m_CommandRouter.AddHandler("OverrideListReport", new UICommand.ExecuteHandler(OnOverrideListReport), null);
			m_CommandRouter.AddHandler("DeviceHardwareReport", new UICommand.ExecuteHandler(OnDeviceHardwareReport), null);
			m_CommandRouter.AddHandler("ReportGlobalVariable", new UICommand.ExecuteHandler(OnReportGlobalVariable), null);
			m_CommandRouter.AddHandler("ReportVarConfig", new UICommand.ExecuteHandler(OnReportVariableConfiguration), null);
			m_CommandRouter.AddHandler("ReportAlarm", new UICommand.ExecuteHandler(OnReportAlarm), null);
			m_CommandRouter.AddHandler("ReportBlockPin", new UICommand.ExecuteHandler(OnReportBlockPin), null);
			m_CommandRouter.AddHandler("ReportEvent", new UICommand.ExecuteHandler(OnReportEvent), null);
			m_CommandRouter.AddHandler("ReportNovRam", new UICommand.ExecuteHandler(OnReportNovRam), null);
			m_CommandRouter.AddHandler("DeviceUpload", new UICommand.ExecuteHandler(OnDeviceUpload), new UICommand.UpdateHandler(OnUpdateDeviceUpload));
			m_CommandRouter.AddHandler("DeviceAdminTotalizers", new UICommand.ExecuteHandler(OnDeviceAdminTotalizers), new UICommand.UpdateHandler(OnUpdateDeviceAdminTotalizers));
			m_CommandRouter.AddHandler("RestorePasswordProtection", new UICommand.ExecuteHandler(OnRestorePasswordProtection), null);
		}

		/// <summary>
		/// Disposes the router reached through the public CommandRouter property, which returns
		/// m_CommandRouter.
		/// </summary>
		public void UninitializeRouting() {
			if (CommandRouter != null) {
				CommandRouter.Dispose();
			}
		}

		/// <summary>
		/// Position 0 is the newest history entry, and going back moves toward higher positions.
		/// With HistoryCount 3, positions 0 and 1 can go back and position 2 cannot. With one
		/// entry, nothing can go back.
		/// </summary>
		public bool CanGoBack 
		{
			get { return HistoryPosition < HistoryCount - 1 && HistoryCount > 1;}
		}
		/// <summary>
		/// Going forward means moving toward position 0, so this is possible from any position
		/// above 0.
		/// </summary>
		public bool CanGoForward 
		{
			get { return HistoryPosition > 0;}
		}

		/// <summary>
		/// Increments the position to move toward older entries. The same condition as CanGoBack,
		/// checked in OnUpdateGoBack, keeps the value inside the history range.
		/// </summary>
		protected void OnGoBack(UICommand cmd) {
			HistoryPosition ++;
		}
		protected void OnUpdateGoBack(UICommand cmd) {
			// Repeats the CanGoBack test directly instead of reading the property.
			cmd.Enabled = HistoryPosition < HistoryCount - 1 && HistoryCount > 1;
		}

		/// <summary>
		/// Decrements the position toward the newest entry. OnUpdateGoForward disables the command
		/// at position 0.
		/// </summary>
		protected void OnGoForward(UICommand cmd) {
			HistoryPosition --;
		}
		protected void OnUpdateGoForward(UICommand cmd) {
			cmd.Enabled = HistoryPosition > 0;
		}

		/// <summary>
		/// Undo goes through the document's CTS. Any exception is shown in a message box rather
		/// than propagated into the router.
		/// </summary>
		protected void OnEditUndo(UICommand cmd) {
			try {
				ComponentDoc.CTS.Undo();
			}
			catch(Exception e) {
				ExceptionMessageBox.Show(this, e);
			}				
		}

		/// <summary>
		/// Enabled state is asked of CTS each time the router refreshes the command.
		/// </summary>
		protected void OnUpdateEditUndo(UICommand cmd) {
			cmd.Enabled = ComponentDoc.CTS.CanUndo();
		}
		
		/// <summary>
		/// Same handling as undo: failures from CTS.Redo are shown and swallowed.
		/// </summary>
		protected void OnEditRedo(UICommand cmd) {
			try {
				ComponentDoc.CTS.Redo();
			}
			catch(Exception e) {
				ExceptionMessageBox.Show(this, e);
			}				
		}
		
		protected void OnUpdateEditRedo(UICommand cmd) {
			cmd.Enabled = ComponentDoc.CTS.CanRedo();
		}

		/// <summary>
		/// Opens the shared options dialog on the document's system options, titled with the LS2100
		/// options display name.
		/// </summary>
		protected void OnOptionsSettings(UICommand cmd) {
			LS2100Options options = LS2100ComponentProxy.LS2100Options;
			OptionsDialog dlg = new OptionsDialog(Document, Document.SystemOptions, options.DisplayName);
			dlg.ShowDialog(this);
		}

		/// <summary>
		/// Upgrades the device configuration to a version picked in a wizard. If the device is
		/// online, the user must confirm, and Cancel is the default button, before it disconnects.
		/// Work happens only when the wizard returns OK with a non-empty version. The document is
		/// marked modified and views are refreshed only on paths that reach the end of the using
		/// block; every exception path returns earlier.
		/// </summary>
		protected void OnFileUpgrade(UICommand cmd) {
			string sMessage;
			if(Device.DeviceConnection.IsConnected)
			{
				sMessage = string.Format(ControllerUIResources.CannotUpgradeWhileOnline,
										Device.Name, System.Windows.Forms.Application.ProductName);
				if(MessageBox.Show(this, sMessage, Application.ProductName, MessageBoxButtons.OKCancel,
									MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.OK)
				{
					return;
				}
				// The upgrade runs offline, so the connection is closed only after the user has
				// agreed.
				Device.DeviceConnection.Disconnect();
			}
			LS2100UpgradeWizard dlg = new LS2100UpgradeWizard(Device);
			
			if(dlg.ShowDialog() == DialogResult.OK) {
				// An OK result with a null or empty UpgradeVersion does nothing.
				if(dlg.UpgradeVersion != null && dlg.UpgradeVersion != string.Empty) {
					using(WaitCursor cur = new WaitCursor(this)) {
						m_AuxTabs.ActivateLogTab(true);
						// A fresh ErrorContext makes HasError below reflect only this upgrade.
						this.ErrorContext = new ErrorContext();
						try {
							// The version is captured before Upgrade so that the result messages
							// can show the old and new versions side by side.
							string PrevVersion = Device.ProductVersion;
							Device.Upgrade(dlg.UpgradeVersion, this.ErrorContext);
							if(this.ErrorContext.HasError)
							{
								sMessage = string.Format(ControllerUIResources.UpgradeWithErrors,
									                       PrevVersion, Device.ProductVersion);
								MessageBox.Show(sMessage, Application.ProductName, 
									MessageBoxButtons.OK, MessageBoxIcon.Error);
							}
							else
							{
								string sfile = Device.WorkingDirectory;
								sfile = Path.Combine(sfile, Device.Name);
								// The path given to the success message is WorkingDirectory, then
								// the device name, then "." plus the previous version plus ".zip".
								// For a device named Drive1 upgraded from version 1.2, that ends
								// in "Drive1.1.2.zip".
								sfile = sfile + "." + PrevVersion + ".zip";
								sMessage = string.Format(ControllerUIResources.UpgradeSuccessful 
									                       , PrevVersion, Device.ProductVersion, sfile);
								MessageBox.Show(sMessage, Application.ProductName);
							}
						} catch(GEException e) {
							// A cancelled authorization is logged as a warning, not shown as an
							// error box.
							if(e.ExceptionBaseText == ExceptionResources.ProtectionAuthorizeCancelled) {
								this.ErrorContext.ReportError(Device.Location, ErrorType.Warning, e.Message);
								return;
							}
							else if(e.ExceptionBaseText == ExceptionResources.ErrorLimitExceeded){
								// When the error limit is exceeded, views are told that
								// configuration errors changed so that they can show the errors
								// already logged.
								ComponentDoc.UpdateAllViews(Device, null, UpdateFlag.ConfigErrorsChanged);
								return;
							}
							else {
								ExceptionMessageBox.Show(this, e);
							}
							return;
						} catch(ApplicationException e) {
							ExceptionMessageBox.Show(this, e);
							return;
						}
							
						// SetModifiedNoUndo marks the document dirty without creating an undo
						// step, so the upgrade cannot be undone through Edit Undo.
						ComponentDoc.CTS.SetModifiedNoUndo(true);
						ComponentDoc.UpdateAllViews(this, null, UpdateFlag.ComponentChanged);
					}
				}
			}
		}

		/// <summary>
		/// Shows the parameters that have overrides. The first loop only records whether any
		/// parameter is patched, stopping at the first one it finds. When online, differing
		/// checksums between tool and device require a Yes answer, with No as the default. When
		/// offline, an information message is shown and the command then continues with the tool's
		/// own data.
		/// </summary>
		protected void OnViewOverrideList(UICommand cmd) {
			bool bNoOverridesExist = true;
			foreach (IDspParameter parameter in Device.DspConfig.ParameterList) {
				if (parameter.Patched) {
					bNoOverridesExist = false;
					break;
				}
			}
			if (Device.DeviceConnection.IsConnected) {
				// Anything other than Tristate.True, which includes Unknown, counts as possibly
				// different and triggers the question.
				if (Comm.Dsp.DspComm.DeviceChecksumsAreEqual(
					Device, Device.DspCommandConnection) != Tristate.True) {
					if (MessageBox.Show(
						DspUIResources.ReadOverrideListWhenChecksumsNotEqual,
						Application.ProductName, 
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Question, 
						MessageBoxDefaultButton.Button2) != DialogResult.Yes) {
						return;
					}
				}
			} else {
				MessageBox.Show(DspUIResources.OverrideListOffline,
					            Application.ProductName, MessageBoxButtons.OK,
					            MessageBoxIcon.Information);
			}

			// With no patched parameter, a message replaces the dialog, whether or not the device
			// is connected.
			if (bNoOverridesExist) {
				string msg = DspUIResources.NoOverridesExistInTool;
				MessageBox.Show(this, msg, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
			} else {
				using (new WaitCursor(this)) {
					ComponentProxy cp = Proxy as ComponentProxy;
					// The dialog is disposed explicitly right after it closes, inside the wait
					// cursor scope.
					ParameterOverrideDialog dlg = new ParameterOverrideDialog(Device, ComponentDoc, cp, this);
					dlg.ShowDialog();
					dlg.Dispose();
				}
			}
		}

		protected virtual void OnChangeReport(UICommand cmd) {
			DspReports.ChangeHistory(Device, this);
		}

		protected virtual void OnCompareParametersReport(UICommand cmd) {
			DspReports.CompareParameters(Device, this);
		}

		/// <summary>
		/// FaultList serves both reports: true asks for the fault list and false asks for the fault
		/// history.
		/// </summary>
		protected virtual void OnFaultListReport(UICommand cmd) {
			using (new WaitCursor(this)) {
				ComboDeviceReports.FaultList(Device, this, true);
			}
		}

		protected virtual void OnFaultHistoryReport(UICommand cmd) {
			using (new WaitCursor(this)) {
				ComboDeviceReports.FaultList(Device, this, false);
			}
		}
		protected virtual void OnDeviceHardwareReport(UICommand cmd) {
			using (new WaitCursor(this)) {
				ComboDeviceReports.DeviceHardwareReport(Device, this);
			}
		}

		protected virtual void OnOverrideListReport(UICommand cmd) {
			DspReports.OverrideList(Device, this);
		}

		/// <summary>
		/// Uses the inherited report generator with the configuration-variables report name.
		/// </summary>
		protected void OnReportVariableConfiguration(UICommand cmd) {
			GenerateReport(QuataTro.UI.Controller.ComboDeviceUI.ComboDeviceUIResources.ConfigurationVariablesReport);
		}

		/// <summary>
		/// Toggles the connection through the Online property, which either connects through the
		/// proxy or disconnects.
		/// </summary>
		protected override void OnDeviceOnline(UICommand cmd) {
			Online = !Online;
		}

		/// <summary>
		/// The command is always enabled. Its checked state follows Online, and the first such read
		/// also subscribes to connection events.
		/// </summary>
		protected override void OnUpdateDeviceOnline(UICommand cmd) {
			cmd.Enabled = true;
			cmd.Checked = Online;
		}
	
		/// <summary>
		/// Menu entry point; the work is done in the public ViewDiagnostics method.
		/// </summary>
		private void OnViewDiagnostics(UICommand cmd) {
			ViewDiagnostics();
		}

		/// <summary>
		/// Only one diagnostics window per document is kept. An existing one is activated and
		/// restored from minimized instead of a second being created. A new window is owned by this
		/// frame and added to ComponentDoc, so that the loop finds it next time.
		/// </summary>
		public void ViewDiagnostics() {
			foreach(IView view in ComponentDoc.Views ) {
				if (view is ViewDiagnosticsFrameWnd) {
					ViewDiagnosticsFrameWnd frame = view as ViewDiagnosticsFrameWnd;
					frame.Activate();
					if(frame.WindowState == FormWindowState.Minimized) {
						frame.WindowState = FormWindowState.Normal;
					}
					return;
				}
			}
			ViewDiagnosticsFrameWnd wnd = new ViewDiagnosticsFrameWnd();
			wnd.Owner = this;
			ComponentDoc.AddView(wnd);
			wnd.Device = Device;
			// One host name per redundancy channel, all taken from adapter 0. With Redundancy 2,
			// the window gets adapter 0's addresses at indices 0 and 1.
			string[] strs = new string[Device.Redundancy];
			for (int i=0; i<strs.GetLength(0); i++) {
				strs[i] = Device.NetworkAdapters[0].GetIPAddress(i).ToString();
			}
			wnd.HostNames = strs;
			wnd.Show();
		}

		protected void OnViewAdvancedDiagnostics(UICommand cmd) {
			ViewAdvancedDiagnostics();
		}

		/// <summary>
		/// Enabled only when the device reports at least one advanced diagnostic command.
		/// </summary>
		protected void OnUpdateViewAdvancedDiagnostics(UICommand cmd) {
			cmd.Enabled = false;
			if(Device.AdvancedDiagnosticCommands().Length > 0) {
				cmd.Enabled = true;
			}
		}
		/// <summary>
		/// The dialog opens only if the proxy connects to the system component. A failed
		/// connection, or a proxy that is not a ComponentProxy, does nothing.
		/// </summary>
		private void ViewAdvancedDiagnostics() {
			ComponentProxy cp = Proxy as ComponentProxy;
			if (cp != null && cp.ConnectToComponent(SysComponent, false)) {
				AdvancedDiagnostics dlg = new AdvancedDiagnostics(Device);
				dlg.ShowDialog(this);
				dlg.Close();
			}
		}

		/// <summary>
		/// Sets up a controller's IP addresses over a serial port chosen in a wizard. CanAccess
		/// with true raises an exception when Setup rights are missing, and that exception is shown
		/// before the command stops. Adapters are validated into a new error context, and any error
		/// aborts before the device is touched.
		/// </summary>
		protected void OnDeviceInitSetup(UICommand cmd) {
			try {
				Device.CanAccess(AccessRight.Setup, true);
			} catch(Exception e) {
				ExceptionMessageBox.Show(this, e, Application.ProductName);
				return;
			}

			LS2100DeviceInitialSetupWizard dlg = new LS2100DeviceInitialSetupWizard(Device);
			if (dlg.ShowDialog() != DialogResult.OK) {
				return;
			}

			IErrorContext ec = new ErrorContext();
			// The new context also becomes this window's ErrorContext, so every message below goes
			// to the log.
			ErrorContext = ec;
			ec.ReportError(null, ErrorType.Information, ComponentUIResources.DeviceInitStarted);
			// Validate takes the context by ref, and every adapter reports into the same one.
			foreach (INetworkAdapter netAdapter in Device.NetworkAdapters) {
				netAdapter.Validate(ref ec);
			}
			if (ec.Errors > 0) {
				string msg = string.Format(
				ComponentUIResources.DeviceInitErrorsBeforeStarted,
				this.ErrorContext.Errors);
				MessageBox.Show(this, msg, Application.ProductName, MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				return;
			}

			using (ProgressDialog progress = new ProgressDialog(this,
				ComponentUIResources.InitializingDevice,ProgressDialogFlags.CancelBtn)) {

				// The maximum is 4 plus one step per network adapter. With two adapters, the bar
				// runs from 0 to 6 in steps of 1.
				progress.SetMinMaxStepValues(0, 4 + Device.NetworkAdapters.Count, 1, 0, 1, 0, "", "");

				CommPort commPort = new CommPort();
				commPort.Port = dlg.CommPort;
				using (new WaitCursor(this)) {
					string statusMessage;
					// SetDeviceIPAddresses drives the main progress bar. If it fails, the status
					// text it returns is shown and the failure is logged as information.
					if (!ControllerCommUtil.SetDeviceIPAddresses(Device, commPort, 0,
						out statusMessage, progress.MainProgressBar)) {
						progress.Close();
						MessageBox.Show(statusMessage);
						ec.ReportError(null, ErrorType.Information,
							ComponentUIResources.DeviceInitFailed);
						return;
					}
				}
				progress.Close();

				ec.ReportError(null, ErrorType.Information,
					ComponentUIResources.DeviceInitCompleted);
			}
		}

		protected void OnDeviceDownloadFlashBootLoader(UICommand cmd) {
			CompactFlashFormatDialog dlg = new CompactFlashFormatDialog(Device);
			dlg.ShowDialog(this);
		}

		protected void OnViewSetTime(UICommand cmd) {
			ControllerSetTimeDialog cstDialog = 
				new ControllerSetTimeDialog(this);
			using(new WaitCursor(this)) {
				cstDialog.ShowDialog(this);
			}
		}

		/// <summary>
		/// Downloads the application to the device. Unless the configuration is in expert mode,
		/// Maintenance access is checked first. A build is forced when the last build had errors,
		/// when any of the major, minor or DDR revision times is zero, or when either output .dar
		/// file is missing. Otherwise, unsaved changes must be saved. The device is then connected
		/// with suppressed events, checked for not running and for a reachable address, and handed
		/// to the download wizard. Returns inside the try still clear the global flags in finally,
		/// but they skip the disconnect and reconnect at the end.
		/// </summary>
		protected void OnDownloadDevice(UICommand cmd) {
			try {
				// In expert mode the access check is skipped entirely.
				if(!Device.DspConfig.ExpertMode) {
					Device.CanAccess(AccessRight.Maintenance, true);
				}
			} catch(Exception e) {
				ExceptionMessageBox.Show(this, e, Application.ProductName);
				return;
			}

			// Only connections that implement IComboDeviceConnection are supported, because live
			// data and event suppression are used on that interface below.
			IComboDeviceConnection connection = Device.DeviceConnection as IComboDeviceConnection;
			if(connection == null) return;
			m_AuxTabs.ActivateLogTab(true);
			// A zero Seconds value in a revision is treated as a revision that was never built.
			bool bNeedBuild = ((IControllerDeviceInternal)Device).BuildHadErrors ||
				Device.MajorRevision.Seconds == 0 ||
				Device.MinorRevision.Seconds == 0 ||
				Device.DynamicDataRecorders.DdrRevision.Seconds == 0;
			if (!bNeedBuild) {
				// The output files are looked up under WorkingDirectory\Output, so a moved or
				// cleaned output folder also forces a build.
				if (!File.Exists(Path.Combine(Device.WorkingDirectory, "Output\\Controller.dar")) ||
					!File.Exists(Path.Combine(Device.WorkingDirectory, "Output\\io.dar"))) {
					bNeedBuild = true;
				}
			}
			if (bNeedBuild) {
				string message = string.Format(ControllerUIResources.ConfigurationRequiresBuild, 
                                  Device.Name);
				DialogResult rslt = MessageBox.Show(this, message, Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
				if (rslt == DialogResult.Cancel) {
					return;
				} else {
					try {
						// OnDeviceBuild replaces this.ErrorContext with its own build context. The
						// Errors check below therefore reads the result of this build.
						OnDeviceBuild(cmd);
					}
					catch(GEException e) {
						message = ControllerUIResources.DownloadBuildUnsuccessful;
						ErrorContext.ReportError(new Locator(Text), ErrorType.Information, message + e.Message);
						MessageBox.Show(this, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
					// A build that ran but logged errors stops the download with the same
					// unsuccessful message.
					if (ErrorContext.Errors > 0) {
						message = ControllerUIResources.DownloadBuildUnsuccessful;
						ErrorContext.ReportError(new Locator(Text), ErrorType.Information, message);
						MessageBox.Show(this, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
				}
			} else if (ComponentDoc.CTS.IsDirty()) {
				string message = string.Format(ControllerUIResources.ConfigurationRequiresSave, 
                               Device.Name);
				DialogResult rslt = MessageBox.Show(this, message, Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
				if (rslt == DialogResult.Cancel) {
					return;
				} else {
					try {
						// If the version check refuses, nothing is saved and the download stops.
						if(!CheckOKToSaveVersion()) {
							return;
						}
						using (new WaitCursor(this)) {
							this.ErrorContext = new ErrorContext();
							if(Device != null) {
								// The device reports into the aux tabs' context during the save,
								// while the window keeps the fresh context it has just created.
								Device.ErrorContext = m_AuxTabs.ErrorContext;
							}
							m_AuxTabs.ActivateLogTab();
							ComponentDoc.Save();
							Document.UpdateAllViews(this, null, QuataTro.DocumentView.UpdateFlag.ConfigSaveFileStatus);
						}
					} catch(Exception e) {
						ExceptionMessageBox.Show(this, e);
						// Only GEFatalException is rethrown. Other save failures are shown and the
						// download goes on to the connection stage.
						if(e is GEFatalException) throw;
					}
				}
			}

			ComponentProxy cp = Proxy as ComponentProxy;
			bool bWasConnected = Device.DeviceConnection.IsConnected;


			System.Net.IPAddress tempIPAddress  = Device.DeviceConnection.IPAddress;
			if(tempIPAddress != null)
			{
				Device.NetworkAdapters[0].ChannelNumber(tempIPAddress);
			}
			// A new context keeps errors from the build or save stages out of the download log.
			this.ErrorContext = new ErrorContext();

			try {
				// Flag removed in the finally block, so other code can see it only while the
				// download is in progress.
				ToolboxGlobal.Values.SetValue("DownloadInProgress", true);

				// Live data is suspended and connection events suppressed for the whole download.
				// The finally block turns event suppression off again.
				connection.SuspendLiveData();
				connection.SuppressConnectionEvents = true;
				if (!Device.DeviceConnection.IsConnected) {
					// This flag and NoPingOnConnect are set only when the device starts offline.
					// They are removed in finally whether or not they were set.
					ToolboxGlobal.Values.SetValue("DoNotCheckComboDeviceFirmware", true);
					if(Device.CommType == CommType.PCIP)
					{
						// PC/IP devices connect through the proxy; other types connect through
						// DspCommUI. In the DspCommUI case, the download still goes ahead if the
						// device reports connected after a failed call.
						ToolboxGlobal.Values.SetValue("NoPingOnConnect", true);
						if(!cp.ConnectToComponent(Device, false))
							return;
					}
					else if(!DspCommUI.ConnectToDevice(Device, this, false) &&
							!Device.DeviceConnection.IsConnected)
					{
						return;
					}
				}

				// A connection type of None while disconnected means no usable link, so the
				// download stops.
				if(Device.DeviceConnection.Cmd.ConnectionType == SdiConnectionType.None && 
					!Device.DeviceConnection.IsConnected)
				{
					return;
				}

				// The download is refused while the device is running

				if(DspComm.IsDeviceRunning(Device.DspCommandConnection)) {
				  // Downloading to a running device is refused, and the reason is logged on the
				  // device's error context.
				  Device.ErrorContext.ReportError(Device, ErrorType.Error, DspUIResources.DeviceRunningError);
				  return;
				}

				System.Net.IPAddress ip = Device.NetworkAdapters[0].GetIPAddress(0);
				System.Net.IPAddress mask = System.Net.IPAddress.Parse(Device.NetworkAdapters[0].SubnetMask);
				System.Net.IPAddress gateway = System.Net.IPAddress.Parse(Device.NetworkAdapters[0].Network.GatewayIPAddress);
				string msg = null;
				// Reachability is judged from adapter 0's first address, subnet mask and gateway.
				// False and Unknown each produce their own warning, and the user must press OK to
				// continue; True produces no prompt.
				if(IPAddressEx.IsAddressReachable(ip, mask, gateway) == Tristate.False) {
					msg = string.Format(ComponentUIResources.ToBeDownloadedAddressNotReachable, ip, mask);
				} 
				else if(IPAddressEx.IsAddressReachable(ip, mask, gateway) == Tristate.Unknown) {
					msg = string.Format(ComponentUIResources.ToBeDownloadedAddressMayNotBeNotReachable, ip, mask);
				} 
				if(msg != null) {
					DialogResult rslt = MessageBox.Show(this, msg, Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
					if(rslt != DialogResult.OK) {
						return;
					}
				}

				LS2100DownloadWizard dialog = new LS2100DownloadWizard(Device);
				dialog.ShowDialog(this);
				// After the wizard closes, views are told that communication errors may have
				// changed, whatever the wizard's result.
				ComponentDoc.UpdateAllViews(Device, null, UpdateFlag.ConfigCommErrorsChanged);
			}
			finally {
				// Restores the connection state the try block changed. PingOnConnect is always set
				// back to true, even if this run never changed it.
				connection.SuppressConnectionEvents = false;
				connection.DspCommandConnection.PingOnConnect = true;
				ToolboxGlobal.Values.Remove("DoNotCheckComboDeviceFirmware");
				ToolboxGlobal.Values.Remove("DownloadInProgress");
				ToolboxGlobal.Values.Remove("NoPingOnConnect");
			}

			// After a completed download the device is disconnected and then reconnected through
			// the proxy, so the connection is opened again with events no longer suppressed.
			Device.DeviceConnection.Disconnect();
			cp.ConnectToComponent(Device, false);
		}

		/// <summary>
		/// Builds the device configuration into a new build context, which becomes this window's
		/// ErrorContext. The whole build holds the repository's summary lock. Steps run in this
		/// order: access check, validation, build (only if validation left no errors), EGD
		/// publishing (always attempted), a summary line, log close and temporary folder removal.
		/// Unexpected exceptions are shown and logged, and GEFatalException and
		/// OutOfMemoryException are rethrown. The context is disposed in the outer finally on every
		/// path.
		/// </summary>
		protected void OnDeviceBuild(UICommand cmd) {
			using(CodeTimer codeTimer = new CodeTimer("LS2100FrameWnd.OnDeviceBuild")){
				IBuildContext context = null;
				try {
					try {
						// Locking the repository's sync root serialises this build with other code
						// that locks the same object.
						object syncRoot = Device.TheSystem.RepositoryReaderWriter.ConfigServerGetSummarySyncRoot;
						lock(syncRoot)
						{
							m_AuxTabs.ActivateLogTab(true);
							try {
								context = QuataTro.Util.BuildContext.Create(null);
							} catch(Exception e) {
								ExceptionMessageBox.Show(this, e);
								return;
							}
							this.ErrorContext = context;
							context.ReportError(new Locator(this.Text), ErrorType.Information, ControllerUIResources.StartingBuild);
							try {
								// CanAccess may itself throw; a false return is turned into an
								// InsufficientPrivilege exception, which the outer catch shows.
								if(!Device.CanAccess(AccessRight.Maintenance, true)) {
									throw new GEException(ExceptionResources.InsufficientPrivilege, "Build");
								}

							} catch(GEException e) {
								if(e.ExceptionBaseText == ExceptionResources.ProtectionAuthorizeCancelled) {
									context.ReportError(Device.Location, ErrorType.Error, e.Message);
									return;
								} else {
									throw;
								}
							}

							try {
								using (new WaitCursor(this)) {
									IErrorContext ectxt = context;
									// Validate takes the context by ref and adds its errors to it.
									// ErrorLimitExceeded is swallowed here, and whether Build runs
									// then depends on context.Errors.
									Device.Validate(ref ectxt);
								}
							} catch (GEException e) {
								if (e.ExceptionBaseText == ExceptionResources.CorruptConfigFile || 
									e.ExceptionBaseText == ExceptionResources.ProtectionAuthorizeCancelled) {
									context.ReportError(Device.Location, ErrorType.Error, e.Message); 
								} else if(e.ExceptionBaseText == ExceptionResources.ErrorLimitExceeded) {
									// do nothing
								} else {
									ExceptionMessageBox.Show(this, e);
									context.ReportError(Device.Location, ErrorType.Error, e.Message); 
									return;
								}
							}
							// Build runs only when validation left zero errors. Warnings do not
							// block it.
							if(context.Errors == 0) {
								try {
									using (new WaitCursor(this)) {
										Device.Build(ref context);
									}
								} catch (GEException e) {
									if (e.ExceptionBaseText == ExceptionResources.ProtectionAuthorizeCancelled) {
										context.ReportError(Device.Location, ErrorType.Error, e.Message);
									} else if(e.ExceptionBaseText == ExceptionResources.ErrorLimitExceeded){
										context.ReportError(Device.Location, ErrorType.Warning, e.Message);
									} else {
										throw;
									}
								}	
							}
							// EGD produced data is published even when the build was skipped.
							// Authorization and error-limit failures are logged, and any other
							// GEException reaches the outer handler.
							IEgdConfig cfg = Device.EgdConfig;
							if(cfg != null) {
								try {
									using(new WaitCursor(this)) {
										cfg.PublishProducedData(context);
									}
								} catch (GEException e) {
									if (e.ExceptionBaseText == ExceptionResources.ProtectionAuthorizeCancelled) {
										context.ReportError(Device.Location, ErrorType.Error, e.Message);
									} else if(e.ExceptionBaseText == ExceptionResources.ErrorLimitExceeded){
										context.ReportError(Device.Location, ErrorType.Warning, e.Message);
									} else {
										throw;
									}
								}
							}
	                          

							// The summary line gives the final error and warning counts, including
							// those from EGD publishing.
							context.ReportError(null, ErrorType.Information, string.Format(
												  GlobalResources.CompletedBuild,
												  context.Errors, context.Warnings));
							try {
								// The log is written to the device working directory before the
								// temporary build root folder and its contents are deleted.
								context.CloseLog(Device.WorkingDirectory);
								if(Directory.Exists(context.BuildRootFolder)) {
									Directory.Delete(context.BuildRootFolder, true); 
								}

							}
							catch(Exception e) {
								ExceptionMessageBox.Show(this, e);
								context.ReportError(Device.Location, ErrorType.Error, e.Message); 
								return;
							}
							// Only an error-free build clears the document's modified state. Views
							// are refreshed either way.
							if (context.Errors == 0) {
								ComponentDoc.CTS.ClearModified();
							}
							ComponentDoc.UpdateAllViews(Device, null, UpdateFlag.ConfigBuildChanged);
						}
					} catch (Exception e) {
						ExceptionMessageBox.Show(this, e);
						// Fatal and out-of-memory exceptions propagate after being shown. Others
						// are logged into the context when it exists.
						if (e is GEFatalException || e is OutOfMemoryException) {
							throw;
						}
						if(context != null) {
							context.ReportError(Device.Location, ErrorType.Error, e.Message); 	
						}
					}
				} finally {
					// Runs even when the early returns inside the lock are taken.
					if(context != null) {
						context.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// DspCommUI.ConnectToDevice must succeed first. With no active faults, a message replaces
		/// the dialog.
		/// </summary>
		protected void OnViewFaultList(UICommand cmd) {
			if (DspCommUI.ConnectToDevice(Device, this, true)) {
				if (Device.HasActiveFaults()) {
					using (new WaitCursor(this)) {
						ComboDeviceFaultDialog faultDialog = 
                          new ComboDeviceFaultDialog(Device, true);
						faultDialog.ShowDialog();
					}
				} else {
					MessageBox.Show(this, GlobalResources.NoFaultsFound,
						Application.ProductName, MessageBoxButtons.OK,
						MessageBoxIcon.Information);
				}
			}
		}
		/// <summary>
		/// Unlike the fault list, the history dialog opens without first checking for faults.
		/// </summary>
		protected void OnViewFaultHistory(UICommand cmd) {
			if (DspCommUI.ConnectToDevice(Device, this, true)) {
				using (new WaitCursor(this)) {
					ComboDeviceFaultDialog faultDialog =
                        new ComboDeviceFaultDialog(Device, false);
					faultDialog.ShowDialog();


				}
			}
		}
		/// <summary>
		/// The upload goes to DspCommUI, which receives this window and the document for its
		/// updates.
		/// </summary>
		protected void OnUploadParametersFromDevice(UICommand cmd) {
			DspCommUI.UploadParameters(Device, this, ComponentDoc);
		}
		/// <summary>
		/// Keeps one keypad window per document. An existing one is activated and restored; a new
		/// one is built from the proxy cast to LS2100ComponentProxy and is registered with
		/// ComponentDoc so that the next call finds it.
		/// </summary>
		protected virtual void OnViewLS2100Control(UICommand cmd) {
			foreach(IView view in ComponentDoc.Views ) {
				if (view is LS2100KeypadFrame) {
					LS2100KeypadFrame frame = view as LS2100KeypadFrame;
					frame.Activate();
					if(frame.WindowState == FormWindowState.Minimized) {
						frame.WindowState = FormWindowState.Normal;
					}
					return;
				}
			}
			LS2100KeypadFrame wnd = 
				new LS2100KeypadFrame(Proxy as LS2100ComponentProxy, Device);
			wnd.Visible = true;
			wnd.Owner = this;
			ComponentDoc.AddView(wnd);
		}

		/// <summary>
		/// Downloads only the Dynamic Data Recorder configuration. It remembers whether the device
		/// was online, connects if needed using adapter 0's first address, and compares the running
		/// application revision with the configuration. A major mismatch aborts. A minor mismatch
		/// asks the user, and No aborts. The work runs in a temporary folder with its own build
		/// context. Afterwards the device is disconnected and reconnected only if it was online at
		/// the start.
		/// </summary>
		public void OnUpdateDynamicDataRecorder(UICommand cmd) {
			bool bOnlineFlag = Device.DeviceConnection.IsConnected;
			ToolboxGlobal.Values.SetValue("DDRUpdate", true);
			bool bForceUpload = false;
			// The temporary folder and its build context are released in finally, also after an
			// exception.
			string path = null;
			BuildContext context = null;
			try 
			{
				// When offline, the connection is pointed at adapter 0, address index 0, before
				// connecting.
				if(!Device.DeviceConnection.IsConnected)
				{
				  INetworkAdapter adapter = Device.NetworkAdapters[0];
				  Device.DeviceConnection.IPAddress = adapter.GetIPAddress(0);
			      Device.DeviceConnection.Connect();
			      if(!Device.DeviceConnection.IsConnected)
			      {
				      this.ErrorContext.ReportError(new Locator(Text), ErrorType.Error, 
					      ComponentUIResources.DownloadUnableGoOnline);
				      return;
			      }
				}
                
			      ICommandReturn ret; 
			      IApplicationRevision applicationRevision;
			      // A failed revision query is logged. A connection opened here is closed again
			      // before returning.
			      ret = Device.DeviceConnection.Cmd.GetApplicationRevision(out applicationRevision);
			      if(!ret.OK) {
				      this.ErrorContext.ReportError(new Locator(Text), ErrorType.Error,
					                              ret.Message);
				      if (!bOnlineFlag) {
					      Device.DeviceConnection.Disconnect();
				      }
				      return;
			      }
			      // Revision times are compared by their Seconds value, and any difference in the
			      // major revision blocks the DDR download.
			      if (Device.MajorRevision.Seconds != applicationRevision.RunningMajorRev.Seconds) {
				      string sMessage = ControllerUIResources.NoDdrDownloadWithMajorDiff;
				      string sCaption = GlobalResources.Error;
				      MessageBox.Show(sMessage, sCaption, 
					      MessageBoxButtons.OK, MessageBoxIcon.Error);
				      if (!bOnlineFlag) {
					      Device.DeviceConnection.Disconnect();
				      }
				      return;
			      }
			      // bForceUpload starts false, so the minor revision check always runs on this
			      // path; Yes lets the download continue.
			      if (!bForceUpload) {
				      if (Device.MinorRevision.Seconds != applicationRevision.RunningMinorRev.Seconds) {
					      string sMessage =
						      ControllerUIResources.DdrWarnIfDownloadWithMinorDiff;
					      string sCaption = GlobalResources.Error;
					      if (MessageBox.Show(sMessage, sCaption,
						                      MessageBoxButtons.YesNo,
						                      MessageBoxIcon.Warning) ==
						                      DialogResult.Yes) {
						      bForceUpload = true;
					      }
					      else {
						      if (!bOnlineFlag) {
							      Device.DeviceConnection.Disconnect();
						      }
						      return;
					      }
				      }
			      }
			      this.ErrorContext.ReportError(new Locator(Text), 
				      ErrorType.Information, 
				      ControllerUIResources.StartingDynamicDataRecorderDownload);
			      // The returned name serves as a unique path: the file there is deleted and a
			      // directory of the same name is created, with a Controller subfolder inside it.
			      path = FileUtils.GetTempFileName();
			      File.Delete(path);
			      Directory.CreateDirectory(path);
			      string deviceDir = Path.Combine(path, "Controller");
			      Directory.CreateDirectory(deviceDir);
			      // The build context is rooted in the temporary folder and becomes this window's
			      // ErrorContext, so DownloadDdrConfig reports into it.
			      context = BuildContext.Create(path);
			      this.ErrorContext = context;
			      // The result message is built from the resource text plus the device name; a
			      // failure also brings the log tab forward.
			      if(Device.DownloadDdrConfig(this.ErrorContext)) {
				      string name = ControllerUIResources.DynamicDataRecorders + " " + 
					      Device.Name + " - R";
				      this.ErrorContext.ReportError(new Locator(this.Text), 
					      ErrorType.Information, 
					      string.Format(ControllerUIResources.DownloadSuccess, name));
			      } else {
				      this.ErrorContext.ReportError(new Locator(this.Text), 
					      ErrorType.Information, 
					      string.Format(ControllerUIResources.DownloadErrors, 
						      this.ErrorContext.Errors));
				      m_AuxTabs.ActivateLogTab();
			      }
			      // The log is saved to the device working directory before the finally block
			      // disposes the context and deletes the temporary folder.
			      context.CloseLog(this.Device.WorkingDirectory );
			} 
			catch(Exception ex) {
				// Any exception becomes a single logged error that includes the full exception
				// text; it is not rethrown.
				this.ErrorContext.ReportError(new Locator(Text), 
					ErrorType.Error, 
					"Exception in Download DDR's: " + ex.ToString());
			} 
			finally 
			{
			  // The DDRUpdate flag, the build context and the temporary folder are cleaned up on
			  // every path, including the early returns above.
			  ToolboxGlobal.Values.Remove("DDRUpdate");
			  if (context != null) {
				  context.Dispose();
			  }
			  if (path != null && Directory.Exists(path)) {
				  Directory.Delete(path, true);
			  }
			}
			// Runs only when the try block finishes without returning. The device is always
			// disconnected here and reconnected only when it started online, and a failed
			// reconnect is logged.
			Device.DeviceConnection.Disconnect();
			if(bOnlineFlag) {
				try {
					Device.DeviceConnection.Connect();
				}
				catch(Exception ex) {
					this.ErrorContext.ReportError(new Locator(Text), 
						ErrorType.Error, 
						"Exception in Download DDR's: " + ex.ToString());
				}
			}
			ComponentDoc.UpdateAllViews(Device, null, UpdateFlag.ComponentStatusChanged);
		}

		/// <summary>
		/// The help file is opened through the shell with Process.Start. Any failure shows the
		/// exception message followed by the file path.
		/// </summary>
		protected void OnHelpContents(UICommand cmd) {
			String sHelpFileName = LocalizedHelpFileName();
			try {
				System.Diagnostics.Process.Start(sHelpFileName);
			}
			catch(Exception e) {
				string sText = e.Message + "\n" + sHelpFileName;
				System.Windows.Forms.MessageBox.Show(sText, 
					Application.ProductName,
					System.Windows.Forms.MessageBoxButtons.OK, 
					System.Windows.Forms.MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// The product help path is the DSP directory, then the product version folder, then the
		/// device's help file name, so each firmware version has its own help.
		/// </summary>
		protected void OnProductHelp(UICommand cmd) {
			string sHelpFileName = System.IO.Path.Combine(Device.DspConfig.DspDirectoryPath, Device.ProductVersion);
			string sHelpFile = Device.ProductHelpFile();
			sHelpFileName = System.IO.Path.Combine(sHelpFileName, sHelpFile);
			try {
				System.Diagnostics.Process.Start(sHelpFileName);
			}
			catch(Exception e) {
				string sText = e.Message + "\n" + sHelpFileName;
				System.Windows.Forms.MessageBox.Show(sText, 
					Application.ProductName,
					System.Windows.Forms.MessageBoxButtons.OK, 
					System.Windows.Forms.MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// About dialog with the product name; the two flags are passed as they stand.
		/// </summary>
		protected void OnHelpAbout(UICommand cmd) {
			AboutDialog aboutDialog = new AboutDialog(
				 System.Windows.Forms.Application.ProductName, false, true);
			aboutDialog.ShowDialog(this);
		}

		#endregion
		#region ComponentPersistence methods
		/// <summary>
		/// Binds this window to a loaded LS2100 device. The base must succeed first, and the proxy
		/// must be an LS2100ComponentProxy, or the method returns false before anything loads. The
		/// loaded device is then handed to each tab control. Controls that were registered as views
		/// in the constructor stay without a device until this point.
		/// </summary>
		public override bool InitializeView(Form parentForm, IWorkspace ws, ComponentProxy component) {
			if(!base.InitializeView(parentForm,  ws, component)) {
				return false;
			}
			LS2100ComponentProxy proxy = component as LS2100ComponentProxy;
			if(proxy == null) {
				return false;
			}
			try 
			{
				// A GEException from loading propagates to the caller. A load that returns a
				// non-LS2100 device sets Device to null, and the lines below then use it directly.
				Device = proxy.LoadComponent(this.ErrorContext, this) as ILS2100Device;
			}
			catch(GEException) 
			{
				throw;
			}
			m_LS2100Status.Device = Device;
			m_LS2100Status.Refresh();

			m_LS2100GeneralEditControl.Device = Device;
			m_ParameterSettingsControl.Init(Device);
			m_DDREditControl.DdrList = Device.DynamicDataRecorders;
			m_DDREditControl.Device = Device;

			// The software control's target is the device's program collection.
			if(m_SoftwareControl != null) {
				m_SoftwareControl.Target = Device.Programs;
			}
			m_ModbusSlaveControl.Device = Device;
			m_ProtocolEditControl.Device = Device;
			m_ProtocolEditControl.Workspace = ws;

			// The flag key is the device name plus "ModifiedOnOpen". It is consumed once, removed
			// and turned into a modified mark without an undo step, so a device changed during
			// open starts out dirty.
			if (ToolboxGlobal.Values.Contains(Device.Name + "ModifiedOnOpen"))
			{
				ToolboxGlobal.Values.Remove(Device.Name + "ModifiedOnOpen");
				ComponentDoc.CTS.SetModifiedNoUndo();
			}

			// The title is rebuilt only after Device is set.
			ResetTitle();
			return true;
		}
		#endregion

		#region Standard Events
		/// <summary>
		/// Handles document change notifications. Changing the subnet mask, gateway, scope, media
		/// or transport of an adapter whose network name matches the sender's network proxy clears
		/// the major revision, marks the document dirty without an undo step and logs a warning.
		/// When NTP does not override system settings, a change to the TSS client option or to
		/// either time source does the same. Every UpdateFlag notification is then passed on to all
		/// document views and to the base.
		/// </summary>
		public override void OnUpdate(object sender, object hint, System.Enum flags) {
			// Notifications whose flags are not an UpdateFlag are ignored completely and are not
			// rebroadcast.
			if(!(flags is UpdateFlag) || flags == null) {
				return;
			}
			NetworkComponentProxy ncp = hint as NetworkComponentProxy;
			PropertyDescriptor pd = sender as PropertyDescriptor;
			// The network check needs both a NetworkComponentProxy hint and a PropertyDescriptor
			// sender, so it applies only to property edits made through a network component.
			if(ncp != null && pd != null) {
				foreach(INetworkAdapter adapter in Device.NetworkAdapters) {
					// Ethernet edit did this.
					if (ncp.Name == adapter.NetworkName) {
						// Only these five property names count; other network property edits pass
						// through unchanged.
						if (pd.Name == "SubnetMask" || pd.Name == "GatewayIPAddress" || pd.Name == "Scope" || pd.Name == "Media" ||
							pd.Name == "Transport")
						{
							Device.ClearMajorRevision();
							ComponentDoc.CTS.SetModifiedNoUndo();
							this.ErrorContext.ReportError(adapter, ErrorType.Warning, 
								string.Format(ComponentUIResources.NetPropertiesChangedDetected,
								ncp.Name));
						}
					}
				}
			}
			// The time-sync checks look only at the property name, not at the hint, so a matching
			// property name from any sender triggers them.
			if (pd != null && !Device.NTPConfig.OverrideSystemSettings) {
				if(pd.Name == "TssClientConfigurationOption") {
					Device.ClearMajorRevision();
					ComponentDoc.CTS.SetModifiedNoUndo();
					this.ErrorContext.ReportError(Device, ErrorType.Warning, 
						  string.Format(ComponentUIResources.NTPConfigurationModeChangedDetected));
				}
				else if(pd.Name == "PrimaryTimeSource") {
					Device.ClearMajorRevision();
					ComponentDoc.CTS.SetModifiedNoUndo();
					this.ErrorContext.ReportError(Device, ErrorType.Warning, 
						string.Format(ComponentUIResources.NtpPrimaryServerChangedDetected));
				}
				else if(pd.Name == "SecondaryTimeSource") {
					Device.ClearMajorRevision();
					ComponentDoc.CTS.SetModifiedNoUndo();
					this.ErrorContext.ReportError(Device, ErrorType.Warning, 
						string.Format(ComponentUIResources.NtpSecondaryServerChangedDetected));
				}
			}
            
			// Rebroadcasts to every view in ComponentDoc, including the tab controls, before the
			// base handles the notification.
			ComponentDoc.UpdateAllViews(this, hint, flags);
			base.OnUpdate(sender, hint, flags);
		}

		/// <summary>
		/// Returns the location of whichever tab control is showing. The first test stands alone,
		/// but the General tab cannot match any later branch, so its control is kept. A selected
		/// tab that matches none of the seven throws GEFatalException.
		/// </summary>
		public override ILocatable CurrentLocation {
			get {
				IVectorableUI vui = null;

				if(m_TabControl.SelectedTab == m_GeneralTab) {
					vui = m_LS2100GeneralEditControl;
				}
				if(m_TabControl.SelectedTab == m_SettingsTab) {
					vui = m_ParameterSettingsControl;
				}
				else if(m_TabControl.SelectedTab == m_SoftwareTab) {
					vui = SoftwareControl;
				}
				else if(m_TabControl.SelectedTab == m_DDRTab) {
					vui = m_DDREditControl;
				}
				else if(m_TabControl.SelectedTab == m_DiagramsTab) {
					vui = m_Metaview; 
				}
				else if(m_TabControl.SelectedTab == m_EgdTab) {
					vui = m_ProtocolEditControl;
				}
				else if(m_TabControl.SelectedTab == m_ModbusSlaveTab) {
					vui = m_ModbusSlaveControl; 
				}
				if(vui == null) {
					throw new GEFatalException("");
				}
				return vui.CurrentLocation;	
			}
		}

		/// <summary>
		/// Reports and changes the device connection. A null DeviceConnection reads as offline. The
		/// first read on a combo connection subscribes this window to its warning and connect
		/// events, once only. Setting the current value does nothing.
		/// </summary>
		public bool Online {
			get {
				if (Device.DeviceConnection == null) {
					return false;
				}
				// Subscription happens lazily here rather than in InitializeView, so events are
				// attached only after something has first asked about the connection state.
				if (m_NeverConnected) {
					IComboDeviceConnection connection = Device.DeviceConnection as IComboDeviceConnection;
					if (connection != null) {
						connection.ConnectionWarningEvent += new ConnectionWarningEvent(OnConnectionWarning);
						connection.ConnectionEvent += new ConnectionEvent(OnDeviceConnectEvent);
					}
					m_NeverConnected = false;
				}
				return Device.DeviceConnection.IsConnected;
			}
			set {
				// Comparing against Online also runs the getter, which ensures the event
				// subscription exists before any connect.
				if (value == Online) {
					return;
				}
				if (value) {
					ComponentProxy cp = Proxy as ComponentProxy;
					// Connecting goes through the proxy so that the usual connect path runs, while
					// disconnecting calls the connection directly.
					cp.ConnectToComponent(Device, false);
				} else {
					if (Device.DeviceConnection.IsConnected) {
						Device.DeviceConnection.Disconnect();
					}
				}
			}
		}

		/// <summary>
		/// The wait form is hidden while the question is shown. Any answer other than Yes, with No
		/// as the default, cancels the connection that raised the warning.
		/// </summary>
		public void OnConnectionWarning(object sender, string message, System.ComponentModel.CancelEventArgs ea) {
			using (new WaitForm(WaitForm.Command.Hide)) {
				DialogResult rslt = MessageBox.Show(this, message, Application.ProductName, MessageBoxButtons.YesNo,
									MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
				if (rslt != DialogResult.Yes) {
					ea.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Connection events may arrive off the UI thread. BeginInvoke queues the handling onto
		/// this form's thread without blocking the thread that raised the event.
		/// </summary>
		private void OnDeviceConnectEvent(object sender, ConnectionEventData eventData) {
			ConnectionEvent d = new ConnectionEvent(DeviceConnectEventOnMainThread);
			BeginInvoke(d, new object[] {sender, eventData});
		}
		/// <summary>
		/// Runs on the UI thread. An exception carried by the event is logged as a warning. Views
		/// then receive ComponentStatusChanged, with the current DSP command connection state as a
		/// boxed bool in the hint.
		/// </summary>
		private void DeviceConnectEventOnMainThread(object sender, ConnectionEventData eventData) {
			string sMessage = null;
			if (eventData.Exception != null) {
				sMessage = eventData.Exception.Message;
				this.ErrorContext.ReportError(Device.Location, ErrorType.Warning, sMessage);
			}
			ComponentDoc.UpdateAllViews(this, Device.DspCommandConnection.IsConnected, UpdateFlag.ComponentStatusChanged);
		}
		#endregion

		/// <summary>
		/// Sets up the Diagrams tab when the metaview loads. Without a block diagram nothing is
		/// wired, and the view stays unregistered. Otherwise the view is bound to the device and
		/// document and added as a view, and the first enabled metafile in list order is loaded as
		/// the diagram root.
		/// </summary>
		private void m_Metaview_Load(object sender, System.EventArgs e)
		{
			if(Device == null || 
				Device.DspConfig == null || 
				Device.DspConfig.DspBlockDiagram == null) {
				return;
			}
			m_Metaview.Device = Device;
			m_Metaview.Document = ComponentDoc;
			m_Metaview.ParentVector = this;
			m_Metaview.Host = new QuataTro.UI.Dsp.DspMetaViewHost(ComponentDoc, false);
			ComponentDoc.AddView(m_Metaview);
			// The file name plus ".wmf" is looked up in the DSP directory; files that are not
			// enabled are skipped.
			foreach(IDspMetaFile file in Device.DspConfig.DspBlockDiagram.DspMetaFileList) {
				if (Device.DspConfig.IsDrawingOrMenuEnabled(file.Name)) {
					string diagramPath = Path.Combine(Device.DspConfig.DspDirectoryPath, file.Name + ".wmf");
					// Recording the path here makes later requests for the same diagram reload in
					// this tab instead of opening a window.
					m_sDiagramRoot = diagramPath;
					m_Metaview.LoadMetafile(diagramPath);
					break;
				}
			}
		}

		/// <summary>
		/// Handles navigation requests raised by the metaview, and by windows opened from it. The
		/// root diagram is reloaded in the Diagrams tab and the requested symbol is found there.
		/// Any other diagram opens through MetaViewWindow, and its own OpenDiagram events are
		/// routed back here, so deeper navigation follows the same rule. The return value is false
		/// when the request was handled and not bNewFrame when opening failed.
		/// </summary>
		private bool m_Metaview_OpenDiagram(string sName, string sPath, ISymbol select, bool bNewFrame)
		{
			// Paths are compared after ToUpper, so different letter case still matches the root
			// diagram.
			if(sPath.ToUpper() == m_sDiagramRoot.ToUpper())
			{
				Activate();			  
				m_TabControl.SelectedTab = m_DiagramsTab;

				// The metafile is cleared and loaded again even when it is already showing, so
				// that the symbol search starts from a fresh load.
				m_Metaview.ClearMetafile();
				m_Metaview.LoadMetafile(sPath);
				m_Metaview.FindSymbol(select);
				m_Metaview.Invalidate();
				return false;
			}
			else
			{
				MetaView mv = MetaViewWindow.OpenMetaView(this, this, ComponentDoc, sName, sPath, Device, 
										bNewFrame, new QuataTro.UI.Dsp.DspMetaViewHost(ComponentDoc), select);
				if(mv != null)
				{
					mv.FindSymbol(select);
					// Hooking the new window to this same handler lets its links return to the
					// root tab or open more windows.
					mv.OpenDiagram += new MetaViewNavigate(m_Metaview_OpenDiagram);
					return false;
				}
				else
				{
					return !bNewFrame;
				}
			}
		}
		/// <summary>
		/// Gives the base class the software control built in the constructor.
		/// </summary>
		protected override SoftwareControl SoftwareControl {
			get { return m_SoftwareControl; }
		}

		/// <summary>
		/// When the tab changes, the aux tab info text is cleared, the hosted control gets focus
		/// and views are told which page is selected.
		/// </summary>
		private void m_TabControl_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			TabControl tabControl = sender as TabControl;
			m_AuxTabs.Info = "";
			if (tabControl != null && tabControl.SelectedTab != null) {
				// The switch matches the tab Name strings set in InitializeComponent, so renaming
				// a tab page also requires changing its case label here.
				switch (tabControl.SelectedTab.Name) {
					case "m_GeneralTab" :
						m_LS2100GeneralEditControl.Focus();
						break;
					case "m_DiagramsTab" :
						m_Metaview.Focus();
						break;
					case "m_SoftwareTab" :
						SoftwareControl.Focus();
						break;
					case "m_SettingsTab" :
						m_ParameterSettingsControl.Focus();
						break;
					case "m_DDRTab" :
						m_DDREditControl.Focus();
						break;
					case "m_EgdTab" :
						m_EgdTab.Focus();
						break;
					case "m_ModbusSlaveTab" :
						m_ModbusSlaveControl.Focus();
						break;
				}
				// Views receive ViewSelChanged with the newly selected TabPage as the hint.
				ComponentDoc.UpdateAllViews(this, tabControl.SelectedTab, UpdateFlag.ViewSelChanged);
			}
		}
	}
}
