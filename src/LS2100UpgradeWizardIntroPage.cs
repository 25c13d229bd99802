/*
 * Provides the upgrade wizard's welcome page, which picks the next page by whether the wizard
 * found any newer product versions.
 */
using System;
using System.Windows.Forms;
using QuataTro.Automation;
using QuataTro.Util;

namespace QuataTro.UI.LS2100
{
	public class LS2100UpgradeWizardIntroPage : WizardPage
	{
		private Label m_IntroLabel;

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
			this.m_IntroLabel.Text = "Welcome to the LS2100 Product Version Upgrade wizard. This wizard will lead you th" +
				"rough the steps necessary to upgrade your LS2100 configuration to use a newer v" +
				"ersion of the LS2100 product than the one it is currently configured with.";
			this.Controls.Add(this.m_IntroLabel);
			this.Name = "LS2100UpgradeWizardIntroPage";
			this.Size = new System.Drawing.Size(384, 264);
			this.ResumeLayout(false);

		}

		public LS2100UpgradeWizardIntroPage(LS2100UpgradeWizard wizard) : base (wizard)
		{
			InitializeComponent();
		}

		#region Properties
		/// <summary>
		/// These names must match the Name values set on the target pages.
		/// </summary>
		public override string NextPageName
		{
			get
			{
				LS2100UpgradeWizard wizard = m_Wizard as LS2100UpgradeWizard;
				if (wizard.NewerVersions.GetLength(0) == 0)
					return "NoNewerVersionsPage";
				else
					return "SelectNewerVersionPage";
			}
		}
		#endregion
	}
}
