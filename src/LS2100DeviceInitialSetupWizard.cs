/*
 * Runs a two-page initial setup wizard for an LS2100 device. The device argument is not stored,
 * and CommPort reads the port from the second page.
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
	public class LS2100DeviceInitialSetupWizard : Wizard
	{
		public LS2100DeviceInitialSetupWizard(ILS2100Device device) 
		{
			AddPage( new LS2100DeviceInitialSetupWizardPage1(this) );

			LS2100DeviceInitialSetupWizardPage2 pg2 = new LS2100DeviceInitialSetupWizardPage2(this);
			AddPage(pg2);
		}

		public Port CommPort
		{
			get
			{
				// The second page added is fetched with index 2.
				LS2100DeviceInitialSetupWizardPage2 pg = GetPage(2) as LS2100DeviceInitialSetupWizardPage2;
				return pg.CommPort;
			}
		}
	}
}
