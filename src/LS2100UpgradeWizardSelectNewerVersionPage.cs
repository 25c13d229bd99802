/*
 * Lets the user pick the LS2100 version to upgrade to. On load, the combo box is filled from the
 * owning upgrade wizard's NewerVersions array, and the last entry is preselected. Whether the user
 * moves to the next page or finishes, the chosen text is written back to the wizard's
 * UpgradeVersion.
 */
using QuataTro.Util;
namespace QuataTro.UI.LS2100
{
	/// <summary>
	/// Summary description for LS2100UpgradeWizardSelectNewerVersionPage.
	/// </summary>
	public class LS2100UpgradeWizardSelectNewerVersionPage : QuataTro.Util.WizardPage
	{
        private System.Windows.Forms.ComboBox m_VersionsComboBox;
        private System.Windows.Forms.Label m_VersionLabel;
        private System.Windows.Forms.Label m_IntroLabel;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.m_IntroLabel = new System.Windows.Forms.Label();
            this.m_VersionsComboBox = new System.Windows.Forms.ComboBox();
            this.m_VersionLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_IntroLabel
            // 
            this.m_IntroLabel.Location = new System.Drawing.Point(40, 32);
            this.m_IntroLabel.Name = "m_IntroLabel";
            this.m_IntroLabel.Size = new System.Drawing.Size(272, 32);
            this.m_IntroLabel.TabIndex = 0;
            this.m_IntroLabel.Text = "Select the newer version of the LS2100 product to which you wish to upgrade.";
            // 
            // m_VersionsComboBox
            // 
            this.m_VersionsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_VersionsComboBox.Location = new System.Drawing.Point(144, 88);
            this.m_VersionsComboBox.Name = "m_VersionsComboBox";
            this.m_VersionsComboBox.Size = new System.Drawing.Size(121, 21);
            this.m_VersionsComboBox.TabIndex = 2;
            // 
            // m_VersionLabel
            // 
            this.m_VersionLabel.AutoSize = true;
            this.m_VersionLabel.Location = new System.Drawing.Point(80, 88);
            this.m_VersionLabel.Name = "m_VersionLabel";
            this.m_VersionLabel.Size = new System.Drawing.Size(45, 13);
            this.m_VersionLabel.TabIndex = 1;
            this.m_VersionLabel.Text = "Version:";
            this.m_VersionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LS2100UpgradeWizardSelectNewerVersionPage
            // 
            this.Controls.Add(this.m_VersionLabel);
            this.Controls.Add(this.m_VersionsComboBox);
            this.Controls.Add(this.m_IntroLabel);
            this.Name = "LS2100UpgradeWizardSelectNewerVersionPage";
            this.Size = new System.Drawing.Size(384, 264);
            this.Load += new System.EventHandler(this.LS2100UpgradeWizardSelectNewerVersionPage_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        public LS2100UpgradeWizardSelectNewerVersionPage(LS2100UpgradeWizard wizard)
            : base(wizard)
        {
            InitializeComponent();
            // Runs after InitializeComponent, so this name replaces the designer-set class name.
            Name = "SelectNewerVersionPage";
        }

        private void LS2100UpgradeWizardSelectNewerVersionPage_Load(object sender, System.EventArgs e)
        {
            LS2100UpgradeWizard wizard = m_Wizard as LS2100UpgradeWizard;
            m_VersionsComboBox.DataSource = wizard.NewerVersions;
            // Preselects the last array element, so with three versions index 2 is shown; an empty
            // array gives index -1.
            m_VersionsComboBox.Text = wizard.NewerVersions[wizard.NewerVersions.GetLength(0)-1];
        }

        public override bool OnFinish()
        {
            LS2100UpgradeWizard wizard = m_Wizard as LS2100UpgradeWizard;
            // OnNextPage does the same, so UpgradeVersion is set whichever way the page is left.
            wizard.UpgradeVersion = m_VersionsComboBox.Text;
            return base.OnFinish ();
        }

        public override bool OnNextPage()
        {
            LS2100UpgradeWizard wizard = m_Wizard as LS2100UpgradeWizard;
            wizard.UpgradeVersion = m_VersionsComboBox.Text;
            return base.OnNextPage ();
        }
	}
}
