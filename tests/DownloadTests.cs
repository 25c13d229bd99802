using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using QuataTro.Automation;
using QuataTro.Comm.Controller;
using QuataTro.DocumentView;
using QuataTro.UI.Controller;
using QuataTro.UI.LS2100;
using UI = QuataTro.UI.Sys.ComponentUIResources;
using QuataTro.Util;
using Xunit;
using static LS2100.Tests.Ui;

namespace LS2100.Tests
{
	/// <summary>Build, the download wizard (scan, caveat, download, stop) and Update DDR.</summary>
	public class DownloadTests
	{
		/// <summary>The editor window on Drive1 (V01.00.000) of a fresh system, as the start opens it.</summary>
		private sealed class Editor : IDisposable
		{
			/// <summary>
			/// Owns the temporary system folder, which Dispose deletes after the window is gone.
			/// </summary>
			public readonly TempSystem Ts = new TempSystem();
			public ILS2100Device Device;
			public LS2100FrameWnd Frame;

			/// <summary>
			/// editXml, if given, receives the text of the device's device.xml and returns the
			/// replacement text.
			/// </summary>
			public Editor(Func<string, string> editXml = null)
			{
				Device = Ts.AddDevice("Drive1");
				LS2100System sys = Ts.Sys;
				if (editXml != null)
				{
					string file = Path.Combine(Device.WorkingDirectory, "device.xml");
					File.WriteAllText(file, editXml(File.ReadAllText(file)));
					// The system is opened again from the folder so the device is read back from
					// the rewritten file, and Device is replaced by that instance.
					sys = new LS2100System(Ts.Folder);
					Device = (ILS2100Device)sys.OpenDevice("Drive1", null, null);
				}
				// The proxy and the workspace come from the same system object as Device, so the
				// window edits the device the test inspects.
				LS2100ComponentProxy proxy = new LS2100ComponentProxy();
				proxy.Initialize(sys.GetDeviceInfo("Drive1"));
				Frame = new LS2100FrameWnd();
				Frame.InitializeView(null, new Workspace(sys), proxy);
				Frame.Show();
			}

			/// <summary>A controller that holds what the device would download, then the changed lines.</summary>
			public void Controller(params string[] changes)
			{
				ILS2100Device d = Device;
				var dsp = d.DspConfig.DspPatternProperties;
				// Every value is taken from the device, so a scan against these lines alone
				// selects nothing (the "" case of the theory below). Changes are appended after
				// them and name keys already listed; the tests expect the appended value to be the
				// one the controller reports, as with AppMinorRevision=1700000000 selecting "A".
				string[] current = {
					"AppMajorRevision=" + d.MajorRevision.Seconds, "AppMinorRevision=" + d.MinorRevision.Seconds,
					"FlashMajorRevision=" + d.MajorRevision.Seconds, "FlashMinorRevision=" + d.MinorRevision.Seconds,
					"DdrRevision=" + d.DynamicDataRecorders.DdrRevision.Seconds, "FirmwareRevision=0100000",
					"BaseLoadRevision=0100.00.01", "DspFirmwareType=" + dsp.FirmwareIdent,
					"DspFirmwareVersion=" + d.ProductVersion, "BootMonitorVersion=" + dsp.BootMonitorVersion,
					"CatalogName=Drive1", "ParameterChecksum=" + d.DspConfig.ParameterChecksum, "ControlStateCode=DA" };
				Ts.WriteController(d, current.Concat(changes).ToArray());
			}

			/// <summary>
			/// Opens the state anew on every read, so it reflects what the last download wrote.
			/// </summary>
			public ControllerState State => ControllerState.Open(Device);

			public void Menu(string text)
			{
				// The delegate is declared before it is assigned so the lambda can call itself on
				// submenus. It searches depth first in menu order, comparing the full text
				// exactly, and yields null when no item matches.
				Func<Menu.MenuItemCollection, MenuItem> find = null;
				find = items => items.Cast<MenuItem>().Select(m => m.Text == text ? m : find(m.MenuItems)).FirstOrDefault(m => m != null);
				find(Frame.Menu.MenuItems).PerformClick();
			}

			/// <summary>
			/// One newline-joined string, so Assert.Contains checks for a message as a substring of
			/// the whole log.
			/// </summary>
			public string Log => string.Join("\n", Frame.ErrorContext.Items.Cast<IErrorContextItem>().Select(i => i.Message));

			/// <summary>
			/// The window is disposed before the system folder it works in.
			/// </summary>
			public void Dispose() { Frame.Dispose(); Ts.Dispose(); }
		}

		private static Button ScanButton(Form wizard) => Find<Button>(wizard, b => b.Name == "m_ScanButton");

		/// <summary>The select page attaches the state images when a scan has ended.</summary>
		private static bool Scanned(Form wizard) => Find<TreeView>(wizard, t => true).ImageList != null;

		private static void Pump(Func<bool> done)
		{
			// Pumps the message loop every 10 ms for up to 10 seconds so that work the scan thread
			// posts to the UI thread runs. The final check turns a timeout into a test failure
			// instead of a hang.
			for (Stopwatch watch = Stopwatch.StartNew(); !done() && watch.ElapsedMilliseconds < 10000; Thread.Sleep(10))
				Application.DoEvents();
			Assert.True(done(), "timed out");
		}

		/// <summary>Base load, Firmware, App code, boot loader, dsp firmware, parameters.</summary>
		private static string Selected(DownloadInfo i)
		{
			// One letter per selected item, in the fixed order B F A b d p; for example, base
			// load, firmware and application code give "BFA", and nothing selected gives "".
			return (i.BaseLoadSelected ? "B" : "") + (i.FirmwareSelected ? "F" : "") + (i.AppCodeSelected ? "A" : "") +
				(i.DspBootLoaderSelected ? "b" : "") + (i.DspFirmwareSelected ? "d" : "") + (i.DspParametersSelected ? "p" : "");
		}

		/// <summary>
		/// Answers the message boxes (Yes to "download?") and steps the modal download wizard one page
		/// a tick: Scan and Next; Finish after the download.
		/// </summary>
		private static Func<Form, DialogResult> Drive(ILS2100Device device, List<string> selections)
		{
			// Called for each modal form that opens, and again while it stays open; returning None
			// leaves the form open for the next call.
			return form =>
			{
				// Forms other than the wizard are answered Yes only when they ask for the download
				// confirmation, and OK otherwise.
				if (!(form is LS2100DownloadWizard))
					return ModalAnswer.TextOf(form).Contains(UI.SureYouWantToDownload) ? DialogResult.Yes : DialogResult.OK;
				LS2100DownloadWizard wizard = (LS2100DownloadWizard)form;
				Button scan = ScanButton(wizard);
				Button next = wizard.NextOrFinishButton;
				Button click = null;
				// The select page shows the Scan button with the text Scan. The tree's image list
				// tells whether a scan has run: if not, Scan is clicked; if so, the selection is
				// recorded and Next is clicked.
				if (scan.Visible && scan.Text == GlobalResources.Scan)
				{
					bool scanned = Scanned(wizard);
					if (scanned)
						selections.Add(Selected(wizard.DownloadInfo[device][0]));
					click = !scanned ? scan : next;
				}
				else if (!scan.Visible && next.Enabled)
					click = next;
				if (click != null)
					wizard.BeginInvoke((MethodInvoker)click.PerformClick);
				return DialogResult.None;
			};
		}

		[Fact]
		public void BuildThenDownloadSendsTheOlderApplicationCode()
		{
			using (Editor e = new Editor())
			{
				e.Menu("Build");
				string output = Path.Combine(e.Device.WorkingDirectory, "Output");
				// A successful build writes both .dar files to Output and reports completion in
				// Build.log.
				Assert.True(File.Exists(Path.Combine(output, "Controller.dar")) && File.Exists(Path.Combine(output, "io.dar")));
				Assert.Contains(string.Format(GlobalResources.CompletedBuild, 0, 0), File.ReadAllText(Path.Combine(e.Device.WorkingDirectory, "Build.log")));
				Assert.NotEqual(0u, e.Device.MinorRevision.Seconds);

				// The controller reports another application revision, so the scan should select
				// only application code.
				e.Controller("AppMinorRevision=1700000000", "FlashMinorRevision=1700000000");
				List<string> selections = new List<string>();
				using (new ModalAnswer(Drive(e.Device, selections)))
				{
					e.Menu("Download Wizard...");
					// The download wrote the device's revision to the controller.
					Assert.Equal(e.Device.MinorRevision.Seconds, e.State.AppMinorRevision);
					Assert.Contains(UI.DownloadStarted, e.Log);
					Assert.Contains("Downloading application code", e.Log);
					Assert.Contains(string.Format(UI.DownloadCompleted, 0, 0), e.Log);
					// The connection made for the download is still open afterwards.
					Assert.True(e.Device.DeviceConnection.IsConnected);
				}
				Assert.Equal(new[] { "A" }, selections);
			}
		}

		/// <summary>Connects as Download does, opens the wizard modeless on the select page and scans.</summary>
		private static LS2100DownloadWizard Scan(Editor e, LS2100DownloadWizard wizard = null)
		{
			// A wizard that is passed in is rescanned on the select page it is showing, with no
			// new connection.
			if (wizard == null)
			{
				Assert.True(QuataTro.UI.Dsp.DspCommUI.ConnectToDevice(e.Device, e.Frame, false));
				wizard = new LS2100DownloadWizard(e.Device);
				wizard.Show(e.Frame);
				// Next moves from the first page to the select page, where the scan button is.
				wizard.NextOrFinishButton.PerformClick();
			}
			Button scan = ScanButton(wizard);
			// The scan thread's progress text reaches the label on the UI thread.
			Label progress = Find<Label>(wizard, l => l.Name == "m_ScanProgressText");
			// Records whether any text change happened on a thread other than the label's, which
			// would make InvokeRequired true.
			bool offUiThread = false;
			progress.TextChanged += delegate { offUiThread |= progress.InvokeRequired; };
			scan.PerformClick();
			// While the scan runs, the button reads Abort; its text returns to Scan when the scan
			// ends.
			Pump(() => scan.Text == GlobalResources.Scan);
			Assert.False(offUiThread);
			Assert.Equal(string.Format(UI.ScanningForDownloadNeeded, e.Device.Name, e.Device.ChannelName(0)), progress.Text);
			return wizard;
		}

		/// <summary>
		/// Each case changes one controller line and gives the letters the scan should select. For
		/// example, FirmwareRevision selects firmware and application code ("FA"), the DSP firmware
		/// type selects DSP firmware and parameters ("dp"), and the connection type selects "BFA".
		/// </summary>
		[Theory]
		[InlineData("", "")]
		[InlineData("AppMinorRevision=1700000000", "A")]
		[InlineData("FirmwareRevision=0200000", "FA")]
		[InlineData("DspFirmwareType=DSPX-19990101", "dp")]
		[InlineData("BootMonitorVersion=V00.90", "b")]
		[InlineData("ConnectionType=Gsoe", "BFA")]
		public void ScanSelectsWhatDiffersFromTheController(string change, string selected)
		{
			using (Editor e = new Editor())
			{
				e.Controller(change);
				using (new ModalAnswer(DialogResult.OK))
				using (LS2100DownloadWizard wizard = Scan(e))
				{
					DownloadInfo info = wizard.DownloadInfo[e.Device][0];
					Assert.Equal(selected, Selected(info));
					// Offline application code always (online download is off by default).
					Assert.Equal(NeedsDownloadState.Yes, info.NeedsOfflineAppCode);
					// The boot loader has a node only in expert mode.
					Assert.Equal(selected.Replace("b", "") != "", wizard.NextOrFinishButton.Enabled);
				}
			}
		}

		[Fact]
		public void ScanOfABaseLoadFileNameWithoutAVersionReportsItAndLeavesTheBaseLoadUndecided()
		{
			// A version folder without a base load file: the image name is "BaseLoad".
			using (Editor e = new Editor(xml => xml.Replace("ProductVersion=\"V01.00.000\"", "ProductVersion=\"V01.00.009\"")))
			{
				e.Controller();
				using (ModalAnswer answer = new ModalAnswer(DialogResult.OK))
				using (LS2100DownloadWizard wizard = Scan(e))
				{
					// The scan reports the name in a message box, which ModalAnswer answers with
					// OK.
					Assert.Contains(answer.Seen, s => s.Contains("Bad version string BaseLoad"));
					DownloadInfo info = wizard.DownloadInfo[e.Device][0];
					Assert.Equal(NeedsDownloadState.NoMatchingFilesFound, info.NeedsBaseLoad);
					Assert.Equal(NeedsDownloadState.Yes, info.NeedsFirmware);
				}
			}
		}

		[Fact]
		public void AbortingTheScanAsksFirst()
		{
			using (Editor e = new Editor())
			{
				e.Controller();
				// Yes answers the question whether to abort the scan.
				using (ModalAnswer answer = new ModalAnswer(DialogResult.Yes))
				using (LS2100DownloadWizard wizard = new LS2100DownloadWizard(e.Device))
				{
					wizard.Show(e.Frame);
					wizard.NextOrFinishButton.PerformClick();
					Button scan = ScanButton(wizard);
					scan.PerformClick();
					// A second click on the running scan is what asks to abort.
					Assert.Equal(GlobalResources.Abort, scan.Text);
					scan.PerformClick();
					Assert.Contains(answer.Seen, s => s.Contains(UI.QuestionAbortScan));
					Assert.Contains(UI.DownloadScanAbortedByUser, e.Log);
					// Even an aborted scan ends with the tree given its state images.
					Pump(() => Scanned(wizard));
				}
			}
		}

		[Fact]
		public void CaveatFollowsTheMostSevereSelection()
		{
			using (Editor e = new Editor())
			using (LS2100DownloadWizard wizard = new LS2100DownloadWizard(e.Device))
			{
				// The caveat page is used directly, without showing the wizard.
				LS2100DeviceDownloadWizardCaveatPage page = Find<LS2100DeviceDownloadWizardCaveatPage>(wizard, p => true);
				// Each call builds a fresh DownloadInfo that needs offline application code unless
				// select changes it, installs it for the device, re-enters the page and returns
				// the text of the page's first label.
				Func<Action<DownloadInfo>, string> caveat = select =>
				{
					DownloadInfo info = new DownloadInfo();
					info.NeedsOfflineAppCode = NeedsDownloadState.Yes;
					select(info);
					wizard.DownloadInfo[e.Device] = new[] { info };
					page.OnEntered(true);
					return Find<Label>(page, l => true).Text;
				};
				// A base load outranks firmware, firmware outranks DSP firmware, and offline
				// application code outranks DSP parameters. DSP firmware alone gives the DSP
				// caveat, application code without an offline need gives the online caveat, and
				// nothing selected gives an empty caveat.
				Assert.Equal(UI.ControllerBaseLoadCaveat, caveat(i => { i.BaseLoadSelected = i.FirmwareSelected = true; }));
				Assert.Equal(UI.ControllerFirmwareCaveat, caveat(i => { i.FirmwareSelected = i.DspFirmwareSelected = true; }));
				Assert.Equal(UI.ControllerOfflineAppCodeCaveat, caveat(i => { i.AppCodeSelected = i.DspParametersSelected = true; }));
				Assert.Equal(UI.DspDownloadCaveat, caveat(i => { i.DspFirmwareSelected = true; }));
				Assert.Equal(UI.ControllerOnlineAppCodeCaveat, caveat(i => { i.AppCodeSelected = true; i.NeedsOfflineAppCode = NeedsDownloadState.None; }));
				Assert.Equal("", caveat(i => { }));
			}
		}

		/// <summary>Built device; a controller with other base load and parameters; the wizard scanned and on the download page.</summary>
		private static LS2100DownloadWizard ToDownloadPage(Editor e, DialogResult startAnswer)
		{
			e.Menu("Build");
			// Base load and firmware revisions and the parameter checksum differ from the device,
			// so the scan selects "BFAp", with application code coming with the firmware change.
			e.Controller("BaseLoadRevision=0000.00.00", "FirmwareRevision=0000000", "ParameterChecksum=1");
			LS2100DownloadWizard wizard = Scan(e);
			Assert.Equal("BFAp", Selected(wizard.DownloadInfo[e.Device][0]));
			// The first Next goes to the caveat page. The second goes to the download page, with
			// startAnswer answering the prompt it raises: with Yes the download begins at once,
			// while with No the test presses Start itself.
			wizard.NextOrFinishButton.PerformClick();
			using (new ModalAnswer(startAnswer))
				wizard.NextOrFinishButton.PerformClick();
			return wizard;
		}

		[Fact]
		public void DownloadOfTheSelectedItemsUpdatesTheControllerSoARescanFindsNothing()
		{
			using (Editor e = new Editor())
			using (LS2100DownloadWizard wizard = ToDownloadPage(e, DialogResult.Yes))
			{
				// Next is enabled again only when the download has ended.
				Pump(() => wizard.NextOrFinishButton.Enabled);
				ControllerState state = e.State;
				Assert.Equal("0100.00.01", state.BaseLoadRevision);
				Assert.Equal("0100000", state.FirmwareRevision);
				Assert.Equal(e.Device.MinorRevision.Seconds, state.AppMinorRevision);
				Assert.Equal(e.Device.DspConfig.ParameterChecksum, state.ParameterChecksum);
				Assert.Contains(string.Format(UI.DownloadCompleted, 0, 0), e.Log);

				// Two Back clicks return to the select page so the same wizard can be scanned
				// again.
				wizard.BackButton.PerformClick();
				wizard.BackButton.PerformClick();
				Scan(e, wizard);
				Assert.Equal("", Selected(wizard.DownloadInfo[e.Device][0]));
			}
		}

		[Fact]
		public void StopEndsTheDownloadAfterTheCurrentItem()
		{
			using (Editor e = new Editor())
			using (LS2100DownloadWizard wizard = ToDownloadPage(e, DialogResult.No))
			{
				// The same button is clicked twice: the first click starts the download and the
				// second stops it.
				Button start = Find<Button>(wizard, b => b.Text == GlobalResources.Start);
				// The controller file stays locked until Stop, so the first item cannot end before it.
				lock (ControllerState.FileLock)
				{
					start.PerformClick();
					start.PerformClick();
				}
				Pump(() => wizard.NextOrFinishButton.Enabled);
				ControllerState state = e.State;
				// Only the base load arrived; the firmware and the parameter checksum keep the
				// controller's old values.
				Assert.Equal("0100.00.01", state.BaseLoadRevision);
				Assert.Equal("0000000", state.FirmwareRevision);
				Assert.Equal(1u, state.ParameterChecksum);
				Assert.Contains(UI.DownloadAbortedByUser, e.Log);
				Assert.Contains(string.Format(UI.DownloadCompleted, 0, 1), e.Log);
			}
		}

		[Fact]
		public void ValidationErrorsStopTheBuildAndTheDownload()
		{
			// The device's first network adapter loses its address, which the build's validation
			// rejects.
			using (Editor e = new Editor(xml => xml.Replace("<Address>192.168.101.111</Address>", "<Address></Address>")))
			using (ModalAnswer answer = new ModalAnswer(DialogResult.OK))
			{
				e.Menu("Build");
				Assert.Contains("Network adapter 0 has no IP address", e.Log);
				Assert.Contains(string.Format(GlobalResources.CompletedBuild, 1, 0), e.Log);
				Assert.False(File.Exists(Path.Combine(e.Device.WorkingDirectory, "Output", "Controller.dar")));

				e.Menu("Download Wizard...");
				// The wizard is refused with a message that the device needs a build, and no box
				// titled "Download LS2100" ever appears.
				Assert.Contains(answer.Seen, s => s.Contains(string.Format(ControllerUIResources.ConfigurationRequiresBuild, "Drive1")));
				Assert.Contains(answer.Seen, s => s.Contains(ControllerUIResources.DownloadBuildUnsuccessful));
				Assert.DoesNotContain(answer.Seen, s => s.StartsWith("Download LS2100"));
			}
		}

		[Fact]
		public void DownloadIsRefusedWhileTheControllerRuns()
		{
			using (Editor e = new Editor())
			using (ModalAnswer answer = new ModalAnswer(DialogResult.OK))
			{
				e.Menu("Build");
				// The controller reports that it is running, so the download wizard is refused and
				// the error is logged.
				e.Controller("Running=true");
				e.Menu("Download Wizard...");
				Assert.Contains(QuataTro.UI.Dsp.DspUIResources.DeviceRunningError, e.Log);
				Assert.DoesNotContain(answer.Seen, s => s.StartsWith("Download LS2100"));
			}
		}

		[Fact]
		public void UpdateDdrAsksOnAMinorDifferenceAndRefusesOnAMajorOne()
		{
			using (Editor e = new Editor())
			using (ModalAnswer answer = new ModalAnswer(f => ModalAnswer.TextOf(f).Contains("Do you want") ? DialogResult.Yes : DialogResult.OK))
			{
				e.Menu("Build");
				// A controller that differs only in the minor revision triggers the warning, the
				// recorder is updated, and the connection is closed again.
				e.Controller("AppMinorRevision=1", "DdrRevision=1");
				e.Menu("Update Dynamic Data Recorder");
				Assert.Contains(answer.Seen, s => s.Contains(ControllerUIResources.DdrWarnIfDownloadWithMinorDiff));
				Assert.Equal(e.Device.DynamicDataRecorders.DdrRevision.Seconds, e.State.DdrRevision);
				Assert.Contains("downloaded successfully", e.Log);
				Assert.False(e.Device.DeviceConnection.IsConnected);

				// With a different major revision the update is refused, and the controller keeps
				// DdrRevision 1.
				e.Controller("AppMajorRevision=1", "DdrRevision=1");
				e.Menu("Update Dynamic Data Recorder");
				Assert.Contains(answer.Seen, s => s.Contains(ControllerUIResources.NoDdrDownloadWithMajorDiff));
				Assert.Equal(1u, e.State.DdrRevision);
			}
		}
	}
}
