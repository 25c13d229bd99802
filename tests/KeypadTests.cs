/*
 * Tests the LS2100 keypad window that opens from the editor's menu, driven by a Rig. The Rig owns
 * a temporary system, an editor frame and a ModalAnswer that answers OK for the whole fact. The
 * controller state file written through the Rig sets variables, Ctrl_Stat and faults. Each Tick
 * runs one live update of the keypad window, so a fact changes the file or the connection and then
 * ticks before asserting. Keys and the connect button are pressed through their handlers by
 * reflection, and the controller's resulting state is read back through ControllerState.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using QuataTro.Automation;
using QuataTro.Comm.Controller;
using QuataTro.Config.ProductDef;
using QuataTro.DocumentView;
using QuataTro.UI.Dsp;
using QuataTro.UI.LS2100;
using QuataTro.Util;
using Xunit;

namespace LS2100.Tests
{
	public class KeypadTests
	{
		private const string Blower = "Ctrl_Stat=0x05800000";	// pump 1 selected and running, blower fitted

		/// <summary>
		/// When opened while the frame is online, the keypad connects on its first tick and enables
		/// its keys. Switching the window's own Online off and on leaves it online. Taking the
		/// frame offline disconnects the keypad and disables its keys at the next tick.
		/// </summary>
		[Fact]
		public void KeypadOpenedOnlineConnectsAndDisablesItsKeysOffline()
		{
			using (Rig rig = new Rig(Blower))
			{
				rig.Frame.Online = true;
				LS2100KeypadFrame window = rig.OpenKeypad();
				LS2100Keypad keypad = Rig.KeypadOf(window);
				Rig.Tick(window);
				Assert.True(keypad.Connected);
				Assert.True(Rig.Key(keypad, LS2100ComponentUIResources.ChangePump).Enabled);
				window.Online = false;
				window.Online = true;
				Assert.True(window.Online);

				rig.Frame.Online = false;
				Rig.Tick(window);
				Assert.False(keypad.Connected);
				Assert.False(Rig.Key(keypad, LS2100ComponentUIResources.ChangePump).Enabled);
			}
		}

		/// <summary>
		/// Opening twice returns the same window, which is one of the document's views. After Close
		/// the window is removed, and the next open makes a new one.
		/// </summary>
		[Fact]
		public void OneKeypadPerDocumentAndClosingRemovesIt()
		{
			using (Rig rig = new Rig(Blower))
			{
				LS2100KeypadFrame first = rig.OpenKeypad();
				Assert.Same(first, rig.OpenKeypad());
				IDocument doc = first.Document;
				Assert.Contains(first, doc.Views.ToArray());

				first.Close();
				Assert.DoesNotContain(first, doc.Views.ToArray());
				Assert.NotSame(first, rig.OpenKeypad());
			}
		}

		/// <summary>
		/// Checks the eight readouts' names and formatted values. It also checks that a bargraph is
		/// flow as a percentage of Flow_Rated, is not clipped at 100, and follows a changed rating
		/// at the next tick.
		/// </summary>
		[Fact]
		public void ReadoutsAndBargraphsFollowPointerVariablesAndTheScaleGroupBase()
		{
			using (Rig rig = new Rig(Blower, "Flow_1=600", "Flow_2=1500", "Press_1=180.5", "Temp_Oil=65",
				"Motor_Cur=210", "Motor_Spd=1750", "Level_Tank=82", "Volt_Bus=740"))
			{
				rig.Frame.Online = true;
				LS2100KeypadFrame window = rig.OpenKeypad();
				LS2100Keypad keypad = Rig.KeypadOf(window);
				Rig.Tick(window);
				string[] names = { "Pump 1 Flow", "Pump 2 Flow", "Discharge Pressure", "Oil Temperature", "Motor Current",
					"Motor Speed", "Tank Level", "DC Bus Voltage" };
				string[] values = { "600 l/min", "1500 l/min", "180.5 bar", "65 degC", "210 A", "1750 rpm", "82 %", "740 V" };
				for (int i = 0; i < 8; i++)
				{
					Assert.Equal(names[i], keypad.Readout[i].Description);
					Assert.Equal(values[i], keypad.Readout[i].Value);
				}
				Assert.Equal(50.0, keypad.Bargraph[0].Value, 6);		// 600 steps over Flow_Rated 1200
				Assert.Equal(125.0, keypad.Bargraph[1].Value, 6);		// not clipped

				((DspParameter)rig.Device.DspConfig.ParameterList["Flow_Rated"]).Value = "800";
				Rig.Tick(window);
				Assert.Equal(75.0, keypad.Bargraph[0].Value, 6);
			}
		}

		/// <summary>
		/// Each case writes Ctrl_Stat and gives the expected pump and blower numbers; a null
		/// running value means the text must show Off. The blower labels must be visible while the
		/// fitted bit is set and hidden once it is cleared.
		/// </summary>
		[Theory]
		[InlineData(0x55800000u, "1", "1", "1", "1")]
		[InlineData(0xAA800000u, "2", "2", "2", "2")]
		[InlineData(0x03800000u, "1", null, "0", null)]	// both pumps flagged: pump 1 wins; nothing runs
		public void CtrlStatBitsSetPumpAndBlowerTexts(uint bits, string pump, string pumpRunning, string blower, string blowerRunning)
		{
			using (Rig rig = new Rig("Ctrl_Stat=0x" + bits.ToString("X8")))
			{
				rig.Frame.Online = true;
				LS2100KeypadFrame window = rig.OpenKeypad();
				LS2100Keypad keypad = Rig.KeypadOf(window);
				Rig.Tick(window);
				Assert.Equal(string.Format(LS2100ComponentUIResources.PumpSelected, pump), keypad.PumpSelected);
				Assert.Equal(string.Format(LS2100ComponentUIResources.PumpRunning, pumpRunning ?? GlobalResources.Off), keypad.PumpRunning);
				Assert.Equal(string.Format(LS2100ComponentUIResources.BlowerSelected, blower), keypad.BlowerSelected);
				Assert.Equal(string.Format(LS2100ComponentUIResources.BlowerRunning, blowerRunning ?? GlobalResources.Off), keypad.BlowerRunning);
				Assert.True(Rig.Label(keypad, keypad.BlowerSelected).Visible);

				// Without the blower-fitted bit the blower texts are hidden.
				rig.WriteController("Ctrl_Stat=0x" + (bits & ~0x00800000u).ToString("X8"));
				Rig.Tick(window);
				Assert.False(Rig.Label(keypad, keypad.BlowerSelected).Visible);
				Assert.False(Rig.Label(keypad, keypad.BlowerRunning).Visible);
			}
		}

		/// <summary>
		/// Keys pressed while the keypad still shows disconnected leave Ctrl_Stat and the faults as
		/// written. After a tick the same keys change the controller, and the connect button
		/// switches the device's connection off and back on.
		/// </summary>
		[Fact]
		public void KeysReachTheControllerOnlyWhileConnected()
		{
			using (Rig rig = new Rig("Ctrl_Stat=0x15800000", "ActiveFaults=12 Low flow"))
			{
				LS2100KeypadFrame window = rig.OpenKeypad();
				LS2100Keypad keypad = Rig.KeypadOf(window);
				Rig.Tick(window);
				Assert.False(keypad.Connected);

				// Connected elsewhere, but the keypad shows disconnected until its next tick: keys are dropped.
				rig.Frame.Online = true;
				Rig.Press(keypad, LS2100ComponentUIResources.ChangePump);
				Rig.Press(keypad, LS2100ComponentUIResources.ResetFaults);
				// Still the value the Rig wrote, so neither key press reached the controller.
				Assert.Equal("0x15800000", rig.Controller().Values["Ctrl_Stat"]);
				Assert.Single(rig.Controller().ActiveFaults);

				Rig.Tick(window);
				Assert.True(keypad.Connected);
				Rig.Press(keypad, LS2100ComponentUIResources.ChangePump);
				Rig.Press(keypad, LS2100ComponentUIResources.ChangeBlower);
				Rig.Press(keypad, LS2100ComponentUIResources.ResetFaults);
				Assert.Equal("0x2A800000", rig.Controller().Values["Ctrl_Stat"]);
				Assert.Empty(rig.Controller().ActiveFaults);

				// The keypad's own connect button disconnects, and connects through the proxy.
				Rig.PressConnect(keypad);
				Assert.False(rig.Device.DeviceConnection.IsConnected);
				Rig.Tick(window);
				Assert.False(keypad.Connected);
				Rig.PressConnect(keypad);
				Assert.True(rig.Device.DeviceConnection.IsConnected);
				Assert.True(keypad.Connected);
			}
		}

		/// <summary>
		/// With the first meter's address parameter set in the controller, uploading the parameter
		/// values moves readout 0 to the variable at that address. Afterwards exactly one live list
		/// without a client exists.
		/// </summary>
		[Fact]
		public void UploadedMeterAddressMovesTheMeterToThatVariable()
		{
			using (Rig rig = new Rig(Blower, "Flow_1=600", "Press_1=180.5", "Param.Kd_Met_1_Adr=1008"))
			{
				rig.Frame.Online = true;
				LS2100KeypadFrame window = rig.OpenKeypad();
				LS2100Keypad keypad = Rig.KeypadOf(window);
				Rig.Tick(window);
				Assert.Equal("Pump 1 Flow", keypad.Readout[0].Description);

				rig.Menu("Upload Parameter Values from Device");
				Rig.Tick(window);
				Assert.Equal("Discharge Pressure", keypad.Readout[0].Description);
				Assert.Equal("180.5 bar", keypad.Readout[0].Value);
				Assert.Equal(1, rig.KeypadLiveLists());
			}
		}

		/// <summary>An editor window on a new device whose controller answers with the given state.</summary>
		private sealed class Rig : IDisposable
		{
			private readonly TempSystem m_Sys = new TempSystem();
			/// <summary>
			/// Answers OK to every modal window for the whole life of the rig.
			/// </summary>
			private readonly ModalAnswer m_Answer = new ModalAnswer(DialogResult.OK);
			public readonly LS2100FrameWnd Frame;
			public readonly ILS2100Device Device;

			public Rig(params string[] controller)
			{
				ILS2100Device added = m_Sys.AddDevice("Drive1");
				// The controller file is written before the proxy and frame are built.
				m_Sys.WriteController(added, controller);
				LS2100ComponentProxy proxy = new LS2100ComponentProxy();
				proxy.Initialize(m_Sys.Sys.GetDeviceInfo("Drive1"));
				Frame = new LS2100FrameWnd();
				Frame.InitializeView(null, m_Sys.Workspace, proxy);
				Frame.Show();
				// Device is the frame's own device object, the one that the facts read and change.
				Device = (ILS2100Device)Frame.CurrentDevice;
			}

			public void WriteController(params string[] lines)
			{
				m_Sys.WriteController(Device, lines);
			}

			public ControllerState Controller()
			{
				return ControllerState.Open(Device);
			}

			/// <summary>The live lists of the device's connection that have no client (the keypad window's).</summary>
			public int KeypadLiveLists()
			{
				const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
				int count = 0;
				// Reads LiveData's private list of live lists and counts those whose private
				// client field is null.
				foreach (object list in (System.Collections.IList)typeof(LiveData).GetField("m_Lists", Private).GetValue(Device.DeviceConnection.LiveData))
					if (typeof(LiveClientList).GetField("m_Client", Private).GetValue(list) == null)
						count++;
				return count;
			}

			/// <summary>Clicks the menu item, as a user picks it.</summary>
			public void Menu(string text)
			{
				// Searches two levels of the main menu and clicks every item with that text, not
				// only the first one found.
				foreach (MenuItem top in Frame.Menu.MenuItems)
					foreach (MenuItem item in top.MenuItems)
						if (item.Text == text)
							item.PerformClick();
			}

			/// <summary>View > LS2100 Control; returns the keypad window of the document.</summary>
			public LS2100KeypadFrame OpenKeypad()
			{
				Menu("LS2100 Control");
				LS2100KeypadFrame found = null;
				// Every owned keypad form that is not disposed is examined; the assertions require
				// exactly one.
				foreach (Form form in Frame.OwnedForms)
				{
					if (form is LS2100KeypadFrame && !form.IsDisposed)
					{
						Assert.Null(found);
						found = (LS2100KeypadFrame)form;
					}
				}
				Assert.NotNull(found);
				return found;
			}

			public static LS2100Keypad KeypadOf(LS2100KeypadFrame window)
			{
				// The keypad control is expected to be the window's first child.
				return (LS2100Keypad)window.Controls[0];
			}

			/// <summary>One live update, as the window's timer runs it.</summary>
			public static void Tick(LS2100KeypadFrame window)
			{
				Invoke(window, "m_LiveUpdateTimer_Tick", window, EventArgs.Empty);
			}

			public static KPKey Key(LS2100Keypad keypad, string text)
			{
				foreach (Control c in keypad.Controls)
					if (c is KPKey && ((KPKey)c).ButtonText == text)
						return (KPKey)c;
				// A key with that text must exist; otherwise this throws and the fact fails at
				// once.
				throw new InvalidOperationException("no key " + text);
			}

			public static Label Label(LS2100Keypad keypad, string text)
			{
				foreach (Control c in keypad.Controls)
					if (c is Label && c.Text == text)
						return (Label)c;
				throw new InvalidOperationException("no label " + text);
			}

			/// <summary>Clicks a key (a disabled one too: the window must drop it itself).</summary>
			public static void Press(LS2100Keypad keypad, string text)
			{
				Invoke(Key(keypad, text), "OnClick", EventArgs.Empty);
			}

			public static void PressConnect(LS2100Keypad keypad)
			{
				// The connect handler receives null for both of its arguments.
				Invoke(keypad, "toolBarConnect_ButtonClick", null, null);
			}

			private static void Invoke(object target, string method, params object[] args)
			{
				// Walks up from the runtime type with DeclaredOnly, so a private handler declared
				// on a base class is found too; the most derived class that declares the name
				// wins.
				for (Type t = target.GetType(); t != null; t = t.BaseType)
				{
					MethodInfo m = t.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
					if (m != null)
					{
						m.Invoke(target, args);
						return;
					}
				}
				throw new MissingMethodException(target.GetType().Name, method);
			}

			public void Dispose()
			{
				// Disconnects first, then disposes the owned windows such as the keypad, then the
				// frame, the answerer and the temporary folder.
				if (Device.DeviceConnection.IsConnected)
					Device.DeviceConnection.Disconnect();
				foreach (Form form in Frame.OwnedForms)
					form.Dispose();
				Frame.Dispose();
				m_Answer.Dispose();
				m_Sys.Dispose();
			}
		}
	}
}
