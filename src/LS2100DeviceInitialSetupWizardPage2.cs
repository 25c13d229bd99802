using System;
using System.ComponentModel;
using System.Windows.Forms;

using QuataTro.Automation;
using QuataTro.Util;

namespace QuataTro.UI.LS2100
{
	public class LS2100DeviceInitialSetupWizardPage2 : WizardPage
	{
		private System.Windows.Forms.Label m_CommPortLabel;
		private System.Windows.Forms.ComboBox m_CommPortComboBox;

		#region Constructor
		/// <summary>
		/// The combo lists the Port enum names so that CommPort can parse the text back.
		/// </summary>
		public LS2100DeviceInitialSetupWizardPage2(LS2100DeviceInitialSetupWizard wizard) : base(wizard)
		{
			InitializeComponent();

			// Initialize the Comm port list here. 
			// It should be done here, rather that the designer,
			// since InitializeComponent might be called again,
			// if the control properties change.
			m_CommPortComboBox.DataSource	= Enum.GetNames(typeof(Port));
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_CommPortComboBox = new System.Windows.Forms.ComboBox();
			this.m_CommPortLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_CommPortComboBox
			// 
			this.m_CommPortComboBox.Location = new System.Drawing.Point(128, 48);
			this.m_CommPortComboBox.Name = "m_CommPortComboBox";
			this.m_CommPortComboBox.Size = new System.Drawing.Size(96, 21);
			this.m_CommPortComboBox.TabIndex = 1;
			this.m_CommPortComboBox.Text = "Comm 1";
			// 
			// m_CommPortLabel
			// 
			this.m_CommPortLabel.AutoSize = true;
			this.m_CommPortLabel.Location = new System.Drawing.Point(56, 52);
			this.m_CommPortLabel.Name = "m_CommPortLabel";
			this.m_CommPortLabel.Size = new System.Drawing.Size(64, 16);
			this.m_CommPortLabel.TabIndex = 0;
			this.m_CommPortLabel.Text = "Comm Port:";
			this.m_CommPortLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// LS2100DeviceInitialSetupWizardPage2
			// 
			this.Controls.Add(this.m_CommPortLabel);
			this.Controls.Add(this.m_CommPortComboBox);
			this.Name = "LS2100DeviceInitialSetupWizardPage2";
			this.Size = new System.Drawing.Size(392, 296);
			this.ResumeLayout(false);
			
		}
		#endregion

		/// <summary>
		/// Throws if the combo text is not a Port name, such as the designer default "Comm 1"
		/// before the data source applies.
		/// </summary>
		public Port CommPort
		{
			get
			{
				return (Port) Enum.Parse(typeof(Port), m_CommPortComboBox.Text);
			}
		}
	}
}
