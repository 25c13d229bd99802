/*
 * Chooses a single warning for the download wizard's caveat page from the download selections of
 * the wizard's current device. Each time the page is entered, the label is cleared and then filled
 * by the first of five checks, in priority order, that matches: base load, firmware, offline
 * application code, DSP items, then online application code. The first three show in red; if
 * nothing matches, the label stays empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QuataTro.UI.Sys;
using Util = QuataTro.Util;
using Ctrl = QuataTro.UI.Controller;

namespace QuataTro.UI.LS2100
{
	/// <summary>
	/// Summary description for LS2100DeviceDownloadWizardCaveatPage.
	/// </summary>
	public class LS2100DeviceDownloadWizardCaveatPage : Util.WizardPage
	{
		private System.Windows.Forms.Label m_IntroLabel;

		private void InitializeComponent()
		{
			this.m_IntroLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_IntroLabel
			// 
			this.m_IntroLabel.Location = new System.Drawing.Point(40, 32);
			this.m_IntroLabel.Name = "m_IntroLabel";
			this.m_IntroLabel.Size = new System.Drawing.Size(312, 200);
			this.m_IntroLabel.TabIndex = 0;
			this.m_IntroLabel.Text = "Safety Warnings go here!";
			// 
			// LS2100DeviceDownloadWizardCaveatPage
			// 
			this.Controls.Add(this.m_IntroLabel);
			this.Name = "MarkVIeDownloadWizardCaveatPage";
			this.Size = new System.Drawing.Size(384, 264);
			this.ResumeLayout(false);
		}

		public LS2100DeviceDownloadWizardCaveatPage(LS2100DownloadWizard wizard) : base(wizard)
		{
			InitializeComponent();

			// Replaces the name set in InitializeComponent, so after construction the page is
			// named "CaveatPage".
			this.Name = "CaveatPage";
		}

		public override void OnEntered(bool next)
		{
			base.OnEntered (next);

			m_Wizard.BackButton.Select();
			LS2100DownloadWizard downloadWizard = m_Wizard as LS2100DownloadWizard;
			// Looks up the current Device's entries in the wizard's DownloadInfo; the checks below
			// test their selection flags.
			Ctrl.DownloadInfo[] dlInfos = downloadWizard.DownloadInfo[downloadWizard.Device];

			// Update the intro label.
			m_IntroLabel.Text = String.Empty;
			foreach (Ctrl.DownloadInfo dlInfo in dlInfos)
			{
				if (dlInfo.BaseLoadSelected)
				{
					m_IntroLabel.Text = ComponentUIResources.ControllerBaseLoadCaveat;
					m_IntroLabel.ForeColor = System.Drawing.Color.Red;
					// The size comes from the page's font rather than the label's, so re-entering
					// does not compound it: an 8.25 pt page font gives 9.9 pt each time.
					m_IntroLabel.Font = new System.Drawing.Font(m_IntroLabel.Font.FontFamily, this.Font.SizeInPoints * 1.2F, System.Drawing.FontStyle.Bold);
					break;
				}
			}
			// An empty Text means no earlier check matched, so each lower-priority check runs only
			// then.
			if (m_IntroLabel.Text == String.Empty)
			{
				foreach (Ctrl.DownloadInfo dlInfo in dlInfos)
				{
					if (dlInfo.FirmwareSelected)
					{
						m_IntroLabel.Text = ComponentUIResources.ControllerFirmwareCaveat;
						m_IntroLabel.ForeColor = System.Drawing.Color.Red;
						m_IntroLabel.Font = new System.Drawing.Font(m_IntroLabel.Font.FontFamily, this.Font.SizeInPoints * 1.2F, System.Drawing.FontStyle.Bold);
						break;
					}
				}
			}
			if (m_IntroLabel.Text == String.Empty)
			{
				foreach (Ctrl.DownloadInfo dlInfo in dlInfos)
				{
					// Offline means any NeedsOfflineAppCode state other than None; the None case
					// falls to the last check.
					if (dlInfo.AppCodeSelected && dlInfo.NeedsOfflineAppCode != Ctrl.NeedsDownloadState.None)
					{
						m_IntroLabel.Text =ComponentUIResources.ControllerOfflineAppCodeCaveat;
						m_IntroLabel.ForeColor = System.Drawing.Color.Red;
						m_IntroLabel.Font = new System.Drawing.Font(m_IntroLabel.Font.FontFamily, this.Font.SizeInPoints * 1.2F, System.Drawing.FontStyle.Bold);
						break;
					}
				}
			}
			if (m_IntroLabel.Text == String.Empty)
			{
				foreach (Ctrl.DownloadInfo dlInfo in dlInfos)
				{
					if (dlInfo.DspBootLoaderSelected || dlInfo.DspFirmwareSelected || dlInfo.DspParametersSelected)
					{
						m_IntroLabel.Text = ComponentUIResources.DspDownloadCaveat;
						m_IntroLabel.ForeColor = System.Drawing.SystemColors.ControlText;
						m_IntroLabel.Font = new System.Drawing.Font(m_IntroLabel.Font.FontFamily, this.Font.SizeInPoints * 1.2F, System.Drawing.FontStyle.Bold);
						break;
					}
				}
			}
			if (m_IntroLabel.Text == String.Empty)
			{
				foreach (Ctrl.DownloadInfo dlInfo in dlInfos)
				{
					if (dlInfo.AppCodeSelected &&  dlInfo.NeedsOfflineAppCode == Ctrl.NeedsDownloadState.None)
					{
						m_IntroLabel.Text = ComponentUIResources.ControllerOnlineAppCodeCaveat;
						m_IntroLabel.ForeColor = System.Drawing.SystemColors.ControlText;
						// Only this lowest-priority message keeps the page's font size and is not
						// bold.
						m_IntroLabel.Font = new System.Drawing.Font(m_IntroLabel.Font.FontFamily, this.Font.SizeInPoints);
						break;
					}
				}
			}
		}
	}
}
