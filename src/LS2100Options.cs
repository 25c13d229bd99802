/*
 * Keeps two LS2100 settings, abbreviated names and expert mode, on top of the base options data.
 * Clone and Copy carry both across, and Load and Save move them to and from ToolboxGlobal.Values
 * before handing over to the base class. Switching expert mode on through its property asks for a
 * password first.
 */
using System.Resources;
using System.Windows.Forms;
using QuataTro.Automation;
using QuataTro.Util;

namespace QuataTro.UI.LS2100
{
	public class LS2100Options : OptionsData
	{
		private bool m_ShowAbbreviatedNames = false;
		private bool m_ExpertMode = false;

		public LS2100Options() : base()
		{
		}

		public override IOptionsData Clone()
		{
			LS2100Options clone = new LS2100Options();
			clone.Copy(this);
			return clone;
		}

		public override ResourceManager Resources
		{
			get { return LS2100ComponentOptionsResources.ResourceManager;  }
		}

		public override void Copy(IOptionsData from)
		{
			LS2100Options copyFrom = from as LS2100Options;
			base.Copy(copyFrom);

			this.ShowAbbreviatedNames = copyFrom.ShowAbbreviatedNames;
			// The field is set directly so that copying an enabled expert mode does not bring up
			// the password prompt.
			this.m_ExpertMode = copyFrom.ExpertMode;
		}

		public override bool HasOptions
		{
			get
			{
				return true;
			}
		}

		public bool ShowAbbreviatedNames
		{
			get { return m_ShowAbbreviatedNames; }
			set { m_ShowAbbreviatedNames = value; }
		}

		public bool ExpertMode
		{
			get { return m_ExpertMode; }
			set 
			{ 
				string password = "";
				bool done = false;
				
				// Every time somebody wants to enable the expert mode they have to enter
				// the password.
				if (value && ! m_ExpertMode)
				{
					// A wrong password shows an error and asks again, while closing the dialog any
					// other way returns and leaves the flag unchanged.
					while (! done)
					{
						PasswordDialog dialog = new PasswordDialog(GlobalResources.EnterFullAccessPassword);
						DialogResult button = dialog.ShowDialog();
						if (button == DialogResult.OK)
						{
							password = dialog.Password;
							if (password == LS2100ComponentUIResources.FullAccessPassword)
								done = true;
							else
								System.Windows.Forms.MessageBox.Show(GlobalResources.IncorrectPassword, 
									System.Windows.Forms.Application.ProductName, 
									System.Windows.Forms.MessageBoxButtons.OK, 
									System.Windows.Forms.MessageBoxIcon.Stop);
						}
						else return;
					}
				}
				// Reached when turning the mode off, setting the value it already has, or after a
				// matching password.
				m_ExpertMode = value; 
			}								
		}

		public override void Load()
		{
			// LS2100 options:
			this.m_ShowAbbreviatedNames = (bool)ToolboxGlobal.Values["CurrentUser\\LS2100\\ShowAbbreviatedNames"];
			this.m_ExpertMode = (bool)ToolboxGlobal.Values["Volatile\\LS2100\\ExpertMode"];
			base.Load();
		}

		public override void Save()
		{
			// LS2100 options:
			ToolboxGlobal.Values["CurrentUser\\LS2100\\ShowAbbreviatedNames"] = this.m_ShowAbbreviatedNames;
			ToolboxGlobal.Values["Volatile\\LS2100\\ExpertMode"] = this.m_ExpertMode;
			base.Save();
		}
	}
}
