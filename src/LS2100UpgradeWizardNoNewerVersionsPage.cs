/*
 * Provides the page that tells the user no newer LS2100 version is installed and leads nowhere
 * further.
 */
using System.Windows.Forms;
using QuataTro.Automation;
using QuataTro.Util;

namespace QuataTro.UI.LS2100
{
	public class LS2100UpgradeWizardNoNewerVersionsPage : WizardPage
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
			this.m_IntroLabel.Size = new System.Drawing.Size(272, 80);
			this.m_IntroLabel.TabIndex = 0;
			this.m_IntroLabel.Text = "There are no newer versions of the LS2100 product installed on this computer. Ple" +
				"ase install a newer version and try again.";
			this.Controls.Add(this.m_IntroLabel);
			this.Name = "LS2100UpgradeWizardNoNewerVersionsPage";
			this.Size = new System.Drawing.Size(384, 264);
			this.ResumeLayout(false);

		}

		public LS2100UpgradeWizardNoNewerVersionsPage(LS2100UpgradeWizard wizard) : base (wizard)
		{
			InitializeComponent();

			// This must equal the name the intro page returns when no newer versions exist.
			Name = "NoNewerVersionsPage";
		}

		#region Properties
		/// <summary>
		/// Returns -1 rather than a page index.
		/// </summary>
		public override int NextPage
		{
			get
			{
				return -1;
			}
		}
		#endregion
	}
}
