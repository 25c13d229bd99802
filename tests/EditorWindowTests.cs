/*
 * Drives the LS2100 device editor window through WinForms, with one xUnit fact per behaviour. Each
 * fact that opens a frame builds a TempSystem, adds a device, writes any controller state file,
 * opens the frame with Open and closes it with Close in a finally block. Edits go through the
 * property grid's object that Select returns, so they pass the same guards a user meets. The modal
 * windows those guards open are answered by a ModalAnswer in scope, and its Seen list lets a fact
 * check what was asked. Private handlers and fields are reached by reflection through Call and
 * Field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using QuataTro.Automation;
using QuataTro.UI.Dsp;
using QuataTro.UI.LS2100;
using QuataTro.UI.Sys;
using QuataTro.Util;
using Xunit;
using static LS2100.Tests.Ui;

namespace LS2100.Tests
{
	/// <summary>The device editor window: its tabs, the General tab's guarded edits, the Status tab.</summary>
	public class EditorWindowTests
	{
		/// <summary>
		/// Checks that opening fills the General tree, the summary text, the settings list and the
		/// Status tab. It then checks that NavigateToPhase2 selects the right tab for each kind of
		/// locator. Last, it checks that the Find command's jump is recorded, so that OnGoBack
		/// returns to the General tab and OnGoForward goes to the Settings tab again.
		/// </summary>
		[Fact]
		public void OpenFillsEveryTabAndNavigatesThroughHistory()
		{
			using (TempSystem ts = new TempSystem())
			{
				ts.AddDevice("Drive1");
				LS2100FrameWnd frame = Open(ts, "Drive1");
				try
				{
					Assert.Contains("Drive1", frame.Text);
					LS2100GeneralEditControl general = Find<LS2100GeneralEditControl>(frame);
					TreeNode root = Find<TreeViewEx>(general).Nodes[0];
					Assert.Same(frame.Device, root.Tag);
					Assert.Equal(4, root.Nodes.Count);
					Assert.Equal(2, root.Nodes[2].Nodes.Count); // one node per network adapter
					Assert.Equal(2, root.Nodes[3].Nodes.Count); // References, Feedbacks
					TextBox summary = Assert.IsType<TextBox>(general.DetailView);
					Assert.Contains("Drive1", summary.Text);
					Assert.Contains("V01.00.000", summary.Text);
					Assert.Contains(LS2100ComponentUIResources.Online + ": " + GlobalResources.No, summary.Text);
					Assert.Contains(Find<ParameterSettingsControl>(frame).ListView.Items.Cast<ListViewItem>(), i => i.Text == "Flow_Rated");
					Assert.IsType<StatusTab>(Find<LS2100Status>(frame).Parent);

					TabControl tabs = Field<TabControl>(frame, "m_TabControl");
					// Items come in pairs: a locator suffix, then the name of the tab it must
					// select, so the loop below steps by two.
					string[] targets = { "DDRs:x", "m_DDRTab", "Program:Main", "m_SoftwareTab", "ModbusSlave:x", "m_ModbusSlaveTab",
						"Metaview:x", "m_DiagramsTab", "DspVariable:Flow_1", "m_SettingsTab" };
					for (int i = 0; i < targets.Length; i += 2)
					{
						// Each suffix is appended to the device's location to make a full locator.
						frame.NavigateToPhase2(new Locator(frame.Device.Location + "/" + targets[i]), 0);
						Assert.Equal(targets[i + 1], tabs.SelectedTab.Name);
					}
					// The bare device location is accepted (true) and brings back the General tab.
					Assert.True(frame.NavigateToPhase2(frame.Device.Location, 0));
					Assert.Equal("m_GeneralTab", tabs.SelectedTab.Name);
					// The EGD tab has no locator check here; the fact only requires that reading
					// CurrentLocation while it is selected does not throw.
					tabs.SelectedTab = Field<TabPage>(frame, "m_EgdTab");
					Assert.Null(Record.Exception(() => frame.CurrentLocation));

					// Fill types the parameter name into the find dialog and answers OK, so
					// OnEditFind jumps to that parameter on the Settings tab.
					using (new ModalAnswer(form => Fill(form, "Flow_Rated")))
						Call(frame, "OnEditFind");
					Assert.Equal("m_SettingsTab", tabs.SelectedTab.Name);
					Assert.Equal("LS2100Device:Drive1/DspParameter:Flow_Rated", frame.CurrentLocation.ToString());
					// The history holds the General location from before the find, so Back and
					// Forward switch between those two tabs.
					Call(frame, "OnGoBack");
					Assert.Equal("m_GeneralTab", tabs.SelectedTab.Name);
					Call(frame, "OnGoForward");
					Assert.Equal("m_SettingsTab", tabs.SelectedTab.Name);
				}
				finally { Close(frame); }
			}
		}

		/// <summary>
		/// Disposing a General control that was never given a device must not throw, and setting
		/// Device to null on an open control must empty its tree.
		/// </summary>
		[Fact]
		public void GeneralTabLetsGoOfItsDeviceAndDisposesWithoutADocument()
		{
			new LS2100GeneralEditControl().Dispose();
			using (TempSystem ts = new TempSystem())
			{
				ts.AddDevice("Drive1");
				LS2100FrameWnd frame = Open(ts, "Drive1");
				try
				{
					LS2100GeneralEditControl general = Find<LS2100GeneralEditControl>(frame);
					general.Device = null;
					Assert.Empty(Find<TreeViewEx>(general).Nodes);
				}
				finally { Close(frame); }
			}
		}

		/// <summary>
		/// Changing adapter 0's address to one that is off this machine raises a warning that names
		/// the address. Cancel keeps the old value, OK applies the new one and Undo restores the
		/// old one. While online, a further change raises one online-change message and, once
		/// confirmed, takes the frame offline.
		/// </summary>
		[Fact]
		public void AdapterZeroAddressChangeWarnsWhenUnreachableAndDropsTheConnection()
		{
			using (TempSystem ts = new TempSystem())
			{
				ILS2100Device device = ts.AddDevice("Drive1");
				NetworkAdapter adapter = (NetworkAdapter)device.NetworkAdapters[0];
				adapter.IPAddress = "127.0.0.10"; // on this machine's loopback: known reachable
				adapter.SubnetMask = "255.0.0.0";
				// Saved so that Open, which builds a new system from device.xml, sees the new
				// address and mask.
				device.Save();
				ts.WriteController(device, "ControlStateCode=DA");
				LS2100FrameWnd frame = Open(ts, "Drive1");
				try
				{
					// The frame works on its own device object loaded from disk, so the adapter is
					// fetched again from that object; the earlier reference is not the one the
					// editor changes.
					adapter = (NetworkAdapter)frame.Device.NetworkAdapters[0];
					// Values are set on the grid's object, not on the adapter, so the editor's
					// checks, prompts and undo record all run.
					object proxy = Select(frame, adapter);
					PropertyDescriptor address = TypeDescriptor.GetProperties(proxy)["IPAddress"];

					string unreachable = OffThisMachine();
					using (ModalAnswer answer = new ModalAnswer(DialogResult.Cancel))
					{
						address.SetValue(proxy, unreachable);
						// Seen holds caption|message strings, so this only requires that some
						// window mentioned the unreachable address.
						Assert.Contains(answer.Seen, s => s.Contains(unreachable));
					}
					Assert.Equal("127.0.0.10", adapter.IPAddress);
					using (new ModalAnswer(DialogResult.OK))
						address.SetValue(proxy, unreachable);
					Assert.Equal(unreachable, adapter.IPAddress);
					Call(frame, "OnEditUndo");
					Assert.Equal("127.0.0.10", adapter.IPAddress);

					// DoEvents pumps pending messages before Online is read back.
					frame.Online = true;
					Application.DoEvents();
					Assert.True(frame.Online);
					using (ModalAnswer answer = new ModalAnswer(DialogResult.OK))
					{
						address.SetValue(proxy, "127.0.0.20");
						// Exactly one window was shown: it has an empty caption before the bar,
						// and its message is the online-change text formatted with the device
						// name.
						Assert.Equal(new[] { "|" + string.Format(QuataTro.UI.Controller.ControllerUIResources.ChangingIPAddressWhileOnline, "Drive1") }, answer.Seen.ToArray());
					}
					Assert.Equal("127.0.0.20", adapter.IPAddress);
					Assert.False(frame.Online);
				}
				finally { Close(frame); }
			}
		}

		/// <summary>
		/// With a ModifyDesign password set, Cancel at the prompt leaves Description unchanged,
		/// while a user id followed by the password applies the edit and stores the id. Online,
		/// Cancel at the confirmation for CommType keeps both the value and the connection. OK for
		/// Redundancy applies the value and takes the frame offline.
		/// </summary>
		[Fact]
		public void GeneralEditsNeedUserIdAndModifyDesignAndConfirmWhileOnline()
		{
			using (TempSystem ts = new TempSystem())
			{
				ILS2100Device device = ts.AddDevice("Drive1");
				// Protect edits device.xml before Open, which reads the file anew.
				Protect(device, "ModifyDesign");
				ts.WriteController(device, "ControlStateCode=DA");
				LS2100FrameWnd frame = Open(ts, "Drive1");
				try
				{
					object proxy = Select(frame, frame.Device);
					PropertyDescriptor description = TypeDescriptor.GetProperties(proxy)["Description"];
					// The property is editable in the grid; the password is asked only when a
					// value is set.
					Assert.False(description.IsReadOnly);
					using (new ModalAnswer(DialogResult.Cancel))
						description.SetValue(proxy, "Pump drive");
					Assert.NotEqual("Pump drive", ((LS2100Device)frame.Device).Description);

					// Fill answers by dialog type: the user id dialog gets the id, and any other
					// dialog with a text box gets the password.
					using (ModalAnswer answer = new ModalAnswer(form => Fill(form, form is UserIdDialog ? "jdoe" : "pw")))
					{
						description.SetValue(proxy, "Pump drive");
						Assert.Equal(2, answer.Seen.Count); // the user id, then the password
					}
					Assert.Equal("Pump drive", ((LS2100Device)frame.Device).Description);
					Assert.Equal("jdoe", frame.Device.DspConfig.UserId);

					frame.Online = true;
					Application.DoEvents();
					using (new ModalAnswer(DialogResult.Cancel))
						TypeDescriptor.GetProperties(proxy)["CommType"].SetValue(proxy, CommType.PCIP);
					Assert.Equal(CommType.Ethernet, frame.Device.CommType);
					Assert.True(frame.Online);
					using (ModalAnswer answer = new ModalAnswer(DialogResult.OK))
					{
						TypeDescriptor.GetProperties(proxy)["Redundancy"].SetValue(proxy, 2);
						Assert.Single(answer.Seen);
					}
					Assert.Equal(2, frame.Device.Redundancy);
					Assert.False(frame.Online);
				}
				finally { Close(frame); }
			}
		}

		/// <summary>
		/// With a ModifyData password set, clicking the attributes link shows the variable grid
		/// only after the right password; Cancel keeps the link panel.
		/// </summary>
		[Fact]
		public void ProtectedAttributesAskForThePasswordThenShowTheGrid()
		{
			using (TempSystem ts = new TempSystem())
			{
				Protect(ts.AddDevice("Drive1"), "ModifyData");
				LS2100FrameWnd frame = Open(ts, "Drive1");
				try
				{
					LS2100GeneralEditControl general = Find<LS2100GeneralEditControl>(frame);
					Select(frame, frame.Device.DeviceAttributes);
					LinkLabel link = Find<LinkLabel>(Assert.IsType<Panel>(general.DetailView));
					// OnLinkClicked is not public, so it is invoked by reflection on the first
					// link to act as a click.
					MethodInfo click = typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance);
					using (new ModalAnswer(DialogResult.Cancel))
						click.Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
					Assert.IsType<Panel>(general.DetailView);
					using (new ModalAnswer(form => Fill(form, "pw")))
						click.Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
					Assert.IsType<VariableDataGrid>(general.DetailView);
				}
				finally { Close(frame); }
			}
		}

		/// <summary>
		/// Fills the Status list from a controller state file and checks each row's text, the
		/// Controlling colour and the tab's alert level. It also checks the messages shown on
		/// double-click, that a lower frame idle time gives a Warning and an active fault a Trip,
		/// and that going offline clears every row.
		/// </summary>
		[Fact]
		public void StatusRowsFollowTheControllerAndClearOffline()
		{
			using (TempSystem ts = new TempSystem())
			{
				ILS2100Device device = ts.AddDevice("Drive1");
				string file = Path.Combine(device.WorkingDirectory, "device.xml");
				// The revision attributes in device.xml are rewritten to agree with the
				// AppMajorRevision, AppMinorRevision and DdrRevision lines written below.
				File.WriteAllText(file, File.ReadAllText(file).Replace("Major=\"0\" Minor=\"0\" Ddr=\"0\"", "Major=\"100\" Minor=\"200\" Ddr=\"300\""));
				LS2100FrameWnd frame = Open(ts, "Drive1");
				try
				{
					// ParameterChecksum is copied from the loaded configuration so that it agrees
					// too.
					List<string> good = new List<string> { "AppMajorRevision=100", "AppMinorRevision=200", "DdrRevision=300",
						"ParameterChecksum=" + frame.Device.DspConfig.ParameterChecksum, "ControlStateCode=DA", "ReasonCode=5",
						"IdleTime_R=55.5", "FrameIdleTime_R=40", "Forces_R=3", "DesignatedController_R=1", "Is_Synced_R=true",
						"UDHCommunicator_R=1", "L3Diag_R=false", "Ctrl_Stat=0x1" };
					ts.WriteController(device, good.ToArray());
					LS2100Status status = Find<LS2100Status>(frame);
					StatusTab tab = (StatusTab)status.Parent;
					ListView list = Find<ListViewEx>(status);
					frame.Online = true;
					Application.DoEvents();
					// Four timer ticks are run before the rows are read.
					for (int i = 0; i < 4; i++)
						Call(status, "m_LiveDataTimer_Tick", null, EventArgs.Empty);

					// Gives the value column of rows 0 to 11 in order; rows 12 to 14 are checked
					// one by one below, and the heartbeat only as being above zero.
					string[] expected = { "Ready", GlobalResources.NoFaults, "Equal", "Controlling", "Equal", "Equal", LS2100ComponentUIResources.RController,
						"Yes", "Yes", "55.5", "40.0", "3" };
					for (int i = 0; i < expected.Length; i++)
						Assert.Equal(expected[i], list.Items[i].SubItems[1].Text);
					Assert.Equal(Color.Green, list.Items[3].SubItems[1].ForeColor);
					Assert.True(int.Parse(list.Items[12].SubItems[1].Text) > 0); // heartbeat
					Assert.NotEqual("", list.Items[13].SubItems[1].Text);
					Assert.Equal("No", list.Items[14].SubItems[1].Text);
					Assert.Equal(StatusTab.AlertType.Normal, tab.AlertState);

					using (ModalAnswer answer = new ModalAnswer(DialogResult.OK))
					{
						// Each double-click shows one message box: the Controlling row reports the
						// reason code with its text, and the faults row reports the no-faults
						// message.
						DoubleClick(status, list.Items[3]);
						DoubleClick(status, list.Items[1]);
						Assert.Equal(new[] { "5 - Application missing|", "|" + GlobalResources.NoFaultsFound }, answer.Seen.ToArray());
					}

					// Only FrameIdleTime changes, from 40 to 15, and that alone must raise the
					// tab's alert to Warning.
					ts.WriteController(device, Replace(good, "FrameIdleTime_R=40", "FrameIdleTime_R=15"));
					Call(status, "m_LiveDataTimer_Tick", null, EventArgs.Empty);
					Assert.Equal(StatusTab.AlertType.Warning, tab.AlertState);
					// Adding an active fault raises the alert to Trip, and the faults row then
					// shows the trip text.
					good.Add("ActiveFaults=12 Low flow");
					ts.WriteController(device, good.ToArray());
					Call(status, "m_LiveDataTimer_Tick", null, EventArgs.Empty);
					Assert.Equal(StatusTab.AlertType.Trip, tab.AlertState);
					Assert.Equal(GlobalResources.Trip, list.Items[1].SubItems[1].Text);

					frame.Online = false;
					Application.DoEvents();
					Assert.Equal(StatusTab.AlertType.None, tab.AlertState);
					Assert.All(list.Items.Cast<ListViewItem>(), item => Assert.Equal("", item.SubItems[1].Text));
				}
				finally { Close(frame); }
			}
		}

		#region Helpers

		/// <summary>An address in a /8 that none of this machine's IPv4 addresses is in, nor the adapter's gateway (192.168.101.1).</summary>
		private static string OffThisMachine()
		{
			// First octets 127 and 192 are ruled out up front, and each local IPv4 address adds
			// its own first octet.
			List<int> used = new List<int> { 127, 192 };
			foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
				foreach (UnicastIPAddressInformation info in nic.GetIPProperties().UnicastAddresses)
					if (info.Address.AddressFamily == AddressFamily.InterNetwork)
						used.Add(info.Address.GetAddressBytes()[0]);
			// Starts at 10 and takes the first octet not in use; for example, if 10 and 11 are
			// taken, the result starts with 12.
			int first = 10;
			while (used.Contains(first))
				first++;
			return first + ".1.1.1";
		}

		/// <summary>
		/// Builds the frame the way the workspace opens a document: a proxy for the named device,
		/// then InitializeView, Show and one DoEvents so that the tabs are filled before a fact
		/// reads them.
		/// </summary>
		private static LS2100FrameWnd Open(TempSystem ts, string name)
		{
			// A new system reads the device.xml as it is now, as the start program's "open" does.
			LS2100System sys = new LS2100System(ts.Folder);
			LS2100ComponentProxy proxy = new LS2100ComponentProxy();
			proxy.Initialize(sys.GetDeviceInfo(name));
			LS2100FrameWnd frame = new LS2100FrameWnd();
			frame.InitializeView(null, new QuataTro.DocumentView.Workspace(sys), proxy);
			frame.Show();
			Application.DoEvents();
			return frame;
		}

		private static void Close(LS2100FrameWnd frame)
		{
			// The frame goes offline before closing, and the answer of No to the modal raised
			// during Close discards unsaved edits; the frame is disposed afterwards.
			if (frame.Online)
				frame.Online = false;
			using (new ModalAnswer(DialogResult.No)) // "save changes?"
				frame.Close();
			frame.Dispose();
		}

		/// <summary>Gives a device.xml password to an access right.</summary>
		private static void Protect(ILS2100Device device, string right)
		{
			string file = Path.Combine(device.WorkingDirectory, "device.xml");
			File.WriteAllText(file, File.ReadAllText(file).Replace("<Protection />", "<Protection><Password Right=\"" + right + "\" Value=\"pw\" /></Protection>"));
		}

		/// <summary>Selects the General tree node showing tag and returns the property grid's object.</summary>
		private static object Select(LS2100FrameWnd frame, object tag)
		{
			// Depth-first search with a stack: nodes are popped until the top node's tag is the
			// wanted object, compared by reference. If the object is absent, Peek on the emptied
			// stack throws.
			TreeViewEx tree = Find<TreeViewEx>(Find<LS2100GeneralEditControl>(frame));
			Stack<TreeNode> nodes = new Stack<TreeNode>(tree.Nodes.Cast<TreeNode>());
			while (nodes.Peek().Tag != tag)
			{
				TreeNode node = nodes.Pop();
				foreach (TreeNode child in node.Nodes)
					nodes.Push(child);
			}
			// Clearing the selection first makes the change of selection happen even when the node
			// was already selected, so the grid shows its object.
			tree.SelectedNode = null;
			tree.SelectedNode = nodes.Peek();
			return Find<PropertyGridEx>(frame).SelectedObject;
		}

		private static void DoubleClick(LS2100Status status, ListViewItem item)
		{
			// The handler uses the stored cursor position rather than the real mouse, so the
			// position is set to 5 pixels past the first column, at the row's mid-height, before
			// the handler is invoked.
			Rectangle bounds = item.Bounds;
			typeof(LS2100Status).GetField("m_CursorPosition", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue(status, new Point(bounds.Left + item.ListView.Columns[0].Width + 5, bounds.Top + bounds.Height / 2));
			Call(status, "m_ListView_DoubleClick", null, EventArgs.Empty);
		}

		/// <summary>Types text into the dialog's text box and answers OK (Cancel for any other window).</summary>
		private static DialogResult Fill(Form form, string text)
		{
			TextBox box = Find<TextBox>(form);
			if (box == null)
				return DialogResult.Cancel;
			box.Text = text;
			return DialogResult.OK;
		}

		private static string[] Replace(List<string> lines, string from, string to)
		{
			// Every line equal to from is replaced; the list passed in is left unchanged.
			return lines.ConvertAll(l => l == from ? to : l).ToArray();
		}

		private static T Field<T>(object obj, string name)
		{
			// Looks up a non-public instance field on the object's runtime type; if the name is
			// not found, GetField returns null and the call throws.
			return (T)obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
		}

		/// <summary>Runs a command handler or event handler of the plug-in (null for its argument when none is given).</summary>
		private static void Call(object obj, string method, params object[] args)
		{
			MethodInfo info = obj.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance);
			// With no arguments, an array of nulls the size of the parameter list is passed; an
			// event handler, for example, gets two nulls.
			info.Invoke(obj, args.Length > 0 ? args : new object[info.GetParameters().Length]);
		}

		#endregion
	}
}
