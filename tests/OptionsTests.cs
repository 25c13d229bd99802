/*
 * Checks that turning expert mode on asks for the full-access password, asks again after a wrong
 * one and stays off on Cancel, and that Clone copies a setting.
 */
using System.Windows.Forms;
using QuataTro.UI.LS2100;
using QuataTro.Util;
using Xunit;
using static LS2100.Tests.Ui;

namespace LS2100.Tests
{
	public class OptionsTests
	{
		[Fact]
		public void ExpertModeAsksForTheFullAccessPasswordAgainAfterAWrongOneAndStaysOffOnCancel()
		{
			LS2100Options options = new LS2100Options();
			int asked = 0;
			// A wrong password is typed at the first prompt and the second prompt is cancelled;
			// any window that is not a password dialog gets OK.
			using (ModalAnswer answer = new ModalAnswer(form =>
			{
				PasswordDialog dialog = form as PasswordDialog;
				if (dialog == null)
					return DialogResult.OK; // the "incorrect password" message
				asked++;
				if (asked == 2)
					return DialogResult.Cancel;
				Find<TextBox>(dialog).Text = "wrong";
				return DialogResult.OK;
			}))
			{
				options.ExpertMode = true;
				Assert.False(options.ExpertMode);
				Assert.Equal(2, asked);
				Assert.Contains(answer.Seen, s => s.Contains(GlobalResources.IncorrectPassword));
			}
		}

		[Fact]
		public void CloneKeepsTheSettings()
		{
			LS2100Options options = new LS2100Options();
			options.ShowAbbreviatedNames = true;
			Assert.True(((LS2100Options)options.Clone()).ShowAbbreviatedNames);
		}
	}
}
