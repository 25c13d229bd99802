/*
 * Runs a two-page wizard that creates an LS2100 device in a workspace's system. Each page receives
 * the wizard, so the pages and the wizard share the Descriptor and Device properties. Finish saves
 * any device that has been set, and Cancel deletes it by name from the system.
 */
#region Using directives

using System.Windows.Forms;
using QuataTro;
using QuataTro.DocumentView;
using QuataTro.Automation;
using QuataTro.UI;
using QuataTro.Util;



#endregion

namespace QuataTro.UI.LS2100
{
	public class LS2100ComponentWizard : Wizard
	{
		private IWorkspace m_Workspace = null;

		private IMultiProductComponentDescriptor m_Descriptor = null;

		private ILS2100Device m_Device = null;

		public LS2100ComponentWizard()
		{

		}
		public LS2100ComponentWizard(IWorkspace workspace)
		{
			m_Workspace = workspace;
			// Initialize is only called here, so a wizard built with the parameterless constructor
			// has no title, no pages and a null Workspace.
			Initialize();			
		}

		public void Initialize()
		{
			this.Text = "LS2100 Creation Wizard";

			this.Descriptor = Sys.GetComponentDescriptor("", ComponentType.Creation) as IMultiProductComponentDescriptor;

			AddPage( new LS2100ComponentWizardPage1(this) );
			AddPage( new LS2100ComponentWizardPage2(this) );
		}

		public IMultiProductComponentDescriptor Descriptor
		{
			get{return m_Descriptor;}
			set{m_Descriptor = value;}
		}
		public IWorkspace Workspace
		{
			get {return m_Workspace;}
		}
		public ISystem Sys
		{
			// The workspace must also be an IDocument, because the system is reached through that
			// cast.
			get{return ((IDocument)m_Workspace).Sys;}
		}

		public ILS2100Device Device
		{
			get{return m_Device;}
			set{m_Device = value;}
		}

		protected override bool OnFinish()
		{
			if(Device != null)
			{
				try{
					Device.Save();
				}
				catch(GEException lee){
					// A failed save shows its message, and Finish still returns true.
					MessageBox.Show(lee.Message);				
				}

			}

			return true;
		}

		protected override void OnCancel()
		{
			if(Device != null)
			{
				Sys.DeleteDevice(Device.Name);
			}
		}
	}
}
