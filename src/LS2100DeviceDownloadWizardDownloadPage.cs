/*
 * Runs the selected downloads to one LS2100 device on a background STA thread while the UI thread
 * watches for the end of the run. The Start button toggles m_DownloadInProgress. The first click
 * sizes the overall bar, locks wizard navigation, starts DoDownloads and starts a one-second
 * timer. A second click clears the flag, and the worker checks it between steps and stops after
 * the current step. DoDownloads clears per-channel status in the wizard's DownloadInfo table, runs
 * the controller steps on channel 0 and then the DSP steps. When the timer sees the thread
 * stopped, it unlocks navigation and reports the error and warning counts.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.IO;

using QuataTro.Util;
using QuataTro.Automation;
using QuataTro.Comm.Controller;
using QuataTro.UI.Controller;
using QuataTro.UI.Controller.ComboDeviceUI;
using QuataTro.UI.Sys;
using QuataTro.UI.DeviceCollection;

namespace QuataTro.UI.LS2100
{
	/// <summary>
	/// Wizard page that performs the download to an LS2100 device.
	/// </summary>
	public class LS2100DeviceDownloadWizardDownloadPage : WizardPage
	{
		/// <summary>
		/// Seconds to wait after a DSP reset or reboot request. It is also the item bar's range
		/// during that wait, which is advanced by one step per one-second sleep.
		/// </summary>
		private const int dspRebootWaitEnet = 60;

		private QuataTro.Util.ProgressBarEx m_OverallProgressBar;
		private QuataTro.Util.ProgressBarEx m_ItemProgressBar;
		private System.Windows.Forms.Label m_ItemProgressLabel;
		private System.Windows.Forms.Button m_StartButton;
		private System.Windows.Forms.Label m_OverallProgressLabel;
		/// <summary>
		/// Shared by the UI thread and the download thread. It is volatile so the worker's checks
		/// between steps see a Stop click made on the UI thread.
		/// </summary>
		private volatile bool  m_DownloadInProgress;
		private System.Windows.Forms.Timer m_DownloadFinishWatchTimer;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.CheckBox m_ContinueDownloadWithErrorsCheckBox;
		private System.Windows.Forms.ToolTip m_ToolTip;
		private System.Windows.Forms.Label m_StoppingLabel;
		/// <summary>
		/// Set by the first Start click and polled by the timer, which sets it back to null once
		/// the thread has stopped.
		/// </summary>
		private volatile Thread m_DownloadingThread;

		public LS2100DeviceDownloadWizardDownloadPage( LS2100DownloadWizard wizard ) : base(wizard)
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			this.Name = "DownloadPage";

			m_ItemProgressBar.ProgressTextLabel = m_ItemProgressLabel;
			m_DownloadInProgress = false;
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.m_OverallProgressBar = new QuataTro.Util.ProgressBarEx();
			this.m_ItemProgressBar = new QuataTro.Util.ProgressBarEx();
			this.m_ItemProgressLabel = new System.Windows.Forms.Label();
			this.m_OverallProgressLabel = new System.Windows.Forms.Label();
			this.m_StartButton = new System.Windows.Forms.Button();
			this.m_DownloadFinishWatchTimer = new System.Windows.Forms.Timer(this.components);
			this.m_ContinueDownloadWithErrorsCheckBox = new System.Windows.Forms.CheckBox();
			this.m_ToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.m_StoppingLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_OverallProgressBar
			// 
			this.m_OverallProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.m_OverallProgressBar.BackgroundColor = System.Drawing.Color.FromArgb(((System.Byte)(220)), ((System.Byte)(217)), ((System.Byte)(211)));
			this.m_OverallProgressBar.Border3D = System.Windows.Forms.Border3DStyle.Flat;
			this.m_OverallProgressBar.BorderColor = System.Drawing.SystemColors.Highlight;
			this.m_OverallProgressBar.EnableBorder3D = false;
			this.m_OverallProgressBar.ForegroundColor = System.Drawing.SystemColors.Highlight;
			this.m_OverallProgressBar.GradientEndColor = System.Drawing.Color.Empty;
			this.m_OverallProgressBar.GradientMiddleColor = System.Drawing.Color.Empty;
			this.m_OverallProgressBar.GradientStartColor = System.Drawing.Color.Empty;
			this.m_OverallProgressBar.LabelText = null;
			this.m_OverallProgressBar.Location = new System.Drawing.Point(24, 32);
			this.m_OverallProgressBar.Name = "m_OverallProgressBar";
			this.m_OverallProgressBar.ProgressTextColor = System.Drawing.Color.Empty;
			this.m_OverallProgressBar.ProgressTextHiglightColor = System.Drawing.Color.Empty;
			this.m_OverallProgressBar.ShowProgressText = true;
			this.m_OverallProgressBar.Size = new System.Drawing.Size(336, 24);
			this.m_OverallProgressBar.Smooth = true;
			this.m_OverallProgressBar.Step = 1;
			this.m_OverallProgressBar.TabIndex = 0;
			this.m_OverallProgressBar.Value = 0;
			// 
			// m_ItemProgressBar
			// 
			this.m_ItemProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.m_ItemProgressBar.BackgroundColor = System.Drawing.Color.FromArgb(((System.Byte)(220)), ((System.Byte)(217)), ((System.Byte)(211)));
			this.m_ItemProgressBar.Border3D = System.Windows.Forms.Border3DStyle.Flat;
			this.m_ItemProgressBar.BorderColor = System.Drawing.SystemColors.Highlight;
			this.m_ItemProgressBar.EnableBorder3D = false;
			this.m_ItemProgressBar.ForegroundColor = System.Drawing.SystemColors.Highlight;
			this.m_ItemProgressBar.GradientEndColor = System.Drawing.Color.Empty;
			this.m_ItemProgressBar.GradientMiddleColor = System.Drawing.Color.Empty;
			this.m_ItemProgressBar.GradientStartColor = System.Drawing.Color.Empty;
			this.m_ItemProgressBar.LabelText = null;
			this.m_ItemProgressBar.Location = new System.Drawing.Point(24, 104);
			this.m_ItemProgressBar.Name = "m_ItemProgressBar";
			this.m_ItemProgressBar.ProgressTextColor = System.Drawing.Color.Empty;
			this.m_ItemProgressBar.ProgressTextHiglightColor = System.Drawing.Color.Empty;
			this.m_ItemProgressBar.ShowProgressText = true;
			this.m_ItemProgressBar.Size = new System.Drawing.Size(336, 24);
			this.m_ItemProgressBar.Smooth = true;
			this.m_ItemProgressBar.Step = 1;
			this.m_ItemProgressBar.TabIndex = 1;
			this.m_ItemProgressBar.Text = "progressBarEx2";
			this.m_ItemProgressBar.Value = 0;
			// 
			// m_ItemProgressLabel
			// 
			this.m_ItemProgressLabel.Location = new System.Drawing.Point(24, 72);
			this.m_ItemProgressLabel.Name = "m_ItemProgressLabel";
			this.m_ItemProgressLabel.Size = new System.Drawing.Size(336, 32);
			this.m_ItemProgressLabel.TabIndex = 2;
			this.m_ItemProgressLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// m_OverallProgressLabel
			// 
			this.m_OverallProgressLabel.AutoSize = true;
			this.m_OverallProgressLabel.Location = new System.Drawing.Point(24, 16);
			this.m_OverallProgressLabel.Name = "m_OverallProgressLabel";
			this.m_OverallProgressLabel.Size = new System.Drawing.Size(92, 16);
			this.m_OverallProgressLabel.TabIndex = 3;
			this.m_OverallProgressLabel.Text = "Overall Progress:";
			// 
			// m_StartButton
			// 
			this.m_StartButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_StartButton.Location = new System.Drawing.Point(155, 208);
			this.m_StartButton.Name = "m_StartButton";
			this.m_StartButton.TabIndex = 4;
			this.m_StartButton.Text = "Start";
			this.m_StartButton.Click += new System.EventHandler(this.m_StartButton_Click);
			// 
			// m_DownloadFinishWatchTimer
			// 
			this.m_DownloadFinishWatchTimer.Interval = 1000;
			this.m_DownloadFinishWatchTimer.Tick += new System.EventHandler(this.m_DownloadFinishWatchTimer_Tick);
			// 
			// m_ContinueDownloadWithErrorsCheckBox
			// 
			this.m_ContinueDownloadWithErrorsCheckBox.Checked = true;
			this.m_ContinueDownloadWithErrorsCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_ContinueDownloadWithErrorsCheckBox.Location = new System.Drawing.Point(24, 144);
			this.m_ContinueDownloadWithErrorsCheckBox.Name = "m_ContinueDownloadWithErrorsCheckBox";
			this.m_ContinueDownloadWithErrorsCheckBox.Size = new System.Drawing.Size(272, 24);
			this.m_ContinueDownloadWithErrorsCheckBox.TabIndex = 5;
			this.m_ContinueDownloadWithErrorsCheckBox.Text = "Continue downloading if errors";
			this.m_ToolTip.SetToolTip(this.m_ContinueDownloadWithErrorsCheckBox, "Continue downloading further components even if an error occurs on one component");
			// 
			// m_StoppingLabel
			// 
			this.m_StoppingLabel.Location = new System.Drawing.Point(24, 168);
			this.m_StoppingLabel.Name = "m_StoppingLabel";
			this.m_StoppingLabel.Size = new System.Drawing.Size(336, 32);
			this.m_StoppingLabel.TabIndex = 6;
			this.m_StoppingLabel.Text = "Please wait - downloading will stop when the download currently in progress comple" +
				"tes.";
			this.m_StoppingLabel.Visible = false;
			// 
			// LS2100DeviceDownloadWizardDownloadPage
			// 
			this.Controls.Add(this.m_StoppingLabel);
			this.Controls.Add(this.m_ContinueDownloadWithErrorsCheckBox);
			this.Controls.Add(this.m_StartButton);
			this.Controls.Add(this.m_OverallProgressLabel);
			this.Controls.Add(this.m_ItemProgressLabel);
			this.Controls.Add(this.m_ItemProgressBar);
			this.Controls.Add(this.m_OverallProgressBar);
			this.Name = "MarkVIeDownloadWizardDownloadPage";
			this.Size = new System.Drawing.Size(384, 264);
			this.ResumeLayout(false);

		}
		#endregion

		public override bool EnableBackButton
		{
			// Back and Cancel stay unavailable for the whole run; the timer turns them on again
			// when the thread ends.
			get { return !m_DownloadInProgress; }
		}

		public override bool EnableCancelButton
		{
			get { return !m_DownloadInProgress; }
		}
	
		private void m_StartButton_Click(object sender, System.EventArgs e)
		{
			// The same button starts and stops. False becomes true on Start, and true becomes
			// false on Stop. After a Stop the button is disabled until the timer sees the thread
			// end, so a third toggle cannot happen mid-run.
			m_DownloadInProgress = !m_DownloadInProgress;
        
			LS2100DownloadWizard dl = m_Wizard as LS2100DownloadWizard;
			ILS2100Device device = dl.Device;
			ControllerFrameWnd cWnd = dl.Owner as ControllerFrameWnd;
			
			if (m_DownloadInProgress)
			{
				// DoDownloads reads this new context from the owner window, so each run reports
				// into a context of its own.
				cWnd.ErrorContext = new ErrorContext();

				m_StartButton.Text = GlobalResources.Stop;

				string tip = ComponentUIResources.DownloadStopTip;
				m_ToolTip.SetToolTip(m_StartButton, tip);

				dl.NextOrFinishButton.Enabled = false;
				dl.BackButton.Enabled = false;
				dl.ButtonCancel.Enabled = false;

				// The overall bar's maximum is the sum of DownloadsSelected over every
				// DownloadInfo of every device. For example, entries with 3 and 1 give a range of
				// 0 to 4, and each finished step adds one PerformStep.
				int downloadsSelected = 0;
				foreach (DownloadInfo[] infos in dl.DownloadInfo.Values) 
				{
					foreach (DownloadInfo info in infos) 
					{
						downloadsSelected += info.DownloadsSelected;
					}
				}

				m_OverallProgressBar.SetRange(0, downloadsSelected, 0);

				// Do Downloading in a separate thread so that COM users can host this component 
				ThreadStart downloader = new ThreadStart(DoDownloads);
				m_DownloadingThread = new Thread(downloader);
				// The STA apartment is set before Start, as the runtime requires. IsBackground
				// means a still-running download does not keep the process alive when it exits.
				m_DownloadingThread.SetApartmentState(ApartmentState.STA);
				m_DownloadingThread.IsBackground = true;
				m_DownloadingThread.Name = "Download";
				m_DownloadingThread.Start();

				// The timer is started only after the thread exists, so the first Tick never sees
				// a null m_DownloadingThread.
				m_DownloadFinishWatchTimer.Start();	
			}
			else
			{
				// offer option to abort download
				m_StartButton.Enabled = false;
				// This is the stop request. The worker only notices the cleared flag at its next
				// check, so the label tells the user the current item will finish first.
				m_StartButton.Text = GlobalResources.Stopping;
				m_StoppingLabel.Visible = true;
				m_ContinueDownloadWithErrorsCheckBox.Visible = false;

				string abortMessage = ComponentUIResources.DownloadAbortedByUser;
				cWnd.ErrorContext.ReportError(device.Location, ErrorType.Warning, abortMessage);
			}
		}
		

		/// <summary>
		/// Runs every 1000 ms on the UI thread. It does nothing until the worker has reached
		/// Stopped or Aborted, then puts the page into its finished state exactly once by stopping
		/// itself and clearing the thread reference.
		/// </summary>
		private void m_DownloadFinishWatchTimer_Tick(object sender, System.EventArgs e)
		{
			// Not "IsAlive" - but end of N/A SafeInvoke()
			if ((m_DownloadingThread.ThreadState == ThreadState.Stopped) ||
				(m_DownloadingThread.ThreadState == ThreadState.Aborted) )
			{
				m_Wizard.NextOrFinishButton.Enabled = true;
				m_Wizard.BackButton.Enabled = true;
				m_Wizard.ButtonCancel.Enabled = true;

				m_DownloadFinishWatchTimer.Stop();
				m_DownloadingThread = null;

				// Show "Next button not the Start button
				m_StartButton.Visible = false;
				// After a run, Start stays hidden and disabled, so the wizard's Next or Finish is
				// the only way forward until the page is entered again through Next.
				m_StartButton.Enabled = false;
				m_StoppingLabel.Visible = false;
				m_ContinueDownloadWithErrorsCheckBox.Visible = true;
				m_ContinueDownloadWithErrorsCheckBox.Enabled = false;

				m_DownloadInProgress = false;

				// Both bars are forced to full whether the run completed or was stopped early.
				m_OverallProgressBar.Value = m_OverallProgressBar.Maximum;
				m_ItemProgressBar.Value = m_ItemProgressBar.Maximum;

				LS2100DownloadWizard dl = m_Wizard as LS2100DownloadWizard;

				ILS2100Device device = dl.Device;
				if (device != null) 
				{
					IErrorContext ec = device.ErrorContext;

					// The summary uses the device's own error context counts. If there are errors,
					// a dialog is shown and Cancel remains visible. Otherwise Cancel is hidden.
					string status = String.Format(ComponentUIResources.DownloadCompleted, ec.Errors, ec.Warnings);
					ec.ReportError(device.Location, ErrorType.Other, status);

					// Check for Errors
					if (ec.Errors > 0) 
					{
						string errorsDialogMessage = String.Format(ComponentUIResources.DownloadCompletedWithErrors, ec.Errors);
						MessageBox.Show(m_Wizard, errorsDialogMessage, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					else
						m_Wizard.ButtonCancel.Visible = false;
				}
			}
		}


		/// <summary>
		/// Only arriving through Next resets the page. It asks for confirmation with No as the
		/// default button, and a Yes answer starts the download at once through PerformClick.
		/// Returning from a later page with Back leaves the finished state untouched.
		/// </summary>
		public override void OnEntered(bool next)
		{
			// Disable the next button.
			if (next)
			{
				m_Wizard.NextOrFinishButton.Enabled = false;
				m_Wizard.BackButton.Enabled = true;
				m_Wizard.ButtonCancel.Visible = true;
				m_Wizard.ButtonCancel.Enabled = true;

				m_StartButton.Text = GlobalResources.Start;
				m_StartButton.Visible = true;
				m_StartButton.Enabled = true;
				m_ToolTip.SetToolTip(m_StartButton, null);

				m_StoppingLabel.Visible = false;
				m_ContinueDownloadWithErrorsCheckBox.Visible = true;
				m_ContinueDownloadWithErrorsCheckBox.Enabled = true;

				// reset progress bars and progress labels
				m_OverallProgressBar.Value = 0;
				m_OverallProgressLabel.Text = "";

				m_ItemProgressBar.Value = 0;
				m_ItemProgressLabel.Text = "";

				DialogResult result = MessageBox.Show( 
					this, 
					ComponentUIResources.SureYouWantToDownload, 
					Application.ProductName, 
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button2);

				if (result == DialogResult.Yes)
					m_StartButton.PerformClick();
			}
		}


		public override void OnPrevPage()
		{
			base.OnPrevPage();
			// This undoes the hiding of Cancel that a run with no errors does in the timer.
			m_Wizard.ButtonCancel.Visible = true;
		}

		private void SetControlText( Control control, string text )
		{
			control.Text = text;
		}

		/// <summary>
		/// The worker thread passes this delegate to BeginInvoke so that label text is set on the
		/// UI thread. The worker posts the change and continues without waiting.
		/// </summary>
		private delegate void SetControlTextHandler(Control control, string text);

		private void DoDownloads()
		{
			// Times the whole run; the duration is written to the trace when the method returns,
			// including after an early stop.
			HighPerfTimer hpTimer = new HighPerfTimer();
			hpTimer.Start();

			LS2100DownloadWizard dl = m_Wizard as LS2100DownloadWizard;
			ILS2100Device device = dl.Device;
			ControllerFrameWnd cWnd = dl.Owner as ControllerFrameWnd;

			IErrorContext ec = cWnd.ErrorContext;
			ec.ReportError(device.Location, ErrorType.Other, ComponentUIResources.DownloadStarted);

			string downloadToIp = Convert.ToString(device.DeviceConnection.IPAddress);

			// Clears the status of every DownloadInfo of every device, not only this one.
			// LastRebootTime set to MinValue means no reboot is pending, which is the sentinel the
			// controller steps test before waiting.
			foreach (DownloadInfo[] infos in dl.DownloadInfo.Values) 
			{
				foreach (DownloadInfo info in infos) 
				{
					info.LastRebootTime = DateTime.MinValue;
					info.BaseLoadDownLoaded = false;
					info.FirmwareDownloaded = false;
					info.AppCodeDownloaded = false;

					info.DspBootLoaderDownloaded = false;
					info.DspFirmwareDownloaded = false;
					info.DspParametersDownloaded = false;
					info.ErrorsOccurred = false;
				}
			}

			// Only this device's entries are downloaded; the array is indexed by channel.
			DownloadInfo[] devDLInfos = dl.DownloadInfo[device];

			DownloadController(device, ec, devDLInfos);
			// The DSP steps run even if controller steps failed, since failures are tracked per
			// channel in ErrorsOccurred. They are skipped only when Stop was pressed.
			if (m_DownloadInProgress)
				DownloadDspxControllers(device, ec, devDLInfos);

			hpTimer.Stop();	

			GeTrace.WriteLine("Download Duration = " + hpTimer.Duration.ToString());
		}


		/// <summary>
		/// Runs the base load, firmware and application code steps on channel 0, in that order.
		/// Each runs only if selected and no earlier step on the channel set ErrorsOccurred. A
		/// failure sets that flag and returns at once unless continuing with errors is checked. A
		/// reboot caused by one step is recorded in LastRebootTime so the next step first waits for
		/// the controller to come back.
		/// </summary>
		private void DownloadController(ILS2100Device device, IErrorContext errorContext,
			DownloadInfo[] devDLInfos) 
		{
			int i;
			bool rebootWithAppCode;
			bool rebootWithFirmware;

			i = 0;
			// Check if DSP BaseLoad selected
			if (devDLInfos[i].BaseLoadSelected) 
			{
				string text = String.Format(ComponentUIResources.DownloadingProcBaseLoad, device.Name, device.ChannelName(i));
				errorContext.ReportError(device.Location, ErrorType.Other, text);

				m_OverallProgressLabel.BeginInvoke(new SetControlTextHandler(SetControlText), new object[]{m_OverallProgressLabel, text});
				m_ItemProgressBar.Value = 0;
				
				// The base load call reports through its out parameter whether the controller
				// reboots. If it does, the timestamp makes the firmware or application code step
				// wait first.
				if (!ControllerCommUtil.DownloadControllerBaseLoad(device, i, errorContext, m_ItemProgressBar, out rebootWithAppCode))
				{
					m_ItemProgressBar.Value = 0;
					devDLInfos[i].ErrorsOccurred = true;
					if (!m_ContinueDownloadWithErrorsCheckBox.Checked)
						return;
				}
				devDLInfos[i].BaseLoadDownLoaded = true;
				if (rebootWithAppCode)
					devDLInfos[i].LastRebootTime = DateTime.Now;

				m_OverallProgressBar.PerformStep();

				if (!m_DownloadInProgress)
					return;
			}

			if (!devDLInfos[i].ErrorsOccurred && devDLInfos[i].FirmwareSelected) 
			{
				string text = String.Format(ComponentUIResources.DownloadingProcFirmware, device.Name, device.ChannelName(i));
				m_OverallProgressLabel.BeginInvoke(new SetControlTextHandler(SetControlText), new object[]{m_OverallProgressLabel, text});
				m_ItemProgressBar.Value = 0;

				// A value other than MinValue means an earlier step rebooted the controller. A
				// failed wait counts as an error on the channel.
				if (devDLInfos[i].LastRebootTime != DateTime.MinValue)
					if (!ControllerCommUtil.WaitForControllerToReboot(device, i, errorContext, m_ItemProgressBar, devDLInfos[i].LastRebootTime))
					{
						m_ItemProgressBar.Value = 0;
						devDLInfos[i].ErrorsOccurred = true;
						if (!m_ContinueDownloadWithErrorsCheckBox.Checked)
							return;
					}

				if (!m_DownloadInProgress)
					return;

				// Firmware reboots right away only when no application code follows. Otherwise the
				// reboot is left to the application code step. For example, with firmware and
				// application code both selected, this is false, no timestamp is set, and
				// rebootWithFirmware below becomes true.
				rebootWithAppCode = !devDLInfos[i].AppCodeSelected;
				if (!ControllerCommUtil.DownloadControllerFirmware(device, i, errorContext, m_ItemProgressBar, rebootWithAppCode))
				{
					m_ItemProgressBar.Value = 0;
					devDLInfos[i].ErrorsOccurred = true;
					if (!m_ContinueDownloadWithErrorsCheckBox.Checked)
						return;
				}
				devDLInfos[i].FirmwareDownloaded = true;
				if (rebootWithAppCode)
					devDLInfos[i].LastRebootTime = DateTime.Now;

				m_OverallProgressBar.PerformStep();

				if (!m_DownloadInProgress)
					return;
			}

			if (!devDLInfos[i].ErrorsOccurred && devDLInfos[i].AppCodeSelected) 
			{
				string text = String.Format(ComponentUIResources.DownloadingProcAppCode, device.Name, device.ChannelName(i));
				m_OverallProgressLabel.BeginInvoke(new SetControlTextHandler(SetControlText), new object[]{m_OverallProgressLabel, text});
				m_ItemProgressBar.Value = 0;
				errorContext.ReportError(device.Location, ErrorType.Other, text);

				if (devDLInfos[i].LastRebootTime != DateTime.MinValue)
					if (!ControllerCommUtil.WaitForControllerToReboot(device, i, errorContext, m_ItemProgressBar, devDLInfos[i].LastRebootTime))
					{
						m_ItemProgressBar.Value = 0;
						devDLInfos[i].ErrorsOccurred = true;
						if (!m_ContinueDownloadWithErrorsCheckBox.Checked)
							return;
					}

				// The application code step asks for a reboot when offline application code is
				// needed, when base load or firmware was downloaded in this run, or when firmware
				// was selected. With only application code selected and NeedsOfflineAppCode not
				// Yes, there is no reboot and no final wait.
				rebootWithFirmware = devDLInfos[i].NeedsOfflineAppCode == NeedsDownloadState.Yes ||
					devDLInfos[i].BaseLoadDownLoaded || devDLInfos[i].FirmwareDownloaded; //because of min i/o app code
				rebootWithFirmware |= devDLInfos[i].FirmwareSelected;

				if (!ControllerCommUtil.DownloadControllerAppCode(device, i, errorContext, m_ItemProgressBar, rebootWithFirmware))
				{
					m_ItemProgressBar.Value = 0;
					devDLInfos[i].ErrorsOccurred = true;
					if (!m_ContinueDownloadWithErrorsCheckBox.Checked)
						return;
				}
				devDLInfos[i].AppCodeDownloaded = true;
				if (rebootWithFirmware)
					devDLInfos[i].LastRebootTime = DateTime.Now;
				m_OverallProgressBar.PerformStep();
				if (!m_DownloadInProgress)
					return;
				// Waits for the controller to return before the DSP steps start. The result is not
				// checked.
				if (rebootWithFirmware)	
					ControllerCommUtil.WaitForControllerToReboot(device, i, errorContext, m_ItemProgressBar, devDLInfos[i].LastRebootTime);
			}
		}


		/// <summary>
		/// Runs the DSP steps. Over Ethernet, it visits every channel and downloads only
		/// parameters, reconnecting the device connection to each channel's address first. Over
		/// other connections, it works on the wizard's connected channel only: boot loader (expert
		/// mode only), firmware, then parameters, with a reset and a fixed wait after each stage
		/// that needs one. A reboot requested by a parameter download is waited out once at the
		/// end.
		/// </summary>
		private void DownloadDspxControllers(ILS2100Device device, IErrorContext errorContext,
			DownloadInfo[] devDLInfos) 
		{
			LS2100DownloadWizard wizard = m_Wizard as LS2100DownloadWizard;
			string filePath = "";
			bool reset = false;
			string chanName = "";
			int dspRebootWaitTime = dspRebootWaitEnet;
			string dspText;

			bool reboot = false;

			if (device.CommType == CommType.Ethernet)
			{
				int connectedChannel;

				for (connectedChannel = 0; connectedChannel < devDLInfos.GetLength(0); connectedChannel++)
				{
					INetworkAdapter netAdapter;

					netAdapter = device.NetworkAdapters[0];
					// The connection is remade only if it is down or points at a different
					// address; addresses are compared as strings. A failure shows the exception
					// and abandons every remaining DSP step.
					if (!device.DeviceConnection.IsConnected || device.DeviceConnection.IPAddress.ToString() != netAdapter.GetIPAddress(connectedChannel).ToString())
					{
						try
						{
							device.DeviceConnection.Disconnect();

							device.DeviceConnection.IPAddress = netAdapter.GetIPAddress(connectedChannel);

							device.DeviceConnection.Connect();
						}
						catch(Exception e)
						{
							ExceptionMessageBox.Show(this, e, Application.ProductName);
							return;
						}
					}

					// The reconnect above happens before this check, so skipped channels are still
					// visited and the connection ends on the last channel.
					if (devDLInfos[connectedChannel].ErrorsOccurred || !devDLInfos[connectedChannel].DspParametersSelected)
					{
						continue;
					}

					uint numberParameters = (uint)device.DspConfig.DspPatternProperties.ParameterMem;

					chanName = device.ChannelName(connectedChannel);
					dspText = String.Format(ComponentUIResources.DownloadingDspParameters, device.Name, chanName);
					m_OverallProgressLabel.BeginInvoke(new SetControlTextHandler(SetControlText), new object[]
												   {m_OverallProgressLabel, dspText});

					// The item range is four units per ParameterMem entry, so a ParameterMem of
					// 256 gives a range of 0 to 1024.
					m_ItemProgressBar.SetRange(0, (int)numberParameters * 4, 0);
					m_ItemProgressBar.LabelText = dspText;
					
					// Force a write as sometimes the error text can get overwritten i.e. if downloading to 2 channels concurrently
					device.ErrorContext.ReportError(device.Location, ErrorType.Other, dspText);

					// The return value says whether the DSP must be rebooted; a reboot asked for by
					// any channel is kept when the loop ends.
					reboot |= Dsp.DspCommUI.DownloadParameters(device, device.DspCommandConnection, m_ItemProgressBar);

					devDLInfos[connectedChannel].DspParametersDownloaded = true;

					m_OverallProgressBar.PerformStep();

					if (!m_DownloadInProgress)
					{
						return;
					}
				}
			}
			else
			{
				// A single channel is downloaded; DspBootLoaderSelected and later flags are read
				// for that index only.
				int connectedChannel = wizard.ConnectedChannel();
				// Check if DSP BaseLoad selected
				if (!devDLInfos[connectedChannel].ErrorsOccurred && devDLInfos[connectedChannel].DspBootLoaderSelected && device.DspConfig.ExpertMode) 
				{
					filePath = Path.Combine(device.DspConfig.DspDirectoryPath, "DSPXBoot.arc");
					dspText = ComboDeviceUIResources.DownloadingDspBootLoaderFirmware;
					m_OverallProgressLabel.BeginInvoke(new SetControlTextHandler(SetControlText), new object[]
												   {m_OverallProgressLabel, dspText});

					m_ItemProgressBar.SetRange(0, 100, 0);
					m_ItemProgressBar.LabelText = dspText;

					device.ErrorContext.ReportError(device.Location, ErrorType.Other, dspText);
					bool downloaded = Dsp.DspCommUI.DownloadFirmware(device, device.DspCommandConnection, filePath, m_ItemProgressBar);

					if (downloaded)
						devDLInfos[connectedChannel].DspBootLoaderDownloaded = true;
					else
						devDLInfos[connectedChannel].ErrorsOccurred = true;
				
					device.ErrorContext.ReportError(device.Location, ErrorType.Other, String.Format(GlobalResources.ResetController, device.ChannelName(connectedChannel)));
					// The reset is sent whether or not the boot loader download succeeded. A
					// failed reset reports an error and leaves the method, skipping DSP firmware
					// and parameters.
					ICommandReturn rtn = device.DspCommandConnection.ControlCommand(AdlControlCmd.RESET, null, false);
					if (rtn.OK)
					{
						m_ItemProgressBar.LabelText = ComponentUIResources.ResetDevice;
						m_ItemProgressBar.SetRange(0, dspRebootWaitTime, 0);
						// Blocks the worker for dspRebootWaitTime seconds, which is 60, filling
						// the item bar one step per second.
						for (int j = 0; j < dspRebootWaitTime; j ++)
						{
							Thread.Sleep(1000);
							m_ItemProgressBar.PerformStep();
						}
					}
					else
					{
						device.ErrorContext.ReportError(device, ErrorType.Error, rtn.Message);
						return;
					}
				
					m_OverallProgressBar.PerformStep();
				
					if (!m_DownloadInProgress)
					{
						return;
					}
				}
				if (!devDLInfos[connectedChannel].ErrorsOccurred && devDLInfos[connectedChannel].DspFirmwareSelected) 
				{
					filePath = Path.Combine(device.DspConfig.DspDirectoryPath, "DSPXCode.arc");
					dspText = ComboDeviceUIResources.DownloadingDspFirmware;

					m_OverallProgressLabel.BeginInvoke(new SetControlTextHandler(SetControlText), new object[]
												   {m_OverallProgressLabel, dspText});


					m_ItemProgressBar.SetRange(0, 100, 0);
					m_ItemProgressBar.LabelText = dspText;

					device.ErrorContext.ReportError(device.Location, ErrorType.Other, dspText);
					bool downloaded = Dsp.DspCommUI.DownloadFirmware(device, device.DspCommandConnection, filePath, m_ItemProgressBar);
					if (downloaded)
						devDLInfos[connectedChannel].DspFirmwareDownloaded = true;
					else
						devDLInfos[connectedChannel].ErrorsOccurred = true;

					// The reset after firmware is sent only when the download succeeded. Its wait
					// is deferred to the reset block below, so a single wait follows.
					if (!devDLInfos[connectedChannel].ErrorsOccurred)
					{
						device.ErrorContext.ReportError(device.Location, ErrorType.Other, String.Format(GlobalResources.ResetController, device.ChannelName(connectedChannel)));
						ICommandReturn rtn = device.DspCommandConnection.ControlCommand(AdlControlCmd.RESET, null, false);
						if (rtn.OK)
						{
							reset = true;
						}
						else
						{
							devDLInfos[connectedChannel].ErrorsOccurred = true;					
							device.ErrorContext.ReportError(device, ErrorType.Error, rtn.Message);
						}
					}
				
					m_OverallProgressBar.PerformStep();
				
					if (!m_DownloadInProgress)
					{
						return;
					}
				}
				if (reset)
				{
					m_ItemProgressBar.LabelText = ComponentUIResources.ResetDevice;
					m_ItemProgressBar.SetRange(0, dspRebootWaitTime, 0);
					for (int j = 0; j < dspRebootWaitTime; j ++)
					{
						Thread.Sleep(1000);
						m_ItemProgressBar.PerformStep();
					}
				}
				if (!devDLInfos[connectedChannel].ErrorsOccurred && devDLInfos[connectedChannel].DspParametersSelected) 
				{
					uint numberParameters = (uint)device.DspConfig.DspPatternProperties.ParameterMem;

					chanName = device.ChannelName(wizard.ConnectedChannel());
					dspText = String.Format(ComponentUIResources.DownloadingDspParameters, device.Name, chanName);
					m_OverallProgressLabel.BeginInvoke(new SetControlTextHandler(SetControlText), new object[]
												   {m_OverallProgressLabel, dspText});

					m_ItemProgressBar.SetRange(0, (int)numberParameters * 4, 0);
					m_ItemProgressBar.LabelText = dspText;

					// Force a write as sometimes the error text can get overwritten i.e. if downloading to 2 channels concurrently
					device.ErrorContext.ReportError(device.Location, ErrorType.Other, dspText);
				
					// Unlike the Ethernet loop, this assigns rather than ORs, because only one
					// channel is downloaded here.
					reboot = Dsp.DspCommUI.DownloadParameters(device, device.DspCommandConnection, m_ItemProgressBar);
				
					devDLInfos[connectedChannel].DspParametersDownloaded = true;

					m_OverallProgressBar.PerformStep();

					if (!m_DownloadInProgress)
					{
						return;
					}
				}
			}
			// Both paths reach this. Step is set to 1 over a 0-to-60 range, so the 60 PerformStep
			// calls fill the bar exactly.
			if (reboot)
			{
				m_ItemProgressBar.LabelText = ComponentUIResources.ResetDevice;
				m_ItemProgressBar.SetRange(0, dspRebootWaitTime, 0);
				m_ItemProgressBar.Step = 1;
				m_ItemProgressBar.ShowProgressText = true;
				for (int j = 0; j < dspRebootWaitTime; j ++)
				{
					Thread.Sleep(1000);
					m_ItemProgressBar.PerformStep();
				}
			}
			// Reached only when the method runs to its end; the early returns leave the last label
			// text in place.
			m_ItemProgressBar.LabelText = "";				
		}
	}
}
