/*
 * Tests of the LS2100 creation wizard and of LS2100ComponentProxy, each run against a TempSystem
 * workspace whose folder is then checked on disk. ModalAnswer answers modal forms and message
 * boxes, either with a callback that drives the wizard or with a fixed DialogResult, and Seen
 * collects the texts it was shown. Find locates pages by type and controls by their designer
 * names, so renaming a control in the wizard breaks these tests. The wizard tests follow Wizard's
 * flow: Show enters page 1, Next calls the page's DoDataExchange(true) before moving on, and Back
 * calls OnPrevPage.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QuataTro.Automation;
using QuataTro.UI.LS2100;
using QuataTro.Util;
using Xunit;
using static LS2100.Tests.Ui;

namespace LS2100.Tests
{
	/// <summary>The creation wizard (new device) and the proxy the host's tree uses (connect, load, viewer).</summary>
	public class ComponentTests
	{
		[Fact]
		public void NewDeviceThroughTheWizardSavesTheVersionAndTheCheckedLibraries()
		{
			using (TempSystem ts = new TempSystem())
			{
				// Both flags start at the opposite of the expected values, so the asserts fail if
				// the callback never runs.
				bool nextEnabledWhileEmpty = true;
				bool nextEnabledWithName = false;
				IDevice created;
				// The wizard has two pages, so the first click is Next and the second is Finish,
				// because NextOrFinishButton returns the Finish button on the last page.
				using (new ModalAnswer(form =>
				{
					LS2100ComponentWizard wizard = (LS2100ComponentWizard)form;
					nextEnabledWhileEmpty = wizard.NextOrFinishButton.Enabled;
					Find<TextBox>(wizard, "textBoxName").Text = "Drive1";
					nextEnabledWithName = wizard.NextOrFinishButton.Enabled;
					wizard.NextOrFinishButton.PerformClick();
					ListView libraries = Find<ListView>(wizard, "m_OptionalLibrariesList");
					// The first listed optional library is the one asserted absent from device.xml
					// below.
					libraries.Items[0].Checked = false;
					wizard.NextOrFinishButton.PerformClick();
					return DialogResult.OK;
				}))
					created = LS2100ComponentProxy.CreateNewComponent(ts.Workspace);

				Assert.False(nextEnabledWhileEmpty);
				Assert.True(nextEnabledWithName);
				Assert.Equal("Drive1", ((ILS2100Device)created).Name);
				// The device is saved as device.xml in a folder named after the device under the
				// workspace folder.
				string xml = File.ReadAllText(Path.Combine(ts.Folder, "Drive1", "device.xml"));
				Assert.Contains("ProductVersion=\"V02.00.000\"", xml);
				Assert.DoesNotContain("BlowerControl.lib", xml);
				Assert.Contains("Diagnostics.lib", xml);
				Assert.Contains("MotorControl.lib", xml);
			}
		}

		[Fact]
		public void WizardPagesAddRenameReaddAndDeleteTheDevice()
		{
			using (TempSystem ts = new TempSystem())
			using (LS2100ComponentWizard wizard = new LS2100ComponentWizard(ts.Workspace))
			{
				wizard.Show(); // enters page 1: DoDataExchange(false)
				LS2100ComponentWizardPage1 page1 = Find<LS2100ComponentWizardPage1>(wizard);
				LS2100ComponentWizardPage2 page2 = Find<LS2100ComponentWizardPage2>(wizard);
				TextBox name = Find<TextBox>(page1, "textBoxName");
				ComboBox version = Find<ComboBox>(page1, "comboBoxVersion");
				Assert.Equal("V02.00.000", version.Text);

				name.Text = "A";
				// Saving page 1 already creates the device folder and its device.xml, before the
				// wizard moves on or finishes.
				Assert.True(page1.DoDataExchange(true));
				Assert.Equal("V02.00.000", wizard.Device.ProductVersion);
				Assert.True(File.Exists(Path.Combine(ts.Folder, "A", "device.xml")));

				// A second save with another name renames the same device: folder A is gone and
				// Device is named B.
				name.Text = "B";
				Assert.True(page1.DoDataExchange(true));
				Assert.False(Directory.Exists(Path.Combine(ts.Folder, "A")));
				Assert.Equal("B", wizard.Device.Name);

				// Changing the version replaces the device object (NotSame) instead of editing it,
				// but folder B stays and its device.xml gets the new version.
				version.SelectedItem = "V01.00.000";
				ILS2100Device first = wizard.Device;
				Assert.True(page1.DoDataExchange(true));
				Assert.NotSame(first, wizard.Device);
				Assert.Equal("V01.00.000", wizard.Device.ProductVersion);
				Assert.Contains("V01.00.000", File.ReadAllText(Path.Combine(ts.Folder, "B", "device.xml")));

				page2.DoDataExchange(false);
				ListView libraries = Find<ListView>(page2, "m_OptionalLibrariesList");
				Assert.Equal(2, libraries.Items.Count);
				Assert.Equal(2, libraries.CheckedItems.Count);
				// Going back from page 2 discards the device: Device becomes null and its folder
				// is deleted.
				page2.OnPrevPage();
				Assert.Null(wizard.Device);
				Assert.False(Directory.Exists(Path.Combine(ts.Folder, "B")));

				// Through the buttons: Next adds the device, Cancel deletes it.
				name.Text = "C";
				// Next calls page 1's DoDataExchange(true), so device C exists once page 2 is
				// shown, and Back then calls page 2's OnPrevPage, which deletes it.
				wizard.NextOrFinishButton.PerformClick();
				Assert.True(page2.Visible);
				Assert.True(Directory.Exists(Path.Combine(ts.Folder, "C")));
				wizard.BackButton.PerformClick();
				Assert.False(Directory.Exists(Path.Combine(ts.Folder, "C")));
				name.Text = "D";
				wizard.NextOrFinishButton.PerformClick();
				Assert.True(Directory.Exists(Path.Combine(ts.Folder, "D")));
				// Cancel deletes the device that Next added, which leaves the workspace folder
				// empty.
				wizard.ButtonCancel.PerformClick();
				Assert.Empty(Directory.GetFileSystemEntries(ts.Folder));
			}
		}

		[Fact]
		public void TheShownProductTypeSuppliesTheVersionsAndTheSubtype()
		{
			// A second product type for this test: "LS2100 basic" sorts first in the type combo,
			// after "Std" in the install folder.
			string basic = Path.Combine(InstallInfo.LS2100Directory, "basic");
			Directory.CreateDirectory(Path.Combine(basic, "V03.00.000"));
			// The copied Std template makes the new version loadable, so only the folder names
			// differ from Std.
			File.Copy(Path.Combine(InstallInfo.LS2100Directory, "Std", "V02.00.000", "Template.xml"), Path.Combine(basic, "V03.00.000", "Template.xml"));
			// The finally block removes the added type even when an assert fails, so other tests
			// see the install folder unchanged.
			try
			{
				using (TempSystem ts = new TempSystem())
				using (LS2100ComponentWizard wizard = new LS2100ComponentWizard(ts.Workspace))
				{
					wizard.Show();
					ComboBox type = Find<ComboBox>(wizard, "comboBoxType");
					ComboBox version = Find<ComboBox>(wizard, "comboBoxVersion");
					// The type shown first decides the version list, which here holds only
					// V03.00.000.
					Assert.Equal("LS2100 basic", type.Text);
					Assert.Equal("V03.00.000", version.Text);

					// Selecting another type refills the version list from that type's folders,
					// and V02.00.000 becomes the device's version.
					type.SelectedItem = "LS2100 Std";
					Assert.Equal(new object[] { "V01.00.000", "V02.00.000" }, version.Items.Cast<object>());
					Find<TextBox>(wizard, "textBoxName").Text = "Drive1";
					wizard.NextOrFinishButton.PerformClick();
					// The subtype is the folder name Std, not the text LS2100 Std shown in the
					// combo.
					Assert.Equal("Std", wizard.Device.ProductSubType);
					Assert.Equal("V02.00.000", wizard.Device.ProductVersion);
					// Cancel deletes the device that Next created, before the using block disposes
					// the wizard.
					wizard.ButtonCancel.PerformClick();
				}
			}
			finally { Directory.Delete(basic, true); }
		}

		[Fact]
		public void WizardLoadErrorsAndRefusedNamesKeepNoDevice()
		{
			using (TempSystem ts = new TempSystem())
			{
				// An existing folder with the typed name makes the wizard refuse that name.
				Directory.CreateDirectory(Path.Combine(ts.Folder, "Taken"));
				using (LS2100ComponentWizard wizard = new LS2100ComponentWizard(ts.Workspace))
				using (ModalAnswer answer = new ModalAnswer(DialogResult.OK))
				{
					wizard.Show();
					LS2100ComponentWizardPage1 page1 = Find<LS2100ComponentWizardPage1>(wizard);
					Find<TextBox>(page1, "textBoxName").Text = "Taken";
					// The refusal returns false, leaves Device null and shows a message containing
					// "already exists", which ModalAnswer answers with OK.
					Assert.False(page1.DoDataExchange(true));
					Assert.Null(wizard.Device);
					Assert.Contains(answer.Seen, s => s.Contains("already exists"));

					// A listed version whose folder has no template: the event viewer shows the
					// error, the device is deleted and the wizard closes.
					Find<TextBox>(page1, "textBoxName").Text = "NoTemplate";
					ComboBox version = Find<ComboBox>(page1, "comboBoxVersion");
					// Items.Add returns the new item's index, so the added version is also the
					// selected one.
					version.SelectedIndex = version.Items.Add("V09.00.000");
					Assert.False(page1.DoDataExchange(true));
					Assert.Contains(answer.Seen, s => s.StartsWith("Event Viewer"));
					Assert.False(Directory.Exists(Path.Combine(ts.Folder, "NoTemplate")));
					// The wizard is not visible afterwards because the failed load closes it.
					Assert.False(wizard.Visible);
				}
			}
		}

		[Fact]
		public void ProxyNamesLoadsAndConnectsItsDevice()
		{
			using (TempSystem ts = new TempSystem())
			{
				ILS2100Device device = ts.AddDevice("Drive1");
				LS2100ComponentProxy proxy = new LS2100ComponentProxy();
				// Initialize takes the DeviceInfo the system holds for Drive1, and the name, type
				// and file path checked below come from it.
				proxy.Initialize(ts.Sys.GetDeviceInfo("Drive1"));
				Assert.Equal("Drive1", proxy.GetName());
				Assert.Equal("LS2100Device", proxy.DeviceType);
				Assert.Equal(16, proxy.GetBitmap().Width);
				Assert.Equal(16, proxy.GetBitmap().Height);
				Assert.NotNull(proxy.Properties);
				Assert.Equal(Path.Combine(ts.Folder, "Drive1", "device.xml"), proxy.ComponentFilePath);
				// LoadComponent returns the same object that AddDevice created, not a newly loaded
				// device.
				Assert.Same(device, proxy.LoadComponent(new ErrorContext(), null));
				Assert.IsType<LS2100Options>(LS2100ComponentProxy.GetOptions()[0]);

				// WriteController gives the device one controller address, and the IPAddress check
				// below shows that connecting used it.
				ts.WriteController(device, "IPAddresses=192.168.101.111");
				// ConnectToComponent is called with an int second argument here and with a bool
				// one below, and after each call DisconnectFromComponent has to undo the
				// connection.
				Assert.True(proxy.ConnectToComponent(device, 0));
				Assert.True(device.DeviceConnection.IsConnected);
				Assert.Equal("192.168.101.111", device.DeviceConnection.IPAddress.ToString());
				proxy.DisconnectFromComponent(device);
				Assert.False(device.DeviceConnection.IsConnected);

				Assert.True(proxy.ConnectToComponent(device, true));
				Assert.True(device.DeviceConnection.IsConnected);
				proxy.DisconnectFromComponent(device);
				Assert.False(device.DeviceConnection.IsConnected);
			}
		}

		[Fact]
		public void ConnectingWhereNoControllerAnswersShowsTheErrorAndFails()
		{
			using (TempSystem ts = new TempSystem())
			using (ModalAnswer answer = new ModalAnswer(DialogResult.OK))
			{
				ILS2100Device device = ts.AddDevice("Drive1");
				LS2100ComponentProxy proxy = new LS2100ComponentProxy();
				proxy.Initialize(ts.Sys.GetDeviceInfo("Drive1"));

				// Without WriteController no controller answers, so each overload shows the error
				// and returns false.
				Assert.False(proxy.ConnectToComponent(device, 0));
				Assert.Contains(answer.Seen, s => s.Contains("No LS2100 controller answers"));
				// Seen is cleared so that the next assert checks the message from the bool
				// overload.
				answer.Seen.Clear();
				Assert.False(proxy.ConnectToComponent(device, true));
				Assert.Contains(answer.Seen, s => s.Contains("No LS2100 controller answers"));
				Assert.False(device.DeviceConnection.IsConnected);
			}
		}

		[Fact]
		public void ProxyReportsAMissingDeviceAndHasNoViewer()
		{
			using (TempSystem ts = new TempSystem())
			using (ModalAnswer answer = new ModalAnswer(DialogResult.OK))
			{
				LS2100ComponentProxy proxy = new LS2100ComponentProxy();
				// A DeviceInfo for a name the workspace does not hold makes LoadComponent throw a
				// GEException that names the device.
				proxy.Initialize(new DeviceInfo("Missing1"));
				GEException ex = Assert.Throws<GEException>(() => proxy.LoadComponent(new ErrorContext(), null));
				Assert.Contains("Missing1", ex.Message);

				// CreateViewer returns null and shows a "not supported" message instead of
				// throwing.
				Assert.Null(proxy.CreateViewer(null));
				Assert.Contains(answer.Seen, s => s.Contains("not supported"));
			}
		}
	}
}
