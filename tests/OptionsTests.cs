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
		public void OptionsSaveAndLoadThroughToolboxValues()
		{
			LS2100Options options = new LS2100Options();
			options.Load();
			Assert.False(options.ShowAbbreviatedNames);
			Assert.False(options.ExpertMode);

			options.ShowAbbreviatedNames = true;
			LS2100Options copy = (LS2100Options)options.Clone();
			copy.Copy(options);
			copy.Save();
			Assert.True((bool)ToolboxGlobal.Values["CurrentUser\\LS2100\\ShowAbbreviatedNames"]);

			LS2100Options loaded = new LS2100Options();
			loaded.Load();
			Assert.True(loaded.ShowAbbreviatedNames);
			ToolboxGlobal.Values["CurrentUser\\LS2100\\ShowAbbreviatedNames"] = false;
		}

		[Fact]
		public void ExpertModeAsksForTheFullAccessPasswordUntilRightOrCancelled()
		{
			LS2100Options options = new LS2100Options();
			int asked = 0;
			using (ModalAnswer answer = new ModalAnswer(form =>
			{
				PasswordDialog dialog = form as PasswordDialog;
				if (dialog == null)
					return DialogResult.OK; // the "incorrect password" message
				asked++;
				TextBox box = Find<TextBox>(dialog);
				if (asked == 1) { box.Text = "wrong"; return DialogResult.OK; }
				if (asked == 2) return DialogResult.Cancel;
				box.Text = LS2100ComponentUIResources.FullAccessPassword;
				return DialogResult.OK;
			}))
			{
				options.ExpertMode = true;
				Assert.False(options.ExpertMode);
				Assert.Equal(2, asked);
				Assert.Contains(answer.Seen, s => s.Contains(GlobalResources.IncorrectPassword));

				options.ExpertMode = true;
				Assert.True(options.ExpertMode);
			}
		}
	}
}
