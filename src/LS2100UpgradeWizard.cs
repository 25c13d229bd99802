/*
 * A wizard for upgrading an LS2100 device's product version. The constructor keeps the installed
 * versions for the device's product subtype that compare greater than its current version, then
 * adds an intro page, a no-newer-versions page and a select page, each given the wizard. Device,
 * NewerVersions and the plain UpgradeVersion string, empty until set, are what the pages can read
 * and write.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using QuataTro.Automation;
using QuataTro.Util;

namespace QuataTro.UI.LS2100
{
    public class LS2100UpgradeWizard : Wizard
    {
        private string m_UpgradeVersion = "";
        public string UpgradeVersion
        {
            get { return m_UpgradeVersion; }
            set
            {
                m_UpgradeVersion = value;
            }
        }

        private void InitializeComponent()
        {

            // 
            // buttonFinish
            // 
            this.m_FinishButton.Name = "buttonFinish";
            // 
            // labelTitle
            // 
            this.labelTitle.Name = "labelTitle";
            // 
            // LS2100UpgradeWizard
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(577, 405);
            this.Name = "LS2100UpgradeWizard";
            this.Text = "LS2100 Product Version Upgrade Wizard";

        }

        /// <summary>
        /// The device passed in at construction. It is read-only through Device.
        /// </summary>
        ILS2100Device m_Device;
        ArrayList m_NewerVersions;

        #region Constructor
        public LS2100UpgradeWizard(ILS2100Device device )
        {
            m_Device = device;

            // See which new upgrade versions are available
            m_NewerVersions = new ArrayList();
            // Version strings are compared with culture-sensitive string comparison, not
            // numerically; for example "10.0" sorts before "9.0" and would not be offered.
            string[] versions = InstallInfo.SubTypeVersions( ComponentType.LS2100Device.ToString(), m_Device.ProductSubType );
            string currentVersion = m_Device.ProductVersion;
            foreach ( string v in versions ) {
                // A version equal to the current one is not offered.
                if ( v.CompareTo(currentVersion) > 0)
                    m_NewerVersions.Add(v);
            }

            // Pages are added after the list is built, so NewerVersions is already filled when
            // each page receives the wizard.
            InitializeComponent();

            // Add pages to the wizard
            AddPage(new LS2100UpgradeWizardIntroPage(this));
            AddPage(new LS2100UpgradeWizardNoNewerVersionsPage(this));
            AddPage(new LS2100UpgradeWizardSelectNewerVersionPage(this));
        }
        public ILS2100Device Device

        {
            get { return m_Device; }
        }
        internal string[] NewerVersions
        {
            // Each call returns a new string array, which is zero-length when no newer version was
            // found.
            get { return (m_NewerVersions.ToArray(typeof(String)) as string[]); }
        }
        #endregion
    }
}
