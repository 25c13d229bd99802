/*
 * Provides the first page of the LS2100 creation wizard, which collects a name, a product type and
 * a version. The constructor fills the type list and the first type's versions.
 * DoDataExchange(false) loads the controls, and DoDataExchange(true) validates them, writes them
 * into the wizard's descriptor and creates or replaces the device in Sys. The device is shared
 * through the wizard, so later pages see it. If the new device reports errors, they are shown, the
 * device is deleted and the wizard closes.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.ComponentModel;

using QuataTro.Config.ProductDef;
using QuataTro.UI.Sys;
using QuataTro.DocumentView;
using QuataTro.InternalInterfaces;
using QuataTro.Automation;
using QuataTro.Util;

namespace QuataTro.UI.LS2100
{
	public class LS2100ComponentWizardPage1 : WizardPage
	{
		private System.Windows.Forms.ComboBox comboBoxVersion;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textBoxName;
		private System.Windows.Forms.Label label3;
		public QuataTro.Util.Validator validator1;
		private System.Windows.Forms.ErrorProvider errorProvider1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox comboBoxType;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label4;
		/// <summary>
		/// Last folder name of the chosen type's ProductDirectory, for example "...\Products\Std"
		/// gives "Std". It is copied into Descriptor.SubType on save.
		/// </summary>
		private string ProductSubType;
		/// <summary>
		/// Lists the load errors of a newly added device.
		/// </summary>
		private EventViewerDialog m_EventViewerDialog = new EventViewerDialog();

		public LS2100ComponentWizardPage1()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			m_EventViewerDialog = new EventViewerDialog();
		}

		public LS2100ComponentWizardPage1(LS2100ComponentWizard wiz) : base(wiz)
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			// The first product type supplies the versions, the descriptor's versions and the
			// subtype until a type is chosen in the combo; comboBoxType_SelectedIndexChanged then
			// takes them from the chosen type.
			bool first = true;
			foreach (IProductTypeInfo productInfo in Descriptor.ProductTypesInfo)
			{
				comboBoxType.Items.Add(productInfo.ProductDescription);
				if (first == true)
				{
					//get the product versions from the first product definition
					foreach(string version in productInfo.Versions)
					{
						comboBoxVersion.Items.Add(version);
					}
					
					//get the product sub-type
					
					Descriptor.SetVersions(productInfo);
					ProductSubType = Path.GetFileName(productInfo.ProductDirectory);
					
					first = false;				
				}
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );	
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.comboBoxVersion = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxName = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.validator1 = new QuataTro.Util.Validator();
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider();
			this.comboBoxType = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// comboBoxVersion
			// 
			this.comboBoxVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxVersion.Location = new System.Drawing.Point(103, 128);
			this.validator1.SetMaxValue(this.comboBoxVersion, "");
			this.validator1.SetMinValue(this.comboBoxVersion, "");
			this.comboBoxVersion.Name = "comboBoxVersion";
			this.validator1.SetRequired(this.comboBoxVersion, false);
			this.comboBoxVersion.Size = new System.Drawing.Size(123, 21);
			this.comboBoxVersion.Sorted = true;
			this.comboBoxVersion.TabIndex = 11;
			this.validator1.SetValidatorType(this.comboBoxVersion, QuataTro.Util.Validator.ValidatorType.String);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(34, 54);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(49, 14);
			this.label2.TabIndex = 10;
			this.label2.Text = "Name:";
			// 
			// textBoxName
			// 
			this.textBoxName.Location = new System.Drawing.Point(103, 51);
			this.validator1.SetMaxValue(this.textBoxName, "");
			this.validator1.SetMinValue(this.textBoxName, "");
			this.textBoxName.Name = "textBoxName";
			this.validator1.SetRequired(this.textBoxName, true);
			this.textBoxName.Size = new System.Drawing.Size(123, 20);
			this.textBoxName.TabIndex = 8;
			this.textBoxName.Text = "";
			this.validator1.SetValidatorType(this.textBoxName, QuataTro.Util.Validator.ValidatorType.String);
			this.textBoxName.TextChanged += new System.EventHandler(this.textBoxName_TextChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(34, 128);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(49, 14);
			this.label3.TabIndex = 9;
			this.label3.Text = "Version:";
			// 
			// validator1
			// 
			this.validator1.Enabled = true;
			this.validator1.ErrorProvider = this.errorProvider1;
			this.validator1.ValidateAllOnly = false;
			this.validator1.ValidateArray = false;
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			// 
			// comboBoxType
			// 
			this.comboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxType.Location = new System.Drawing.Point(103, 88);
			this.validator1.SetMaxValue(this.comboBoxType, "");
			this.validator1.SetMinValue(this.comboBoxType, "");
			this.comboBoxType.Name = "comboBoxType";
			this.validator1.SetRequired(this.comboBoxType, false);
			this.comboBoxType.Size = new System.Drawing.Size(200, 21);
			this.comboBoxType.Sorted = true;
			this.comboBoxType.TabIndex = 15;
			this.validator1.SetValidatorType(this.comboBoxType, QuataTro.Util.Validator.ValidatorType.String);
			this.comboBoxType.SelectedIndexChanged += new System.EventHandler(this.comboBoxType_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.TabIndex = 16;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(34, 88);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(49, 14);
			this.label4.TabIndex = 17;
			this.label4.Text = "Type::";
			// 
			// LS2100ComponentWizardPage1
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.label4,
																		  this.comboBoxType,
																		  this.label1,
																		  this.comboBoxVersion,
																		  this.label2,
																		  this.textBoxName,
																		  this.label3});
			this.Name = "Page1";
			this.Size = new System.Drawing.Size(330, 279);
			this.Title = "Name and Version";
			this.ResumeLayout(false);

		}
		#endregion

		#region Properties
		public IMultiProductComponentDescriptor Descriptor
		{
			get
			{
				return Wizard.Descriptor;
			}
		}

		public ISystem Sys
		{
			get
			{
				return Wizard.Sys;
			}
		}

		public LS2100ComponentWizard Wizard
		{
			get
			{
				return m_Wizard as LS2100ComponentWizard;
			}
		}

		public ILS2100Device Device
		{
			get
			{
				return Wizard.Device;
			}
			set
			{
				Wizard.Device = value;
			}
		}
		#endregion

		#region Overrides
		/// <summary>
		/// With false, fills the controls from the descriptor. With true, validates the input and
		/// applies it to the descriptor and the device.
		/// </summary>
		public override bool DoDataExchange(bool saveAndValidate)
		{
			base.DoDataExchange (saveAndValidate);

			if(!saveAndValidate)
			{
				textBoxName.Text = Descriptor.Name;
				// Both combos are sorted, so index 0 is the alphabetically first description, not
				// necessarily the type the constructor used. Changing the selection fires
				// comboBoxType_SelectedIndexChanged, which reloads the versions and subtype for
				// that type.
				if (comboBoxType.Items.Count > 0)
					comboBoxType.SelectedIndex = 0;

				if (comboBoxVersion.Items.Count > 0)
				{
					// The newest version is found by culture-sensitive string comparison, so "10.0"
					// sorts below "9.0".
					string max = this.comboBoxVersion.Items[0].ToString();
					foreach (string item in comboBoxVersion.Items)
					{
						// Find the maximum value
						if (string.Compare(item, max) > 0)
							max = item;
					}
					// FindString matches by prefix. A result below 0 leaves the current selection
					// unchanged.
					int index = comboBoxVersion.FindString(max);
					if (index >= 0 )
						comboBoxVersion.SelectedIndex = index;
				}
				return true;
			}
			else
			{
				// Blocks the page while any validated field, such as the required name, is
				// invalid.
				if(validator1.InvalidCount > 0)
					return false;
			
				try
				{
					Descriptor.Name		= textBoxName.Text;
					Descriptor.Version	= comboBoxVersion.Text;
					Descriptor.SubType  = ProductSubType;
					
					// The first pass adds a device. On a return to this page, the existing device
					// is renamed in place, or deleted and re-added when the version changed.
					if (Device == null)
					{
						Device = (ILS2100Device) Sys.AddDevice(Descriptor);
					}
					else
					{
						if (Device.Name != Descriptor.Name)
							Device.Name = Descriptor.Name;
					
						if (Device.ProductVersion != Descriptor.Version)
						{
							Sys.DeleteDevice(Device.Name);
							Device = (ILS2100Device) Sys.AddDevice(Descriptor);
						}
					}
				}

				catch(GEException gex)
				{
					ExceptionMessageBox.Show(gex);
					Device = null;
					return false;
				}

				// Only items that are not Normal are copied into the viewer. The device is then
				// deleted, the wizard closes and false keeps the page from advancing.
				if (Device.ErrorContext.HasError)
				{
					m_EventViewerDialog.EventViewer.ErrorContext = Device.ErrorContext;
					m_EventViewerDialog.EventViewer.Clear();
					foreach(IErrorContextItem error in Device.ErrorContext.Items)
					{
						// only add the item if the error is not Normal
						if (error.Type != ErrorType.Normal)
							m_EventViewerDialog.EventViewer.ErrorContext.ReportError(error.Location, error.Type, error.Message);
					}

					m_EventViewerDialog.ShowDialog();
					Sys.DeleteDevice(Device.Name);
					Wizard.Close();
					return false;
				}
				return true;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Next/Finish is enabled only while the validator counts no invalid fields.
		/// </summary>
		private void textBoxName_TextChanged(object sender, System.EventArgs e)
		{
			Wizard.NextOrFinishButton.Enabled = this.validator1.InvalidCount == 0;
		}	

		private void comboBoxType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The shown type supplies the versions, with the newest selected, and the subtype.
			foreach (IProductTypeInfo productInfo in Descriptor.ProductTypesInfo)
			{
				if (productInfo.ProductDescription == (string) comboBoxType.SelectedItem)
				{
					comboBoxVersion.Items.Clear();
					foreach(string version in productInfo.Versions)
					{
						comboBoxVersion.Items.Add(version);
					}
					// The list is sorted, so this selects the alphabetically last version. An
					// empty list gives -1, which clears the selection.
					comboBoxVersion.SelectedIndex = comboBoxVersion.Items.Count - 1;
					Descriptor.SetVersions(productInfo);
					ProductSubType = Path.GetFileName(productInfo.ProductDirectory);
				}
			}
		}
		#endregion
	}
}
