using System.Drawing;
using QuataTro.UI.LS2100;
using Xunit;

namespace LS2100.Tests
{
	public class ResourcesTests
	{
		[Fact]
		public void FormsThatReadTheirOwnResourcesConstruct()
		{
			using (new LS2100FrameWnd()) { }
			using (new LS2100KeypadFrame()) { }
			using (new LS2100Keypad()) { }
			using (new LS2100DeviceDownloadWizardSelectPage(null)) { }
		}

		[Fact]
		public void ProxyBitmapAndKeypadTextsComeFromTheResources()
		{
			Bitmap bitmap = new LS2100ComponentProxy().GetBitmap();
			Assert.Equal(new Size(16, 16), bitmap.Size);
			Assert.Equal("Pump Selected: 1", string.Format(LS2100ComponentUIResources.PumpSelected, 1));
			Assert.Equal("LS2100", new LS2100Options().DisplayName);
		}
	}
}
