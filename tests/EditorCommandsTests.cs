/*
 * Tests that run each command of the LS2100 editor window from its menu, as a user would.
 * EditorWindow opens the window on a Drive1 device of a temporary system. Its Run method finds a
 * menu item by text, ignoring '&' marks, clicks it, and answers every modal form through a
 * ModalAnswer callback, then returns the texts those forms showed. Tests prepare the controller
 * with WriteController, then check the device, the controller state, the window title, the log and
 * those texts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using QuataTro.Automation;
using QuataTro.Comm.Controller;
using QuataTro.UI.Dsp;
using QuataTro.UI.LS2100;
using QuataTro.UI.Sys;
using QuataTro.UI.Controller;
using QuataTro.Util;
using Xunit;
using static LS2100.Tests.Ui;

namespace LS2100.Tests
{
	/// <summary>The editor window's commands, each run from its menu item as the user clicks it.</summary>
	public class EditorCommandsTests
	{
		[Fact]
		public void UpgradeAsksToGoOfflineOffersOnlyNewerVersionsAndUpgradesKeepingAnArchive()
		{
			// The device is put online first, so Upgrade must ask to go offline.
			using (EditorWindow w = new EditorWindow("V01.00.000"))
			{
				w.Sys.WriteController(w.Device);
				w.Run("Device", "Online", f => DialogResult.OK);
				Assert.True(w.Device.DeviceConnection.IsConnected);

				string[] offered = null;
				string chosen = null;
				List<string> seen = w.Run("File", "Upgrade", form =>
				{
					// Any other box, such as the offline question or the success message, is
					// answered OK.
					if (!(form is LS2100UpgradeWizard))
						return DialogResult.OK;
					Press(form, "Next >");
					ComboBox versions = Find<ComboBox>(form);
					// The version box's data source is the list of versions offered for the
					// upgrade.
					offered = (string[])versions.DataSource;
					chosen = versions.Text;
					Press(form, "Finish");
					return DialogResult.OK;
				});

				// The archive of the old device is named after the device and its old version.
				string zip = Path.Combine(w.Device.WorkingDirectory, "Drive1.V01.00.000.zip");
				string online = ControllerUIResources.CannotUpgradeWhileOnline;
				// The message is cut off before its {1} placeholder, so only the part formatted
				// with the device name is compared.
				Assert.Contains(string.Format(online.Substring(0, online.IndexOf("{1}")), "Drive1"), seen[0]);
				Assert.False(w.Device.DeviceConnection.IsConnected);
				Assert.Equal(new[] { "V02.00.000" }, offered);
				Assert.Equal("V02.00.000", chosen);
				Assert.Equal("V02.00.000", w.Device.ProductVersion);
				Assert.True(File.Exists(zip));
				Assert.Contains(seen, s => s.Contains(string.Format(ControllerUIResources.UpgradeSuccessful, "V01.00.000", "V02.00.000", zip)));
				// An asterisk in the title shows unsaved changes; it is absent when nothing
				// changed.
				Assert.EndsWith("*", w.Frame.Text);
				Assert.Contains(LS2100ComponentUIResources.ProductVersion + ": V02.00.000", Find<LS2100GeneralEditControl>(w.Frame).DetailView.Text);
			}
		}

		[Fact]
		public void UpgradeWithNoNewerVersionEndsOnTheNoNewerVersionsPageAndChangesNothing()
		{
			using (EditorWindow w = new EditorWindow("V02.00.000"))
			{
				string page = null;
				List<string> seen = w.Run("File", "Upgrade", form =>
				{
					Press(form, "Next >");
					page = Find<WizardPage>(form, p => p.Visible).Name;
					Press(form, "Finish");
					return DialogResult.OK;
				});

				Assert.Equal("NoNewerVersionsPage", page);
				// Only the wizard itself was shown, with no confirmation or success box.
				Assert.Single(seen);
				Assert.Equal("V02.00.000", w.Device.ProductVersion);
				Assert.Empty(Directory.GetFiles(w.Device.WorkingDirectory, "*.zip"));
				Assert.False(w.Frame.Text.EndsWith("*"));
			}
		}

		[Fact]
		public void OptionsSettingsShowsTheLS2100OptionsAndOkAppliesAndSavesThem()
		{
			// The options are saved outside the temporary system, so the values loaded here are
			// restored and saved again in finally, even if the test fails.
			LS2100Options before = new LS2100Options();
			before.Load();
			try
			{
				using (EditorWindow w = new EditorWindow())
				{
					string page = null;
					List<string> names = new List<string>();
					w.Run("Options", "Settings", form =>
					{
						// The handler is called again while the dialog stays open, so only the
						// first call reads the page and presses OK.
						if (page == null)
						{
							page = (string)Find<ListBox>(form).SelectedItem;
							object shown = Find<PropertyGrid>(form).SelectedObject;
							PropertyDescriptorCollection props = ((ICustomTypeDescriptor)shown).GetProperties();
							foreach (PropertyDescriptor pd in props)
								names.Add(pd.DisplayName);
							// The shown object is edited through its property descriptor, flipping
							// one option as the grid would.
							props["ShowAbbreviatedNames"].SetValue(shown, !before.ShowAbbreviatedNames);
							((Button)form.AcceptButton).PerformClick();
						}
						// Returns whatever result the OK button set on the dialog.
						return form.DialogResult;
					});

					Assert.Equal(LS2100ComponentProxy.LS2100Options.DisplayName, page);
					Assert.Contains(LS2100ComponentOptionsResources.ExpertMode, names);
					Assert.Contains(LS2100ComponentOptionsResources.ShowAbbreviatedNames, names);
					// OK applies the change to the shared options, and loading them anew shows
					// that it was also saved.
					Assert.Equal(!before.ShowAbbreviatedNames, LS2100ComponentProxy.LS2100Options.ShowAbbreviatedNames);
					LS2100Options saved = new LS2100Options();
					saved.Load();
					Assert.Equal(!before.ShowAbbreviatedNames, saved.ShowAbbreviatedNames);
				}
			}
			finally
			{
				LS2100ComponentProxy.LS2100Options.Copy(before);
				LS2100ComponentProxy.LS2100Options.Save();
			}
		}

		[Fact]
		public void InitialSetupStopsOnAnAdapterWithoutAddressAndOtherwiseSendsTheAddressesOverTheChosenPort()
		{
			using (EditorWindow w = new EditorWindow())
			{
				NetworkAdapter second = (NetworkAdapter)w.Device.NetworkAdapters[1];
				string address = second.IPAddress;
				// With an empty address on the second adapter, setup stops before it starts, and
				// no address reaches the controller.
				second.IPAddress = "";
				w.Sys.WriteController(w.Device);
				List<string> seen = RunInitialSetup(w, "COM2");
				Assert.Contains(seen, s => s.Contains(string.Format(ComponentUIResources.DeviceInitErrorsBeforeStarted, 1)));
				Assert.Empty(ControllerState.Open(w.Device).IPAddresses);
				Assert.DoesNotContain(ComponentUIResources.DeviceInitCompleted, w.Log);

				second.IPAddress = address;
				// With the controller file removed, setup over COM2 fails and a message names the
				// port.
				File.Delete(ControllerState.PathOf(w.Device));
				seen = RunInitialSetup(w, "COM2");
				Assert.Contains(seen, s => s.Contains("COM2"));
				Assert.Contains(ComponentUIResources.DeviceInitFailed, w.Log);

				w.Sys.WriteController(w.Device);
				// Over COM3 every adapter's first address arrives, in adapter order.
				RunInitialSetup(w, "COM3");
				List<string> expected = new List<string>();
				foreach (INetworkAdapter adapter in w.Device.NetworkAdapters)
					expected.Add(adapter.GetIPAddress(0).ToString());
				Assert.Equal(expected, ControllerState.Open(w.Device).IPAddresses);
				Assert.Contains(ComponentUIResources.DeviceInitStarted, w.Log);
				Assert.Contains(ComponentUIResources.DeviceInitCompleted, w.Log);
			}
		}

		[Fact]
		public void OverrideListNotesOfflineAsksOnOtherChecksumsAndListsThePatchedParameters()
		{
			using (EditorWindow w = new EditorWindow())
			{
				// While offline, the command notes this and reports that the tool has no
				// overrides.
				List<string> seen = w.Run("View", "Override List", f => DialogResult.OK);
				Assert.Equal(2, seen.Count);
				Assert.Contains(DspUIResources.OverrideListOffline, seen[0]);
				Assert.Contains(DspUIResources.NoOverridesExistInTool, seen[1]);

				((DspParameter)w.Device.DspConfig.ParameterList["Trip_Delay"]).Patched = true;
				// A patched parameter and a controller checksum that differs from the device's;
				// answering No to reading anyway ends the command after that one question.
				w.Sys.WriteController(w.Device, "ParameterChecksum=1");
				w.Run("Device", "Online", f => DialogResult.OK);
				seen = w.Run("View", "Override List", f => DialogResult.No);
				Assert.Single(seen);
				Assert.Contains(DspUIResources.ReadOverrideListWhenChecksumsNotEqual, seen[0]);

				// With equal checksums, the dialog lists only the patched parameter.
				w.Sys.WriteController(w.Device, "ParameterChecksum=" + w.Device.DspConfig.ParameterChecksum);
				List<string> rows = new List<string>();
				seen = w.Run("View", "Override List", form =>
				{
					foreach (ListViewItem item in ((ParameterOverrideDialog)form).ListView.Items)
						rows.Add(item.Text);
					return DialogResult.OK;
				});
				Assert.Single(seen);
				Assert.Equal(new[] { "Trip_Delay" }, rows);
			}
		}

		[Fact]
		public void UploadParametersConnectsAndReadsTheControllerValuesIntoTheDevice()
		{
			using (EditorWindow w = new EditorWindow())
			{
				w.Sys.WriteController(w.Device, "Param.Trip_Delay=3.5", "Param.Flow_Rated=1200");
				// Yes answers the question about connecting to the device.
				List<string> seen = w.Run("Device", "Upload Parameter Values from Device", f => DialogResult.Yes);

				Assert.True(w.Device.DeviceConnection.IsConnected);
				Assert.Contains(string.Format(GlobalResources.ConnectTo, "Drive1"), seen[0]);
				Assert.Equal("3.5", ((DspParameter)w.Device.DspConfig.ParameterList["Trip_Delay"]).Value);
				Assert.Equal("1200", ((DspParameter)w.Device.DspConfig.ParameterList["Flow_Rated"]).Value);
				// The uploaded values count as a single change, and the title marks the device as
				// modified.
				Assert.Single(w.Device.DspConfig.ChangeHistory);
				Assert.EndsWith("*", w.Frame.Text);
			}
		}

		private static List<string> RunInitialSetup(EditorWindow w, string port)
		{
			// Next leads to the page with the port box, where the given port is chosen before
			// Finish; other boxes are answered OK.
			return w.Run("Device", "Controller Initial Setup...", form =>
			{
				if (!(form is LS2100DeviceInitialSetupWizard))
					return DialogResult.OK;
				Press(form, "Next >");
				Find<ComboBox>(form).SelectedItem = port;
				Press(form, "Finish");
				return DialogResult.OK;
			});
		}

		private static void Press(Control form, string text)
		{
			// Matches only visible buttons, comparing text without '&' marks.
			Find<Button>(form, b => b.Visible && b.Text.Replace("&", "") == text).PerformClick();
		}

		/// <summary>An editor window on a new device of a temporary system, opened as the start opens it.</summary>
		private sealed class EditorWindow : IDisposable
		{
			public readonly TempSystem Sys = new TempSystem();
			public readonly ILS2100Device Device;
			public readonly LS2100FrameWnd Frame = new LS2100FrameWnd();

			public EditorWindow(string version = "V01.00.000")
			{
				Device = Sys.AddDevice("Drive1", version);
				// The options are set on the workspace before the view is initialized with it.
				Sys.Workspace.SystemOptions = LS2100ComponentProxy.GetOptions();
				LS2100ComponentProxy proxy = new LS2100ComponentProxy();
				proxy.Initialize(Sys.Sys.GetDeviceInfo("Drive1"));
				Frame.InitializeView(null, Sys.Workspace, proxy);
				Frame.Show();
			}

			/// <summary>The messages of the window's log.</summary>
			public List<string> Log
			{
				get
				{
					List<string> messages = new List<string>();
					foreach (IErrorContextItem item in Frame.ErrorContext.Items)
						messages.Add(item.Message);
					return messages;
				}
			}

			/// <summary>Clicks the menu item under the top menu, answering the windows it opens; returns what they showed.</summary>
			public List<string> Run(string top, string text, Func<Form, DialogResult> answer)
			{
				MenuItem item = null;
				// Every top menu with the given text is searched, and the last match wins; item
				// stays null if nothing matches.
				foreach (MenuItem menu in Frame.Menu.MenuItems)
				{
					if (menu.Text.Replace("&", "") == top)
						item = Find(menu.MenuItems, text);
				}
				// The answerer covers every form the click opens, since they are modal and close
				// before PerformClick returns.
				using (ModalAnswer modal = new ModalAnswer(answer))
				{
					item.PerformClick();
					return modal.Seen;
				}
			}

			private static MenuItem Find(Menu.MenuItemCollection items, string text)
			{
				// Direct children are checked before any submenu, and submenus are then searched
				// in order.
				foreach (MenuItem item in items)
				{
					if (item.Text.Replace("&", "") == text)
						return item;
				}
				foreach (MenuItem item in items)
				{
					MenuItem found = Find(item.MenuItems, text);
					if (found != null)
						return found;
				}
				return null;
			}

			public void Dispose()
			{
				// Disconnects first, then closes the window, answering No to any box the close
				// shows, before disposing the window and deleting the system.
				Device.DeviceConnection.Disconnect();
				using (new ModalAnswer(DialogResult.No))
					Frame.Close();
				Frame.Dispose();
				Sys.Dispose();
			}
		}
	}
}
