/*
 * Builds and runs the wizard page where the user picks which controller and DSP components to
 * download to one device. The Scan button starts a background thread that connects to the device,
 * compares the running revisions with the configured ones and writes the results into the device's
 * DownloadInfo entries. A one-second UI timer polls that thread; once it has stopped, the timer
 * restores the connection state saved at scan start, reports any new errors and rebuilds the tree.
 * The tree is rebuilt from DownloadInfo each time, and check changes in the tree are written back
 * to the same DownloadInfo flags, so those entries are the state shared by scan and tree.
 * UpdateNextButton enables Next when some node is checked.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

using QuataTro.Automation;
using QuataTro.Comm;
using QuataTro.InternalInterfaces;
using QuataTro.UI.Controller;
using QuataTro.UI.Controller.ComboDeviceUI;
using QuataTro.UI.Sys;
using QuataTro.Util;

namespace QuataTro.UI.LS2100
{
	/// <summary>
	/// Summary description for LS2100DeviceDownloadWizardSelectPage.
	/// </summary>
	public class LS2100DeviceDownloadWizardSelectPage : WizardPage
	{
		/// <summary>
		/// Holds one root node for the device, with ACL and DSP group nodes below it, component
		/// nodes below those, and one channel node per component whose Tag is the DownloadInfo it
		/// edits.
		/// </summary>
		private System.Windows.Forms.TreeView m_DownloadItemsTreeView;
		private ProgressBarEx m_ScanProgressBar;
		private System.Windows.Forms.Button m_ScanButton;
		/// <summary>
		/// Set to the device's redundancy at scan start and used as the progress bar's upper bound;
		/// the scan thread steps the bar once.
		/// </summary>
		private int m_ItemsToCheck;
		private System.Windows.Forms.ToolTip m_ToolTip;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label m_ScanProgressText;
		private System.Windows.Forms.CheckBox m_ShowAllCheckBox;
		/// <summary>
		/// Polls the scan thread once a second on the UI thread; it is started together with the
		/// thread and stopped when the thread is seen stopped or aborted.
		/// </summary>
		private System.Windows.Forms.Timer m_ScanFinishWatchTimer;

		/// <summary>
		/// Null until a scan starts and set back to null by the timer tick once the thread has
		/// ended; the Scan handler uses whether it is null to decide which controls to enable or
		/// disable.
		/// </summary>
		private volatile System.Threading.Thread m_ScanningThread = null;
		/// <summary>
		/// Labels set by the Load handler from resources. LoadTree names component nodes with them
		/// and AfterCheck finds a node's component by comparing its parent's text against them, so
		/// each must stay distinct.
		/// </summary>
		private string m_BaseLoadText;									
		private string m_FirmwareText;  										
		private string m_AppCodeText;  										
		private string m_DspFirmwareText;  							
		private string m_DspBootLoaderText; 						
		private string m_DspParametersText;  	
		private Button m_SelectAllButton;
		private Button m_SelectNoneButton;
		/// <summary>
		/// Appended in parentheses to the app code channel label whenever offline app code is not
		/// No.
		/// </summary>
		private string m_RebootRequiredText;
		/// <summary>
		/// Connection state captured at scan start and restored by the timer tick after the thread
		/// ends: the address is put back, and the connection is closed if it was not open before
		/// the scan.
		/// </summary>
		private bool m_WasConnected;
		private System.Net.IPAddress m_PreviousIPAddress;
		/// <summary>
		/// Error count of the frame's error context just before the scan; the tick compares the
		/// count after the scan against it.
		/// </summary>
		private int m_ErrorsBeforeScan;

        #region Constructor
		/// <summary>
		/// Both scan flags start false, so the first forward entry to the page may trigger an
		/// automatic scan.
		/// </summary>
		public LS2100DeviceDownloadWizardSelectPage(LS2100DownloadWizard wizard)
			: base(wizard)
		{
			// 
			// Required for Windows Form Designer support
			// 

			InitializeComponent();

			// Set after InitializeComponent, which assigns the type name to Name, so this later
			// value is the one the page keeps.
			base.Name = "SelectPage";

			// Initialize ivars that need it
			m_ScanCompleted = false;
			m_ScanInProgress = false;
		}
        #endregion

        #region Private Methods
		/// <summary>
		/// Walks every root node recursively and enables Next/Finish only if at least one node
		/// anywhere is checked; an empty tree disables it.
		/// </summary>
		private void UpdateNextButton()
		{
			bool wasChecked = false;
			foreach(TreeNode node in m_DownloadItemsTreeView.Nodes)
			{
				if(IsNodeOrSubNodeChecked(node))
				{
					wasChecked = true;
					break;
				}
			}
			m_Wizard.NextOrFinishButton.Enabled = wasChecked;
		}

		/// <summary>
		/// Designer layout. The state image list is loaded here but is attached to the tree only
		/// after a scan finishes, so the tree shows no state icons before the first scan.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LS2100DeviceDownloadWizardSelectPage));
			this.m_DownloadItemsTreeView = new System.Windows.Forms.TreeView();
			this.m_ScanButton = new System.Windows.Forms.Button();
			this.m_ScanProgressBar = new QuataTro.Util.ProgressBarEx();
			this.m_ToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.m_ShowAllCheckBox = new System.Windows.Forms.CheckBox();
			this.m_ScanProgressText = new System.Windows.Forms.Label();
			this.m_ScanFinishWatchTimer = new System.Windows.Forms.Timer(this.components);
			this.m_SelectAllButton = new System.Windows.Forms.Button();
			this.m_SelectNoneButton = new System.Windows.Forms.Button();
			this.m_EqualityStateImageList = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// m_DownloadItemsTreeView
			// 
			this.m_DownloadItemsTreeView.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.m_DownloadItemsTreeView.CheckBoxes = true;
			this.m_DownloadItemsTreeView.ImageIndex = -1;
			this.m_DownloadItemsTreeView.Location = new System.Drawing.Point(16, 16);
			this.m_DownloadItemsTreeView.Name = "m_DownloadItemsTreeView";
			this.m_DownloadItemsTreeView.SelectedImageIndex = -1;
			this.m_DownloadItemsTreeView.Size = new System.Drawing.Size(264, 208);
			this.m_DownloadItemsTreeView.TabIndex = 0;
			this.m_ToolTip.SetToolTip(this.m_DownloadItemsTreeView, "Shows items that will be downloaded.");
			this.m_DownloadItemsTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.m_DownloadItemsTreeView_AfterCheck);
			// 
			// m_ScanButton
			// 
			this.m_ScanButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.m_ScanButton.Location = new System.Drawing.Point(296, 16);
			this.m_ScanButton.Name = "m_ScanButton";
			this.m_ScanButton.TabIndex = 1;
			this.m_ScanButton.Text = "Scan";
			this.m_ToolTip.SetToolTip(this.m_ScanButton, "Scan system for components that need to be downloaded.");
			this.m_ScanButton.Click += new System.EventHandler(this.m_ScanButton_Click);
			// 
			// m_ScanProgressBar
			// 
			this.m_ScanProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.m_ScanProgressBar.BackgroundColor = System.Drawing.Color.FromArgb(((System.Byte)(220)), ((System.Byte)(217)), ((System.Byte)(211)));
			this.m_ScanProgressBar.Border3D = System.Windows.Forms.Border3DStyle.Flat;
			this.m_ScanProgressBar.BorderColor = System.Drawing.SystemColors.Highlight;
			this.m_ScanProgressBar.EnableBorder3D = true;
			this.m_ScanProgressBar.ForegroundColor = System.Drawing.SystemColors.Highlight;
			this.m_ScanProgressBar.GradientEndColor = System.Drawing.Color.Empty;
			this.m_ScanProgressBar.GradientMiddleColor = System.Drawing.Color.Empty;
			this.m_ScanProgressBar.GradientStartColor = System.Drawing.Color.Empty;
			this.m_ScanProgressBar.LabelText = null;
			this.m_ScanProgressBar.Location = new System.Drawing.Point(16, 248);
			this.m_ScanProgressBar.Name = "m_ScanProgressBar";
			this.m_ScanProgressBar.ProgressTextColor = System.Drawing.Color.Empty;
			this.m_ScanProgressBar.ProgressTextHiglightColor = System.Drawing.Color.Empty;
			this.m_ScanProgressBar.ShowProgressText = true;
			this.m_ScanProgressBar.Size = new System.Drawing.Size(352, 16);
			this.m_ScanProgressBar.Smooth = true;
			this.m_ScanProgressBar.Step = 1;
			this.m_ScanProgressBar.TabIndex = 2;
			this.m_ScanProgressBar.Value = 0;
			this.m_ScanProgressBar.Visible = false;
			// 
			// m_ShowAllCheckBox
			// 
			this.m_ShowAllCheckBox.Checked = true;
			this.m_ShowAllCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_ShowAllCheckBox.Location = new System.Drawing.Point(296, 56);
			this.m_ShowAllCheckBox.Name = "m_ShowAllCheckBox";
			this.m_ShowAllCheckBox.TabIndex = 4;
			this.m_ShowAllCheckBox.Text = "Show All";
			this.m_ToolTip.SetToolTip(this.m_ShowAllCheckBox, "Show all downloadable components, not just the ones that have been identified as " +
				"needing to be downloaded.");
			this.m_ShowAllCheckBox.CheckedChanged += new System.EventHandler(this.m_ShowAllCheckBox_CheckedChanged);
			// 
			// m_ScanProgressText
			// 
			this.m_ScanProgressText.Anchor = (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right) 
				| System.Windows.Forms.AnchorStyles.Bottom);
			this.m_ScanProgressText.Location = new System.Drawing.Point(16, 232);
			this.m_ScanProgressText.Name = "m_ScanProgressText";
			this.m_ScanProgressText.Size = new System.Drawing.Size(352, 16);
			this.m_ScanProgressText.TabIndex = 3;
			this.m_ScanProgressText.Visible = false;
			// 
			// m_ScanFinishWatchTimer
			// 
			this.m_ScanFinishWatchTimer.Interval = 1000;
			this.m_ScanFinishWatchTimer.Tick += new System.EventHandler(this.m_ScanFinishWatchTimer_Tick);
			// 
			// m_SelectAllButton
			// 
			this.m_SelectAllButton.Location = new System.Drawing.Point(296, 96);
			this.m_SelectAllButton.Name = "m_SelectAllButton";
			this.m_SelectAllButton.TabIndex = 5;
			this.m_SelectAllButton.Text = "Select All";
			this.m_SelectAllButton.Click += new System.EventHandler(this.m_SelectAllButton_Click);
			// 
			// m_SelectNoneButton
			// 
			this.m_SelectNoneButton.Location = new System.Drawing.Point(296, 128);
			this.m_SelectNoneButton.Name = "m_SelectNoneButton";
			this.m_SelectNoneButton.TabIndex = 6;
			this.m_SelectNoneButton.Text = "Select None";
			this.m_SelectNoneButton.Click += new System.EventHandler(this.m_SelectNoneButton_Click);
			// 
			// m_EqualityStateImageList
			// 
			this.m_EqualityStateImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.m_EqualityStateImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_EqualityStateImageList.ImageStream")));
			this.m_EqualityStateImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// LS2100DeviceDownloadWizardSelectPage
			// 
			this.Controls.Add(this.m_SelectNoneButton);
			this.Controls.Add(this.m_SelectAllButton);
			this.Controls.Add(this.m_ShowAllCheckBox);
			this.Controls.Add(this.m_ScanProgressText);
			this.Controls.Add(this.m_ScanProgressBar);
			this.Controls.Add(this.m_ScanButton);
			this.Controls.Add(this.m_DownloadItemsTreeView);
			this.Name = "LS2100DeviceDownloadWizardSelectPage";
			this.Size = new System.Drawing.Size(384, 264);
			this.Load += new System.EventHandler(this.LS2100DeviceDownloadWizardSelectPage_Load);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Rebuilds the whole tree from the wizard's DownloadInfo for the device inside
		/// BeginUpdate/EndUpdate, so the view repaints once; the finally block keeps EndUpdate
		/// paired even if building throws. Only channel 0 and the first DownloadInfo entry get
		/// nodes, while the need flags are gathered over every entry.
		/// </summary>
		private void LoadTree()
		{
			m_DownloadItemsTreeView.BeginUpdate();

			try
			{
				m_DownloadItemsTreeView.Nodes.Clear();

				LS2100DownloadWizard wizard = m_Wizard as LS2100DownloadWizard;
				ILS2100Device device = wizard.Device;

				// The array must hold at least one entry, because element 0 is read without a
				// check.
				DownloadInfo[] dlInfoArray = wizard.DownloadInfo[device];

				int channel = 0;
				{
					DownloadInfo dlInfo = dlInfoArray[0];

					// Loop through all cards to see if any need something downloaded
					bool baseNeedsDownload = false;
					bool firmwareNeedsDownload = false;
					bool appNeedsDownload = false;
					bool dspBootLoaderNeedsDownload = false;
					bool dspFirmwareNeedsDownload = false;
					bool dspParametersNeedsDownload = false;
					// A component is shown when Show All is on, or when any entry has a need state
					// other than No or is already selected, so a selected item stays visible after
					// Show All is turned off.
					foreach(DownloadInfo info in dlInfoArray)
					{
						if(info.NeedsBaseLoad != NeedsDownloadState.No || info.BaseLoadSelected)
							baseNeedsDownload = true;

						if(info.NeedsFirmware != NeedsDownloadState.No || info.FirmwareSelected)
							firmwareNeedsDownload = true;

						if(info.NeedsAppCode != NeedsDownloadState.No || info.AppCodeSelected)
							appNeedsDownload = true;

						if(info.NeedsDspBootLoader != NeedsDownloadState.No || info.DspBootLoaderSelected)
							dspBootLoaderNeedsDownload = true;

						if(info.NeedsDspFirmware != NeedsDownloadState.No || info.DspFirmwareSelected)
							dspFirmwareNeedsDownload = true;

						if(info.NeedsDspParameters != NeedsDownloadState.No || info.DspParametersSelected)
							dspParametersNeedsDownload = true;
					}

					// controller
					string controllerStr = String.Format(ComboDeviceUIResources.Controller, device.Name);
					TreeNode controllerNode = this.m_DownloadItemsTreeView.Nodes.Add(controllerStr);
					{
						// acl 
						string aclStr = String.Format(ComboDeviceUIResources.ACLController);
						TreeNode aclControllerNode  = controllerNode.Nodes.Add(aclStr);
						// A group's icon is the largest NeedsDownloadState value among its
						// components, starting from Unknown; each component's icon is likewise the
						// largest value among its channel nodes, here only one.
						NeedsDownloadState overAllAcdNeedsDownload = NeedsDownloadState.Unknown;
						aclControllerNode.Tag = device;
						{
							// check to see if base needs downloading
							if(m_ShowAllCheckBox.Checked || baseNeedsDownload)
							{
								TreeNode checkNode = aclControllerNode.Nodes.Add(m_BaseLoadText);
								checkNode.Tag = device;
								NeedsDownloadState overAllNeedsDownload = NeedsDownloadState.Unknown;
								{
									string channelStr = String.Format(ComponentUIResources.XController, device.ChannelName(channel));
									TreeNode chanNode = checkNode.Nodes.Add(channelStr);
									// Image indexes are the state's integer value, so the order of
									// the images in the image list must follow the
									// NeedsDownloadState values.
									chanNode.SelectedImageIndex = (int) dlInfo.NeedsBaseLoad;
									chanNode.ImageIndex = (int) dlInfo.NeedsBaseLoad	;
									chanNode.Tag = dlInfo;
									// Checked comes from the stored selection, so selections
									// survive rebuilds such as toggling Show All.
									chanNode.Checked = dlInfo.BaseLoadSelected;
									if( (int)dlInfo.NeedsBaseLoad > (int) overAllNeedsDownload)
									{
										overAllNeedsDownload = dlInfo.NeedsBaseLoad;
									}
								}
								checkNode.ImageIndex = (int) overAllNeedsDownload;
								checkNode.SelectedImageIndex = (int) overAllNeedsDownload;
								if((int)overAllNeedsDownload > (int)overAllAcdNeedsDownload)
								{
									overAllAcdNeedsDownload = overAllNeedsDownload;
								}
							}
						}
						{
							if(m_ShowAllCheckBox.Checked || firmwareNeedsDownload)
							{
								TreeNode checkNode = aclControllerNode.Nodes.Add(m_FirmwareText);
								checkNode.Tag = device;
								NeedsDownloadState overAllNeedsDownload = NeedsDownloadState.Unknown;
								{
									string channelStr = String.Format(ComponentUIResources.XController, device.ChannelName(channel));
									TreeNode chanNode = checkNode.Nodes.Add(channelStr);
									chanNode.SelectedImageIndex = (int) dlInfo.NeedsFirmware;
									chanNode.ImageIndex = (int) dlInfo.NeedsFirmware	;
									chanNode.Tag = dlInfo;
									chanNode.Checked = dlInfo.FirmwareSelected;
									if( (int)dlInfo.NeedsFirmware > (int) overAllNeedsDownload)
									{
										overAllNeedsDownload = dlInfo.NeedsFirmware;
									}
								}
								checkNode.ImageIndex = (int) overAllNeedsDownload;
								checkNode.SelectedImageIndex = (int) overAllNeedsDownload;
								if((int)overAllNeedsDownload > (int)overAllAcdNeedsDownload)
								{
									overAllAcdNeedsDownload = overAllNeedsDownload;
								}
							}
						}
						{
							if(m_ShowAllCheckBox.Checked || appNeedsDownload)
							{
								TreeNode checkNode = aclControllerNode.Nodes.Add(m_AppCodeText);
								checkNode.Tag = device;
								NeedsDownloadState overAllNeedsDownload = NeedsDownloadState.Unknown;
								{
									string channelStr = String.Format(ComponentUIResources.XController, device.ChannelName(channel));
									// The reboot note is added whenever offline app code is
									// anything but No, which includes NoMatchingFilesFound before
									// any scan.
									if(dlInfo.NeedsOfflineAppCode != NeedsDownloadState.No)
									{
										channelStr += " (" + m_RebootRequiredText + ")";
									}
									TreeNode chanNode = checkNode.Nodes.Add(channelStr);
									chanNode.SelectedImageIndex = (int) dlInfo.NeedsAppCode;
									chanNode.ImageIndex = (int) dlInfo.NeedsAppCode	;
									chanNode.Tag = dlInfo;
									chanNode.Checked = dlInfo.AppCodeSelected;
									if( (int)dlInfo.NeedsAppCode > (int) overAllNeedsDownload)
									{
										overAllNeedsDownload = dlInfo.NeedsAppCode;
									}
								}
								checkNode.ImageIndex = (int) overAllNeedsDownload;
								checkNode.SelectedImageIndex = (int) overAllNeedsDownload;
								if((int)overAllNeedsDownload > (int)overAllAcdNeedsDownload)
								{
									overAllAcdNeedsDownload = overAllNeedsDownload;
								}
							}
						}
						aclControllerNode.SelectedImageIndex = (int) overAllAcdNeedsDownload;
						aclControllerNode.ImageIndex = (int) overAllAcdNeedsDownload;

						// dspxController
						TreeNode dspController =null;
						{
							string dspxStr = String.Format(ComboDeviceUIResources.DspController);
							dspController  = controllerNode.Nodes.Add(dspxStr);

							// The same running-maximum variable serves the DSP group, so it is
							// reset before the DSP components are added.
							overAllAcdNeedsDownload = NeedsDownloadState.Unknown;
							dspController.Tag = device;
							{
								dlInfo = dlInfoArray[0];
								if(m_ShowAllCheckBox.Checked || dspBootLoaderNeedsDownload)
								{
									// The boot loader row appears only when the device's DSP
									// configuration is in expert mode, even if it needs a
									// download.
									if(device.DspConfig.ExpertMode)
									{
										TreeNode checkNode = dspController.Nodes.Add(m_DspBootLoaderText);
										checkNode.Tag = device;
										NeedsDownloadState overAllNeedsDownload = NeedsDownloadState.Unknown;
										{
											string channelStr = String.Format(ComponentUIResources.XController, device.ChannelName(channel));
											TreeNode chanNode = checkNode.Nodes.Add(channelStr);
											chanNode.SelectedImageIndex = (int) dlInfo.NeedsDspBootLoader;
											chanNode.ImageIndex = (int) dlInfo.NeedsDspBootLoader	;
											chanNode.Tag = dlInfo;
											chanNode.Checked = dlInfo.DspBootLoaderSelected;
											if( (int)dlInfo.NeedsDspBootLoader > (int) overAllNeedsDownload)
											{
												overAllNeedsDownload = dlInfo.NeedsDspBootLoader;
											}
										}
										checkNode.ImageIndex = (int) overAllNeedsDownload;
										checkNode.SelectedImageIndex = (int) overAllNeedsDownload;
										if((int)overAllNeedsDownload > (int)overAllAcdNeedsDownload)
										{
											overAllAcdNeedsDownload = overAllNeedsDownload;
										}
									}
								}
								{
									if(m_ShowAllCheckBox.Checked || dspFirmwareNeedsDownload)
									{
										TreeNode checkNode = dspController.Nodes.Add(m_DspFirmwareText);
										checkNode.Tag = device;
										NeedsDownloadState overAllNeedsDownload = NeedsDownloadState.Unknown;
										{
											string channelStr = String.Format(ComponentUIResources.XController, device.ChannelName(channel));
											TreeNode chanNode = checkNode.Nodes.Add(channelStr);
											chanNode.SelectedImageIndex = (int) dlInfo.NeedsDspFirmware;
											chanNode.ImageIndex = (int) dlInfo.NeedsDspFirmware	;
											chanNode.Tag = dlInfo;
											chanNode.Checked = dlInfo.DspFirmwareSelected;
											if( (int)dlInfo.NeedsDspFirmware > (int) overAllNeedsDownload)
											{
												overAllNeedsDownload = dlInfo.NeedsDspFirmware;
											}
										}
										checkNode.ImageIndex = (int) overAllNeedsDownload;
										checkNode.SelectedImageIndex = (int) overAllNeedsDownload;
										if((int)overAllNeedsDownload > (int)overAllAcdNeedsDownload)
										{
											overAllAcdNeedsDownload = overAllNeedsDownload;
										}
									}
								}
								{
									if(m_ShowAllCheckBox.Checked || dspParametersNeedsDownload)
									{
										TreeNode checkNode = dspController.Nodes.Add(m_DspParametersText);
										checkNode.Tag = device;
										NeedsDownloadState overAllNeedsDownload = NeedsDownloadState.Unknown;
										{
											string channelStr = String.Format(ComponentUIResources.XController, device.ChannelName(channel));
											TreeNode chanNode = checkNode.Nodes.Add(channelStr);
											chanNode.SelectedImageIndex = (int) dlInfo.NeedsDspParameters;
											chanNode.ImageIndex = (int) dlInfo.NeedsDspParameters;
											chanNode.Tag = dlInfo;
											chanNode.Checked = dlInfo.DspParametersSelected;
											if( (int)dlInfo.NeedsDspParameters > (int) overAllNeedsDownload)
											{
												overAllNeedsDownload = dlInfo.NeedsDspParameters;
											}
										}
										checkNode.ImageIndex = (int) overAllNeedsDownload;
										checkNode.SelectedImageIndex = (int) overAllNeedsDownload;
										if((int)overAllNeedsDownload > (int)overAllAcdNeedsDownload)
										{
											overAllAcdNeedsDownload = overAllNeedsDownload;
										}
									}
								}
								dspController.SelectedImageIndex = (int) overAllAcdNeedsDownload;
								dspController.ImageIndex = (int) overAllAcdNeedsDownload;
							}
						}
						// The root icon takes the ACL group's index and then the DSP group's if
						// that is larger; for example ACL at 1 and DSP at 3 leave the root at 3.
						if(controllerNode != null && aclControllerNode != null)
						{
							controllerNode.SelectedImageIndex = aclControllerNode.SelectedImageIndex;
							controllerNode.ImageIndex = aclControllerNode.SelectedImageIndex;
						}
						if(controllerNode != null && dspController != null && controllerNode.ImageIndex < dspController.ImageIndex)
						{
							controllerNode.SelectedImageIndex = dspController.SelectedImageIndex;
							controllerNode.ImageIndex = dspController.SelectedImageIndex;
						}
					}
				}
				
				// Expand all nodes
				m_DownloadItemsTreeView.ExpandAll();

				// Collapse nodes that do not need to be downloaded
				if(m_ShowAllCheckBox.Checked)
				{
					// With Show All on, subtrees whose icon marks No or Unknown are collapsed
					// after the full expand, leaving only differing items open; with Show All off
					// everything stays expanded.
					foreach(TreeNode node in m_DownloadItemsTreeView.Nodes[0].Nodes)
					{
						this.CollapseSubNodeIfEqual(node);
					}
				}
			}
			finally
			{
				m_DownloadItemsTreeView.EndUpdate();
			}
		}

		/// <summary>
		/// Collapses this node if its icon index equals the No or Unknown state value, then
		/// recurses into all children either way, so a collapsed parent can still hold expanded
		/// children for when it is reopened.
		/// </summary>
		private void CollapseSubNodeIfEqual(TreeNode node)
		{
			if(node.ImageIndex == (int) NeedsDownloadState.No || node.ImageIndex == (int) NeedsDownloadState.Unknown)
				node.Collapse();

			if(node.Nodes.Count > 0)
			{
				foreach(TreeNode subNode in node.Nodes)
				{
					this.CollapseSubNodeIfEqual(subNode);
				}
			}
		}

		/// <summary>
		/// Sets the check on the node and every descendant and expands the checked ones; each
		/// assignment raises AfterCheck, which updates that node's DownloadInfo flag but stops at
		/// the reentrancy guard.
		/// </summary>
		private void SetChildNodesCheckState(TreeNode node, bool check)
		{
			node.Checked = check;
			if(check)
				node.Expand();

			foreach(TreeNode childNode in node.Nodes)
			{
				SetChildNodesCheckState(childNode, check);
			}
		}

		/// <summary>
		/// Depth-first search that returns true at the first checked node in the subtree.
		/// </summary>
		private bool IsNodeOrSubNodeChecked(TreeNode node)
		{
			if(node.Checked)
				return true;
			else
			{
				foreach(TreeNode childNode in node.Nodes)
				{
					if(IsNodeOrSubNodeChecked(childNode))
						return true;
				}
				return false;
						
			}
		}
		#endregion

		#region Event Handling
		/// <summary>
		/// Resource texts are loaded before LoadTree, because LoadTree labels nodes with them and
		/// AfterCheck matches on them.
		/// </summary>
		private void LS2100DeviceDownloadWizardSelectPage_Load(object sender, System.EventArgs e)
		{
			m_BaseLoadText = ComponentUIResources.BaseLoad;
			m_FirmwareText = GlobalResources.Firmware;
			m_AppCodeText = GlobalResources.AppCode;
			m_DspBootLoaderText = ComboDeviceUIResources.DspBootLoader;
			m_DspFirmwareText = ComboDeviceUIResources.DspFirmware;
			m_DspParametersText = GlobalResources.Parameters;
			m_RebootRequiredText = GlobalResources.RebootRequired;

			LoadTree();

			// Ensure the first item is visible
			if(m_DownloadItemsTreeView.Nodes.Count > 0)
			{
				m_DownloadItemsTreeView.Nodes[0].EnsureVisible();
			}
		}

		/// <summary>
		/// Runs for user clicks and for every programmatic Checked change. The first part runs on
		/// every call, nested ones included: a channel node writes its check into the DownloadInfo
		/// flag chosen by its parent's text, and checking base load or firmware also checks the
		/// components after it. Only the outermost call then copies the check down to descendants
		/// and up to the parent.
		/// </summary>
		private void m_DownloadItemsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
		{
			LS2100DownloadWizard wizard = m_Wizard as LS2100DownloadWizard;
			{
				if(e.Node.Parent != null)
				{
					if(e.Node.Tag is DownloadInfo)
					{
						DownloadInfo downloadInfo = e.Node.Tag as DownloadInfo;

						// base
						if(e.Node.Parent.Text == m_BaseLoadText)
						{
							// If check then also check corresponding cards in other racks
							if(e.Node.Checked)
							{
								// Checking a base load or firmware channel checks the channel at
								// the same index under every later sibling component. Under the
								// ACL group, with all components shown, base load is followed by
								// firmware and app code, which matches the scan's rule that a base
								// load forces those downloads.
								int channelNum = e.Node.Parent.Nodes.IndexOf(e.Node);
								for(int i = e.Node.Parent.Parent.Nodes.IndexOf(e.Node.Parent) +1; i < e.Node.Parent.Parent.Nodes.Count; ++i)
								{
									e.Node.Parent.Parent.Nodes[i].Nodes[channelNum].Checked = true;

									TreeNode node = e.Node.Parent.Parent.Nodes[i].Nodes[channelNum];
									while(node != null)
									{
										node.Expand();
										node = node.Parent;
									}
								}
							}
							downloadInfo.BaseLoadSelected = e.Node.Checked;
						}
							// firmware
						else if(e.Node.Parent.Text == m_FirmwareText)
						{
							// If check then also check corresponding cards in other racks
							if(e.Node.Checked)
							{
								int channelNum = e.Node.Parent.Nodes.IndexOf(e.Node);
								for(int i = e.Node.Parent.Parent.Nodes.IndexOf(e.Node.Parent) +1; i < e.Node.Parent.Parent.Nodes.Count; ++i)
								{
									e.Node.Parent.Parent.Nodes[i].Nodes[channelNum].Checked = true;

									TreeNode node = e.Node.Parent.Parent.Nodes[i].Nodes[channelNum];
									while(node != null)
									{
										node.Expand();
										node = node.Parent;
									}
								}
							}
							downloadInfo.FirmwareSelected = e.Node.Checked;
						}
							// appCode
						else if(e.Node.Parent.Text.StartsWith(m_AppCodeText))
						{
							downloadInfo.AppCodeSelected = e.Node.Checked;
						}
							// dsp boot
						else if(e.Node.Parent.Text == m_DspBootLoaderText)
						{
							downloadInfo.DspBootLoaderSelected = e.Node.Checked;
						}
							// dsp firmware
						else if(e.Node.Parent.Text == m_DspFirmwareText)
						{
							downloadInfo.DspFirmwareSelected = e.Node.Checked;
						}
							// dsp parameters
						else if(e.Node.Parent.Text == m_DspParametersText)
						{
							downloadInfo.DspParametersSelected = e.Node.Checked;
						}
					}
					else if(e.Node.Text == m_BaseLoadText)
					{
						if(e.Node.Checked)
						{
							e.Node.Expand();

							for(int i = e.Node.Parent.Nodes.IndexOf(e.Node) + 1; i < e.Node.Parent.Nodes.Count; ++i)
							{
								e.Node.Parent.Nodes[i].Checked = true;

								TreeNode node = e.Node.Parent.Nodes[i];
								while(node != null)
								{
									node.Expand();
									node = node.Parent;
								}
							}
						}
					}
					else if(e.Node.Text == m_FirmwareText)
					{
						if(e.Node.Checked)
						{
							e.Node.Expand();

							for(int i = e.Node.Parent.Nodes.IndexOf(e.Node) + 1; i < e.Node.Parent.Nodes.Count; ++i)
							{
								e.Node.Parent.Nodes[i].Checked = true;

								TreeNode node = e.Node.Parent.Nodes[i];
								while(node != null)
								{
									node.Expand();
									node = node.Parent;
								}
							}
						}
					}
				}
			}

			// Make all child nodes check states the same
			if(m_InAfterCheck) 
			{
				return;
			}
			// Set before cascading, so the AfterCheck calls raised by the child and parent
			// assignments below return early instead of cascading again; it is cleared afterwards
			// so the next user click cascades.
			m_InAfterCheck = true;

			foreach(TreeNode node in e.Node.Nodes)
			{
				SetChildNodesCheckState(node, e.Node.Checked);
			}
		
			{

				// Make parent node the same check state if needed
				if(e.Node.Parent != null && e.Node.Parent.Checked != e.Node.Checked)
				{
					// Check this node only if all child nodes are checked
					bool parentChecked = true;
					foreach(TreeNode childNode in e.Node.Parent.Nodes)
					{
						if(!childNode.Checked)
						{
							parentChecked = false;
							break;
						}
					}

					// The parent is checked only when all its children are, so unchecking one
					// child unchecks it. The parent's own AfterCheck still runs its per-node part
					// but does not cascade further, because the guard is still set.
					e.Node.Parent.Checked = parentChecked;
				}

				m_InAfterCheck = false;

				// Next is updated only here, on the outermost call, after all cascaded changes are
				// in place.
				UpdateNextButton();
			}
		}

		/// <summary>
		/// Set by the timer tick when a scan thread has ended, including after an abort; once set,
		/// OnEntered no longer starts automatic scans.
		/// </summary>
		private bool m_ScanCompleted = false;
		private ImageList m_EqualityStateImageList;
		/// <summary>
		/// True from scan start until the tick finishes the scan or the user confirms an abort; the
		/// Scan handler uses it to choose between starting and aborting.
		/// </summary>
		private volatile bool m_ScanInProgress = false;
		/// <summary>
		/// Reentrancy guard for AfterCheck, so that cascaded check changes do not cascade again.
		/// </summary>
		private bool m_InAfterCheck = false;

		/// <summary>
		/// Called when user navigates to this wizard page
		/// </summary>
		/// <param name="next">true if user is coming from the previous wizard page, false if user is coming from the next wizard page</param>
		public override void OnEntered(bool next)
		{
			// Scan (if have not done so) if user is going right to this screen and user wants to automate
			if(next && !m_ScanCompleted && (bool) ToolboxGlobal.Values[@"Application\MarkVIe\AutoScanDownload"])
			{
				// PerformClick goes through the same handler as a user click, so an automatic scan
				// sets up the controls and saves the connection state the same way; the global
				// setting is cast to bool and must hold one.
				m_ScanButton.PerformClick();
			}

			// Called after a possible scan start, so Next reflects the current checks.
			UpdateNextButton();
			base.OnEntered(next);
		}

		private void m_ShowAllCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// Rebuilds from DownloadInfo, so items hidden and shown again keep their selections.
			this.LoadTree();
		}

		private void m_SelectAllButton_Click(object sender, System.EventArgs e)
		{
			// Checking or unchecking the single root node cascades through AfterCheck to every
			// node below it and to each DownloadInfo flag.
			foreach(TreeNode node in m_DownloadItemsTreeView.Nodes)
			{
				node.Checked = true;
			}
		}

		private void m_SelectNoneButton_Click(object sender, System.EventArgs e)
		{
			foreach(TreeNode node in m_DownloadItemsTreeView.Nodes)
			{
				node.Checked = false;
			}
		}

		/// <summary>
		/// Does nothing until the scan thread reaches Stopped or Aborted; only then does it finish
		/// the scan on the UI thread.
		/// </summary>
		private void m_ScanFinishWatchTimer_Tick(object sender, System.EventArgs e)
		{
			if(m_ScanningThread != null)
			{
				if(m_ScanningThread.ThreadState == System.Threading.ThreadState.Stopped || m_ScanningThread.ThreadState == System.Threading.ThreadState.Aborted)
				{
					this.m_ScanFinishWatchTimer.Stop();
					m_ScanCompleted = true;
					m_ScanningThread = null;
					
					// Icons are attached only now that the need states hold scan results.
					this.m_DownloadItemsTreeView.ImageList = m_EqualityStateImageList;
					this.LoadTree();

					// Next is enabled here and then recomputed from the checks by UpdateNextButton
					// below.
					m_Wizard.NextOrFinishButton.Enabled = true;
					m_Wizard.BackButton.Enabled = true;
					m_Wizard.ButtonCancel.Enabled = true;
					m_DownloadItemsTreeView.Enabled = true;
					m_ScanProgressBar.Visible = false;
					m_ScanProgressText.Visible = false;

					m_ScanButton.Text = GlobalResources.Scan;
					this.UpdateNextButton();

					m_ScanInProgress = false;
					m_Wizard.Cursor = Cursors.Default;
					m_ScanButton.Cursor = Cursors.Default;						

					// Figure out how many errors may have occured on controller scan					
					LS2100DownloadWizard wizard = m_Wizard as LS2100DownloadWizard;
					
					IErrorContext ec = (wizard.Owner as ControllerFrameWnd).ErrorContext;					
					// Example: 3 errors before the scan and 5 now reports 2; no message appears
					// when the count did not grow.
					if(ec.Errors > m_ErrorsBeforeScan)
					{
						int numErrors = ec.Errors - m_ErrorsBeforeScan;
						string errorString = String.Format(ComponentUIResources.ScanErrors, numErrors);
						MessageBox.Show(wizard, errorString, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}

					// The connection gets back the address and state it had before the scan.
					wizard.Device.DeviceConnection.IPAddress = m_PreviousIPAddress;
					// Runs after every finished scan, aborted or not, because the scan thread
					// changes the address and connects.
					if(!m_WasConnected)
						wizard.Device.DeviceConnection.Cmd.Disconnect();
				}
			}
		}

		/// <summary>
		/// Serves both start and abort. Starting saves the connection state, clears all selections
		/// and launches the scan thread. Aborting asks for confirmation first, waits for the thread
		/// and rebuilds the tree.
		/// </summary>
		private void m_ScanButton_Click(object sender, System.EventArgs e)
		{
			LS2100DownloadWizard wizard = m_Wizard as LS2100DownloadWizard;
			ILS2100Device device = wizard.Device;
			IErrorContext ec = (wizard.Owner as ControllerFrameWnd).ErrorContext;

			// An abort is confirmed first; No leaves the running scan and its controls as they are.
			if(m_ScanInProgress)
			{
				// Confirm the action
				string question = ComponentUIResources.QuestionAbortScan;
				if(MessageBox.Show(this, question, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
				{
					return;
				}
			}

			// These lines serve both paths. When starting, the thread field is null, so Next,
			// Back, Cancel and the tree are disabled and progress is shown. On a confirmed abort
			// it is still set, so they are re-enabled and progress is hidden.
			wizard.NextOrFinishButton.Enabled = m_ScanningThread != null;
			wizard.BackButton.Enabled = m_ScanningThread != null;
			wizard.ButtonCancel.Enabled = m_ScanningThread != null;
			m_DownloadItemsTreeView.Enabled = m_ScanningThread != null;
			m_ScanProgressBar.Visible = m_ScanningThread == null;
			m_ScanProgressText.Visible = m_ScanningThread == null;

			// Determine if the scan is to start
			if(!m_ScanInProgress)
			{
				m_ScanInProgress = true;
				m_Wizard.Cursor = Cursors.WaitCursor;
				m_ScanButton.Cursor = Cursors.Default;

				// Start the scan
				m_WasConnected = device.DeviceConnection.IsConnected;
				// Saved before the address can be replaced, so the tick can restore it.
				m_PreviousIPAddress = device.DeviceConnection.IPAddress;

				if(m_PreviousIPAddress == null)
				{
					// With no address set, the first adapter's address at index 0 is used.
					device.DeviceConnection.IPAddress = device.NetworkAdapters[0].GetIPAddress(0);
				}

				m_ScanButton.Text = GlobalResources.Abort;
				// Unchecking the root clears every selection flag through AfterCheck before the
				// scan writes new ones.
				foreach(TreeNode node in m_DownloadItemsTreeView.Nodes)
				{
					node.Checked = false;
				}
				m_ItemsToCheck = device.Redundancy;
				m_ScanProgressBar.SetRange(0, m_ItemsToCheck, 0);

				// Figure out how many scan errors exist now so after scan we can tell if scan error occured
				m_ErrorsBeforeScan = ec.Errors;

				// The thread runs CheckItemsForDownload in a single-threaded apartment and as a
				// background thread, so it does not keep the process alive; the timer starts with
				// it to detect its end.
				ThreadStart scanThreadStart = new ThreadStart(CheckItemsForDownload);				
				m_ScanningThread = new Thread(scanThreadStart);
				m_ScanningThread.SetApartmentState(ApartmentState.STA);
				m_ScanningThread.Name = "Download Scan";
				m_ScanningThread.IsBackground = true;
				m_ScanningThread.Start();
				m_ScanFinishWatchTimer.Start();
			}
			else
			{
				// Abort the scan
				if(m_ScanInProgress == true)
				{
					// The thread itself is not signalled; Join blocks the UI thread for up to
					// 30000 ms while it ends.
					m_ScanInProgress = false;
					m_Wizard.Cursor = Cursors.WaitCursor;
					m_ScanButton.Cursor = Cursors.WaitCursor;

					// Wait for the scanning thread to finish
					if(m_ScanningThread != null)
					{
						m_ScanningThread.Join(30000);
					}

					m_ScanButton.Text = GlobalResources.Scan;

					// Update Gui
					{
						string str = ComponentUIResources.DownloadScanAbortedByUser;
						ec.ReportError(device.Location, ErrorType.Warning, str);

						// Rebuilt now; the tick rebuilds again, with icons, once it sees the
						// thread has ended.
						this.LoadTree();
					}
				}
			}
		}

		#endregion

		#region Scan Members and Methods

		/// <summary>
		/// Checks all appropriate netlinx components to see what items should be downloaded.
		///   The items are appropriately disabled and checked to give the user an idea of what 
		///   needs to download and what needs to be overridden by the user.
		///   NOTE: This method should be running on its own thread.
		/// </summary>
		private void CheckItemsForDownload()
		{			
			// Scans channel 0 only. It fills the first DownloadInfo entry with controller results
			// and then DSP results, and ignores both return values, so failures show only through
			// the error context and the NoMatchingFilesFound states left behind.
			LS2100DownloadWizard wizard = m_Wizard as LS2100DownloadWizard;
			ILS2100Device device = wizard.Device;
			IErrorContext ec = (wizard.Owner as ControllerFrameWnd).ErrorContext;

			// start doing scan
			int channel = 0;
			DownloadInfo[] dlInfoArray = wizard.DownloadInfo[device];
			{
				INetworkAdapter adapter = device.NetworkAdapters[0];

				// Let scan know what is going on by updateing progress bar text; the label belongs to
				// the UI thread, so the text is set there.
				string progressText = String.Format(ComponentUIResources.ScanningForDownloadNeeded, device.Name, device.ChannelName(channel));
				m_ScanProgressText.BeginInvoke(new MethodInvoker(delegate { m_ScanProgressText.Text = progressText; }));

				// check ld modules
				FillOutDownloadInfoForController(device, channel, dlInfoArray[channel]);
				// Runs even when the controller check failed; it reads through the DSP command
				// connection.
				FillOutDownloadInfoForDspx(device, channel, dlInfoArray[channel]);

				// Increment progress bar
				m_ScanProgressBar.PerformStep();

                // Do a refresh so we don't hang so long on a refresh as reading the file's bangs in takes a while
                this.BeginInvoke(new MethodInvoker(this.Refresh));
			}
		}

		/// <summary>
		/// Starts the four controller items at NoMatchingFilesFound, so any early return leaves
		/// them there. Returns false on an unusable owner, a failed connect or a failed read, and
		/// true otherwise, including for connection types it does not recognise, which keep the
		/// initial states.
		/// </summary>
		private bool FillOutDownloadInfoForController(ILS2100Device device, int channel, DownloadInfo dlInfo)
		{
			dlInfo.NeedsBaseLoad		 = NeedsDownloadState.NoMatchingFilesFound;
			dlInfo.NeedsFirmware		 = NeedsDownloadState.NoMatchingFilesFound;
			dlInfo.NeedsAppCode			 = NeedsDownloadState.NoMatchingFilesFound;
			dlInfo.NeedsOfflineAppCode	 = NeedsDownloadState.NoMatchingFilesFound;

			LS2100DownloadWizard wizard = this.m_Wizard as LS2100DownloadWizard;
			if(wizard == null || wizard.Owner == null || !(wizard.Owner is ControllerFrameWnd))
			{
				return false;
			}

			ComponentFrameWnd frameWnd = wizard.Owner as ControllerFrameWnd;
			IErrorContext errorContext = frameWnd.ErrorContext;
		
			// Find out the sdi connection setting
			device.DeviceConnection.Cmd.Disconnect();
			INetworkAdapter adapter = device.NetworkAdapters[0];
			// The connection is closed and reopened on the channel's adapter address so the scan
			// talks to that channel; the tick later restores the saved address.
			device.DeviceConnection.IPAddress = adapter.GetIPAddress(channel);
			try
			{
				device.DeviceConnection.Cmd.Connect();
				// Connect can fail without throwing. In that case the close exception's message is
				// reported if there is one; otherwise the failure goes unreported and the method
				// returns false.
				if(!device.DeviceConnection.Cmd.IsConnected)
				{
					if(device.DeviceConnection.Cmd.ExceptionThatCausedClose != null)
					{
						string errorMsg = String.Format(DeviceCommunicationsResources.ErrorConnectingToController, device.Name, device.ChannelName(channel), "");
						errorMsg += " " + device.DeviceConnection.Cmd.ExceptionThatCausedClose.Message;
						errorContext.ReportError(device, ErrorType.NonFatal, errorMsg);
					}
					return false;
				}	
			}
			catch(Exception e)
			{
				errorContext.ReportError(device, ErrorType.NonFatal, e.Message);
				return false;
			}

			// Only EGD connections are read in detail; GSOE and NSSP connections cannot reach the
			// revisions, so they mark their items as needed.
			if(device.DeviceConnection.Cmd.ConnectionType == SdiConnectionType.Egd)
			{
				// At this point we should be already logged on
				IApplicationRevision applRev = null;

				ICommandReturn cr = device.DeviceConnection.Cmd.GetApplicationRevision(out applRev);
				if(!cr.OK) 
				{
					errorContext.ReportError(device, ErrorType.NonFatal, cr.Message);
					return false;
				}

				bool onlineDownloadDisabled = !(bool) ToolboxGlobal.Values[@"Application\MarkVIe\EnableOnlineDownload"];

				// check app
				{
					// App code matches only when both the running and the active-flash minor
					// revisions equal the configured minor revision, compared by their Seconds;
					// any difference makes it Yes and selects it.
					dlInfo.AppCodeSelected = !(applRev.RunningMinorRev.Seconds == device.MinorRevision.Seconds && applRev.ActiveFlashMinorRev.Seconds == device.MinorRevision.Seconds);

					dlInfo.NeedsAppCode = (applRev.RunningMinorRev.Seconds == device.MinorRevision.Seconds && applRev.ActiveFlashMinorRev.Seconds == device.MinorRevision.Seconds)
						? NeedsDownloadState.No
						: NeedsDownloadState.Yes;

					// Offline app code is avoided only when both major revisions match and the
					// online-download setting is on; with the setting off, offline app code is
					// always Yes.
					dlInfo.NeedsOfflineAppCode = (applRev.RunningMajorRev.Seconds == device.MajorRevision.Seconds && applRev.ActiveFlashMajorRev.Seconds == device.MajorRevision.Seconds && !onlineDownloadDisabled)
						? NeedsDownloadState.No
						: NeedsDownloadState.Yes;

				}

				// firmware
				ISdiRevInfo[] revInfos = null;
				cr = device.DeviceConnection.Cmd.GetRevs(out revInfos);
	
				if(!cr.OK) 
				{
					errorContext.ReportError(device, ErrorType.NonFatal, cr.Message);
					return false;
				}
						
				try
				{
					// Revision names are matched exactly as given; unknown names are traced and
					// ignored, and an expected name missing from the list leaves its item at
					// NoMatchingFilesFound.
					foreach(ISdiRevInfo rev in revInfos)
					{
						switch(rev.Name)
						{
							case @"MK6E":
							case @"LS2100":
							{
								// The configured product version is cut down to characters 1-2,
								// 4-5 and 7-9; for example "V01.02.003" gives "0102003", which
								// must equal the reported revision text. ProductVersion must be at
								// least 10 characters long or Substring throws.
								string pd = device.ProductVersion.Substring(1, 2);
								pd += device.ProductVersion.Substring(4, 2);
								pd += device.ProductVersion.Substring(7, 3);

								dlInfo.NeedsFirmware = (pd == rev.Revision)
									? NeedsDownloadState.No
									: NeedsDownloadState.Yes;

								dlInfo.FirmwareSelected = (dlInfo.NeedsFirmware == NeedsDownloadState.Yes);

								// if firmware needed then app code has to be sent too
								if(dlInfo.NeedsFirmware == NeedsDownloadState.Yes)
								{
									// A firmware mismatch forces app code and offline app code to
									// Yes, overriding the earlier revision comparison.
									dlInfo.NeedsAppCode = NeedsDownloadState.Yes;
									dlInfo.AppCodeSelected = true;
									dlInfo.NeedsOfflineAppCode = NeedsDownloadState.Yes;
								}
								break;
							}
							case @"BASELOAD" :
							{
								// Check baseload version  (minor.build.rev)
								IControllerDeviceInternal controllerDeviceInternal = device as IControllerDeviceInternal;
								
								// Do some parsing of path to get version embeded in file name
								string baseloadPath = controllerDeviceInternal.BaseLoadImagePath;

								// Only the file name without its extension is kept, so the version
								// must sit at the end of that name.
								baseloadPath = Path.GetFileNameWithoutExtension(baseloadPath);

								// file name is in the form of minver.build.rev =(   --->  0308 02 04.mla
								if(baseloadPath.Length > 8)		// Has version info?
								{
									// get last 8 chars of string which is the version string part
									StringBuilder baseloadVerSb = new StringBuilder(baseloadPath.Substring(baseloadPath.Length - 8));

									// add dots
									baseloadVerSb.Insert(4, '.');
									// The last eight characters get dots at index 4 and then 7,
									// the second index counting the first dot: "03080204" becomes
									// "0308.02.04". That text must match the reported revision
									// exactly.
									baseloadVerSb.Insert(7, '.');

									string baseloadVersion = baseloadVerSb.ToString();
									dlInfo.NeedsBaseLoad = (baseloadVersion == rev.Revision)
										? NeedsDownloadState.No
										: NeedsDownloadState.Yes;

									dlInfo.BaseLoadSelected = (dlInfo.NeedsBaseLoad == NeedsDownloadState.Yes);

									// if baseload needed then firmware and app code have to be sent too
									if(dlInfo.NeedsBaseLoad == NeedsDownloadState.Yes)
									{
										// A base load mismatch marks firmware and app code as
										// needed; selecting them is forced after the loop.
										dlInfo.NeedsFirmware = NeedsDownloadState.Yes;
										dlInfo.NeedsAppCode = NeedsDownloadState.Yes;
										dlInfo.NeedsOfflineAppCode = NeedsDownloadState.Yes;
									}
								}
								else
								{
									// A name of 8 characters or fewer leaves the loop through this
									// exception, and the revisions after it are not checked.
									throw new GEFatalException("Bad version string " + baseloadPath);
								}
								break;
							}
							default:
								GeTrace.WriteLine("Unknown sdiRev type : " + rev.Name);
								break;
						}
					}
				}
				catch(ApplicationException ex)
				{
					// An ApplicationException from the loop is shown in a message box and the
					// method returns false, skipping the control-state check.
					ExceptionMessageBox.Show(this, ex);
					return false;
				}

				// if baseload needed then force appcode and firmware to be sent	
				if(dlInfo.BaseLoadSelected)
				{
					// Applies whenever base load is selected, whichever step selected it.
					dlInfo.FirmwareSelected = true;
					dlInfo.AppCodeSelected = true;
				}

				// Determine if controller is not in 'controlling' state which means should ask user for offline download cuz
				// if we don't we will declare all different redundancy cards different downloads until try to switch over to controlling
				// state

				// Get control state of controller
				string controlStateSym = "ControlState_" + device.ChannelName(channel);	// name of symbol
				// The symbol name is "ControlState_" plus the channel name; a missing symbol or an
				// unread value counts as not controlling.
				IControllerVariable controlStateVar = device.Symbols[controlStateSym] as IControllerVariable;

				// Make sure we have controlState 
				object varValue = null;
				if(controlStateVar != null)
				{
					// The symbol's address is parsed from hexadecimal text and then read from the
					// device.
					UInt32 addr = UInt32.Parse(controlStateVar.Address, System.Globalization.NumberStyles.HexNumber);
					device.DeviceConnection.Cmd.GetVariableValue(addr, out varValue);
				}
				if(varValue != null)
				{
					// The raw value must be a UInt16 and is formatted as uppercase hex of at least
					// two digits, so 10 becomes "0A" and 300 becomes "12C", to match the codes of
					// the configured control states.
					string controlStateCode = ((UInt16) varValue).ToString("X2");		// convert to string cuz enum below is a string

					// Look for matching controlstate to find out the string, to make it easier to understand
					IControlState cs = null;
					foreach(IControlState tmpControlstate in device.ControlStates)
					{
						if(tmpControlstate.Code == controlStateCode)
						{
							cs = tmpControlstate;
							break;
						}
					}

					// Now switch on controlstate
					if( cs == null || (cs.Name != "Controlling" && cs.Name != "Online Loading Complete" ))
					{
						// Any state other than the two named ones, or a code with no configured
						// match, requires an offline app code download.
						dlInfo.NeedsOfflineAppCode = NeedsDownloadState.Yes;
					}
				}
				else
				{
					dlInfo.NeedsOfflineAppCode = NeedsDownloadState.Yes;
				}
			}
			else if(device.DeviceConnection.Cmd.ConnectionType == SdiConnectionType.Gsoe)
			{
				// If in gsoe they can't get into the lower hardware so we can't tell if baseload, appcode or firmware downloads needed
				// so just say that they do
				dlInfo.NeedsBaseLoad = NeedsDownloadState.Yes;
				dlInfo.BaseLoadSelected = true;
			
				dlInfo.NeedsFirmware = NeedsDownloadState.Yes;
				dlInfo.FirmwareSelected = true;
			
				dlInfo.NeedsAppCode = NeedsDownloadState.Yes;
				dlInfo.NeedsOfflineAppCode = NeedsDownloadState.Yes;
				dlInfo.AppCodeSelected = true;
			}
			else if(device.DeviceConnection.Cmd.ConnectionType == SdiConnectionType.NSsp)
			{
				// If in ssp they can't get into the lower hardware so we can't tell what firmware is running so
				// say that it needs to be downloaded
				dlInfo.NeedsFirmware = NeedsDownloadState.Yes;
				// Base load is not set here and keeps NoMatchingFilesFound.
				dlInfo.FirmwareSelected = true;

				dlInfo.NeedsAppCode = NeedsDownloadState.Yes;
				dlInfo.NeedsOfflineAppCode = NeedsDownloadState.Yes;
				dlInfo.AppCodeSelected = true;
			}

			return true;
		}

		/// <summary>
		/// Resets the three DSP items to NoMatchingFilesFound and unselected. It then decides
		/// firmware and boot loader from the running revision info, and parameters from checksums
		/// and the device name.
		/// </summary>
		private bool FillOutDownloadInfoForDspx(ILS2100Device device, int channel, DownloadInfo di)
		{
			// init
			di.NeedsDspBootLoader = NeedsDownloadState.NoMatchingFilesFound;
			di.NeedsDspFirmware = NeedsDownloadState.NoMatchingFilesFound;
			di.NeedsDspParameters = NeedsDownloadState.NoMatchingFilesFound;
			di.DspBootLoaderSelected = di.DspFirmwareSelected = di.DspParametersSelected = false;

			// get enclosing wizard and frame
			LS2100DownloadWizard wizard = this.m_Wizard as LS2100DownloadWizard;
			if(wizard == null || wizard.Owner == null || !(wizard.Owner is ControllerFrameWnd))
			{
				return false;
			}

			ComponentFrameWnd frameWnd = wizard.Owner as ControllerFrameWnd;
			IErrorContext errorContext = frameWnd.ErrorContext;

			// get firmware version
			string targetDspBootLoaderVersion = "";
			// The targets come from configuration: the product version, the configured firmware
			// ident and, below, the pattern's boot monitor version. The running values come from
			// DeviceFirmwareInfo.
			string targetDspFirmwareVersion = wizard.Device.ProductVersion;
			string targetDspFirmwareDateTimeCode = device.DspConfig.DspPatternProperties.FirmwareIdent;

			// get running firmware data
			string firmwareType = "";
			string firmwareVersion = "";
			// The third out value is the running boot monitor version, despite the local's name;
			// it is compared against the configured boot monitor version below.
			if(DeviceFirmwareInfo(out firmwareType, out firmwareVersion, out targetDspBootLoaderVersion)) 
			{
				// decide if firmware needs download
				if( targetDspFirmwareVersion == firmwareVersion && targetDspFirmwareDateTimeCode == firmwareType)
				{
					// Both the version and the firmware type must match; either difference selects
					// firmware.
					di.NeedsDspFirmware = NeedsDownloadState.No;
				}
				else
				{
					di.NeedsDspFirmware = NeedsDownloadState.Yes;
					di.DspFirmwareSelected = true;
				}

				// decide if boot loader needs download
				if(device.DspConfig.DspPatternProperties.BootMonitorVersion == targetDspBootLoaderVersion)
				{
					di.NeedsDspBootLoader = NeedsDownloadState.No;
				}
				else
				{
					di.NeedsDspBootLoader = NeedsDownloadState.Yes;
					di.DspBootLoaderSelected = true;
				}
			}
			else
			{
				// cound not decide, reset download info
				di.NeedsDspBootLoader = NeedsDownloadState.NoMatchingFilesFound;
				di.NeedsDspFirmware = NeedsDownloadState.NoMatchingFilesFound;
			}

			// decide if parameters needs download
			if(firmwareVersion == string.Empty || firmwareVersion == null)
			{
				// An empty version, as left by a failed read of revision info, stops here with
				// parameters undecided and returns false.
				di.NeedsDspParameters = NeedsDownloadState.NoMatchingFilesFound;
				return false;
			}

			if(di.DspFirmwareSelected)
			{
				// New DSP firmware always brings parameters along; the selection set here is kept
				// whatever the checksums decide about need below.
				di.NeedsDspParameters = NeedsDownloadState.Yes;
				di.DspParametersSelected = true;
			}

			// check device ID with this.device ID
			bool deviceIdEqual = VerifyDeviceId(device);

			// check for parameter equality
			Tristate checkSumsEqual = wizard.Device.DeviceChecksumsAreEqual();

			// Checksums False gives Yes; True gives No; Unknown gives Yes only when the name read
			// from the DSP differs or cannot be read, and No otherwise.
			if(checkSumsEqual == Tristate.Unknown)
			{
				if(!deviceIdEqual)
				{
					di.NeedsDspParameters = NeedsDownloadState.Yes;
					di.DspParametersSelected = true;
				}
				else
				{
					// cannot decide, stay with default selection
					di.NeedsDspParameters = NeedsDownloadState.No;
				}
			}
			else
			{
				if(checkSumsEqual == Tristate.False)
				{
					di.NeedsDspParameters = NeedsDownloadState.Yes;
					di.DspParametersSelected = true;
				}
				else
				{
					// Equal checksums need no parameter download.
					di.NeedsDspParameters = NeedsDownloadState.No;
				}
			}

			return true;
		}

		private bool VerifyDeviceId(ILS2100Device device)
		{
			// on serial connection the dsp device does not exist, dispatch to controller
			ICatalogInfo catInfo;

			// Reads catalog info over the DSP command connection; a failed read is reported as
			// fatal with no location and counts as a mismatch.
			ICommandReturn cr = device.DspCommandConnection.ReadCatalogInfo(out catInfo);
			if(!cr.OK) 
			{
				device.ErrorContext.ReportError(null, ErrorType.Fatal, cr.Message);
				return false;
			}
			
			// Names compare without regard to case, so "Drive1" equals "DRIVE1".
			if(String.Compare(device.Name, catInfo.Name, true) == 0)
			{
				return true;
			}

			return false;
		}

		#endregion

		/// <summary>
		/// Determines the firmware type and version running an the controller device
		/// </summary>
		/// <param name="firmwareType"></param>
		/// <param name="firmwareVersion"></param>
		/// <param name="bootMonitorVersion"></param>
		/// <returns>true is successfull, fals otherwise</returns>
		public bool DeviceFirmwareInfo(out string firmwareType, out string firmwareVersion, out string bootMonitorVersion)
		{
			// init
			firmwareType = "";
			// Outputs are set to empty first, so the early returns leave them empty.
			firmwareVersion = "";
			bootMonitorVersion = "";

			// make sure that we do have a proper wizard object
			LS2100DownloadWizard wizard = this.m_Wizard as LS2100DownloadWizard;
			if(wizard == null || wizard.Owner == null || !(wizard.Owner is ControllerFrameWnd))
			{
				return false;
			}

			// get the device
			ILS2100Device device = wizard.Device;
			if(device == null) 
				return false;

			// init device data
			firmwareType = "";
			firmwareVersion = "";
			bootMonitorVersion = "";

			// make sure we are connected (and stay connected)
			if(!device.DspCommandConnection.IsConnected)
			{
				// This method does not connect; a closed DSP command connection returns false, and
				// the caller then treats firmware and boot loader as undecided.
				return false;
			}
			
			// get device firmware information
			DateTime firmwareDateTime;
			// Revision info supplies the type and version; its date is read but not used. The boot
			// monitor read then supplies bootMonitorVersion, and either failed command returns
			// false.
			ICommandReturn cr = device.DspCommandConnection.ReadRevisionInfo(out firmwareType, out firmwareVersion, out firmwareDateTime);
			if(!cr.OK)
				return false;

			// read boot monitor revision
			string bootLoaderMonitor = "";
			DateTime bootLoaderDateTime;
			cr = device.DspCommandConnection.ReadBootMonitorRevision(out bootLoaderMonitor, out bootMonitorVersion, out bootLoaderDateTime);
			if(!cr.OK)
				return false;

			return true;
		}
	}
}
