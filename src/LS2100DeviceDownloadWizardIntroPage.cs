/*
 * Shows a static welcome page for the LS2100 download wizard, with two labels explaining that the
 * next page selects components to download.
 */
using QuataTro.Util;

namespace QuataTro.UI.LS2100
{
	/// <summary>
	/// Summary description for LS2100DeviceDownloadWizardIntroPage.
	/// </summary>
	public class LS2100DeviceDownloadWizardIntroPage : QuataTro.Util.WizardPage
	{
        private System.Windows.Forms.Label m_IntroLabel2;
        private System.Windows.Forms.Label m_IntroLabel;

        /// <summary>
        /// The wizard is handed to the WizardPage base constructor before the labels are built.
        /// </summary>
        public LS2100DeviceDownloadWizardIntroPage(LS2100DownloadWizard wizard):base(wizard)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.m_IntroLabel = new System.Windows.Forms.Label();
            this.m_IntroLabel2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_IntroLabel
            // 
            this.m_IntroLabel.Location = new System.Drawing.Point(40, 32);
            this.m_IntroLabel.Name = "m_IntroLabel";
            this.m_IntroLabel.Size = new System.Drawing.Size(272, 64);
            this.m_IntroLabel.TabIndex = 0;
            this.m_IntroLabel.Text = "Welcome to the Download wizard. This wizard will guide you through downloading t" +
                "he controller and Dsp card.";
            // 
            // m_IntroLabel2
            // 
            this.m_IntroLabel2.Location = new System.Drawing.Point(40, 96);
            this.m_IntroLabel2.Name = "m_IntroLabel2";
            this.m_IntroLabel2.Size = new System.Drawing.Size(272, 112);
            this.m_IntroLabel2.TabIndex = 1;
            this.m_IntroLabel2.Text = @"The first step is to select which components are to be downloaded. The next page of the wizard contains a tree of downloadable targets. The tool will perform a scan of the system and automatically select the ones that it determines need to be downloaded. You may override the selected downloads by clicking on the check boxes.";
            // 
            // LS2100DeviceDownloadWizardIntroPage
            // 
            this.Controls.Add(this.m_IntroLabel2);
            this.Controls.Add(this.m_IntroLabel);
            this.Name = "LS2100DeviceDownloadWizardIntroPage";
            this.Size = new System.Drawing.Size(384, 264);
            this.ResumeLayout(false);

        }
	}
}
