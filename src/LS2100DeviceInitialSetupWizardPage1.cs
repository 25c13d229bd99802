using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Util = QuataTro.Util;

namespace QuataTro.UI.LS2100
{
	/// <summary>
	/// Summary description for LS2100InitialSetupWizardPage1.
	/// </summary>
	public class LS2100DeviceInitialSetupWizardPage1 : Util.WizardPage
	{
		private System.Windows.Forms.Label	m_IntroLabel;
		/// <summary>
		/// The page only shows a fixed welcome text; it takes the setup wizard so the base page can
		/// attach to it.
		/// </summary>
		public LS2100DeviceInitialSetupWizardPage1(LS2100DeviceInitialSetupWizard wizard) : base(wizard)
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_IntroLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_IntroLabel
			// 
			this.m_IntroLabel.Location = new System.Drawing.Point(40, 32);
			this.m_IntroLabel.Name = "m_IntroLabel";
			this.m_IntroLabel.Size = new System.Drawing.Size(272, 64);
			this.m_IntroLabel.TabIndex = 0;
			this.m_IntroLabel.Text = "Welcome to the LS2100 device initial setup wizard. To perform this wizard you wil" +
			                         "l need a serial connection from your computer to the LS2100 UCVE processor board" +
			                         ".";
			this.m_IntroLabel.Click += new System.EventHandler(this.m_IntroLabel_Click);
			// 
			// LS2100DeviceInitialSetupWizardPage1
			// 
			this.Controls.Add(this.m_IntroLabel);
			this.Name = "LS2100DeviceInitialSetupWizardPage1";
			this.Size = new System.Drawing.Size(384, 264);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Clicking the welcome label does nothing.
		/// </summary>
		private void m_IntroLabel_Click(object sender, EventArgs e)
		{
		
		}

		
	}
}
