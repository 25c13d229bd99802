/*
 * Provides the second page of the LS2100 creation wizard. It lists the optional libraries of the
 * device created on page 1, all checked by default. On leaving, it references each checked library
 * from a folder built from the install directory, the device subtype, the chosen version and the
 * library name. Going back deletes that device, so page 1 adds it again.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using QuataTro.Config.ProductDef;
using QuataTro.Automation;
using QuataTro.Util;

namespace QuataTro.UI.LS2100
{
	public class LS2100ComponentWizardPage2 : WizardPage
	{
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ListView m_OptionalLibrariesList;
		private System.ComponentModel.IContainer components;

		public LS2100ComponentWizardPage2()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		public LS2100ComponentWizardPage2(LS2100ComponentWizard wiz) : base(wiz)
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
		{
			this.label2 = new System.Windows.Forms.Label();
			this.m_OptionalLibrariesList = new System.Windows.Forms.ListView();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(128, 16);
			this.label2.TabIndex = 17;
			this.label2.Text = "Optional Libraries:";
			// 
			// m_OptionalLibrariesList
			// 
			this.m_OptionalLibrariesList.CheckBoxes = true;
			this.m_OptionalLibrariesList.Location = new System.Drawing.Point(16, 40);
			this.m_OptionalLibrariesList.Name = "m_OptionalLibrariesList";
			this.m_OptionalLibrariesList.Size = new System.Drawing.Size(416, 168);
			this.m_OptionalLibrariesList.TabIndex = 16;
			this.m_OptionalLibrariesList.View = System.Windows.Forms.View.Details;
			// 
			// LS2100ComponentWizardPage2
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.label2,
																		  this.m_OptionalLibrariesList});
			this.Name = "LS2100ComponentWizardPage2";
			this.Size = new System.Drawing.Size(464, 232);
			this.Title = "Optional Library Selection";
			this.ResumeLayout(false);

		}
		#endregion

		#region Override Methods
		/// <summary>
		/// On load, the columns and items are rebuilt each time, so revisiting the page adds no
		/// duplicates. Nothing is listed when no device exists.
		/// </summary>
		public override bool DoDataExchange(bool saveAndValidate)
		{
			base.DoDataExchange (saveAndValidate);

			if(!saveAndValidate)
			{
				if(Wizard.Device != null)
				{
					// Set up columns for LS2100 optional libraries list.
					m_OptionalLibrariesList.Columns.Clear();
					m_OptionalLibrariesList.Items.Clear();

					m_OptionalLibrariesList.Columns.Add(GlobalResources.Name, 60, HorizontalAlignment.Left);
					m_OptionalLibrariesList.Columns.Add(GlobalResources.Description, 60, HorizontalAlignment.Left);

					ArrayList optionalLibraries = Wizard.Device.OptionalLibraries;
					foreach (IBlockLibraryInfo library in optionalLibraries)
					{
						ListViewItem item	= new ListViewItem(library.Name);
						item.SubItems.Add(library.Description);
						item.Checked = true;
						m_OptionalLibrariesList.Items.Add(item);
					}
					foreach (ColumnHeader column in m_OptionalLibrariesList.Columns)
						column.Width = -2;
				}
				return true;
			}
			else
			{
				try
				{
					if(Wizard.Device != null)
					{
						try
						{
							string libPath;
							// Add Libraries to a standard LS2100.
							foreach (ListViewItem item in m_OptionalLibrariesList.CheckedItems)
							{
								// For example, LS2100Directory "D:\LS2100", subtype "Std", version
								// "2.1" and library "Drive" give "D:\LS2100\Std\2.1\Drive". The
								// version comes from the descriptor that page 1 filled.
								libPath = System.IO.Path.Combine(InstallInfo.LS2100Directory, Wizard.Device.ProductSubType);
								libPath = Path.Combine(libPath, Descriptor.Version);
								libPath = Path.Combine(libPath, item.Text); // The name of the library.
								Wizard.Device.Libraries.Reference(libPath);
							}
						}
						catch(GEException e)
						{
							// A failure here is shown and keeps the wizard on this page.
							ExceptionMessageBox.Show(e);
							return false;
						}
					}
				}
				catch(GEException ge)
				{
					// Shows a GEException raised outside the library loop and keeps the wizard on
					// this page.
					ExceptionMessageBox.Show(ge);
					return false;
				}
				return true;
			}
		}


		/// <summary>
		/// Removes the device from Sys and clears it in the wizard, so page 1's save path calls
		/// AddDevice again.
		/// </summary>
		public override void OnPrevPage()
		{
			if(Wizard.Device != null)
				Wizard.Sys.DeleteDevice(Wizard.Device.Name);

			Wizard.Device = null;
		}
		#endregion

        #region Properties
        public LS2100ComponentWizard Wizard
		{
			get
			{
				return m_Wizard as LS2100ComponentWizard;
			}
		}

		public IComponentDescriptor Descriptor
		{
			get
			{
				return Wizard.Descriptor;
			}
		}
        #endregion
    }
}
