// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;
using QuataTro.Automation;
using QuataTro.DocumentView;
using QuataTro.UI.Dsp;
using QuataTro.UI.Sys;

namespace QuataTro.UI.SoftwareTree
{
	/// <summary>The Software tab: the device's programs in a tree.</summary>
	public class SoftwareControl : BaseEditControl
	{
		private TreeView m_Tree;
		private object m_Target;
		private string m_Prefix;

		public SoftwareControl()
		{
			m_Tree = new TreeView();
			m_Tree.Dock = DockStyle.Fill;
			m_Tree.HideSelection = false;
			Controls.Add(m_Tree);
		}

		/// <summary>The programs shown: each item of an enumerable target is a node.</summary>
		public object Target
		{
			get { return m_Target; }
			set {
				m_Target = value;
				m_Tree.BeginUpdate();
				m_Tree.Nodes.Clear();
				IEnumerable items = value as IEnumerable;
				if (items != null && !(value is string)) {
					foreach (object item in items) {
						m_Tree.Nodes.Add(item.ToString()).Tag = item;
					}
				} else if (value != null) {
					m_Tree.Nodes.Add(value.ToString()).Tag = value;
				}
				m_Tree.EndUpdate();
			}
		}

		/// <summary>Selects the program named by the locator's segment at level; the segments
		/// before it are kept as the prefix of CurrentLocation.</summary>
		public override bool NavigateTo(Locator loc, int level)
		{
			if (loc == null || level < 0 || level >= loc.Count) {
				return false;
			}
			List<string> prefix = new List<string>();
			for (int i = 0; i < level; i++) {
				prefix.Add(loc[i]);
			}
			m_Prefix = string.Join("/", prefix);
			string name = loc.IDInstanceName(level);
			foreach (TreeNode node in m_Tree.Nodes) {
				if (node.Text == name) {
					m_Tree.SelectedNode = node;
					return true;
				}
			}
			return false;
		}

		/// <summary>"prefix/Program:name" of the selected program, the prefix alone when none
		/// is selected; null before any navigation.</summary>
		public override ILocatable CurrentLocation
		{
			get {
				if (m_Prefix == null) {
					return null;
				}
				string text = m_Tree.SelectedNode == null ? m_Prefix : m_Prefix + "/Program:" + m_Tree.SelectedNode.Text;
				return new Locator(text);
			}
		}
	}
}

namespace QuataTro.UI.ModbusSlaveUI
{
	/// <summary>The Modbus slave tab: the device's name and its Modbus slave settings (an LS2100
	/// device has none).</summary>
	public class ModbusSlaveControl : BaseEditControl
	{
		private Label m_Label;
		private ILS2100Device m_Device;

		public ModbusSlaveControl()
		{
			m_Label = new Label();
			m_Label.Dock = DockStyle.Fill;
			Controls.Add(m_Label);
			ShowInfo();
		}

		public object Device
		{
			get { return m_Device; }
			set { m_Device = value as ILS2100Device; ShowInfo(); }
		}

		/// <summary>The text shown.</summary>
		public string Info
		{
			get { return m_Label.Text; }
		}

		private void ShowInfo()
		{
			m_Label.Text = "Device: " + (m_Device == null ? "(no device)" : m_Device.Name)
				+ Environment.NewLine + "No Modbus slave configured";
		}

		public override bool NavigateTo(Locator loc, int level)
		{
			return m_Device != null && loc != null && level >= 0 && level < loc.Count && loc.IDTypeName(level) == "ModbusSlave";
		}

		public override ILocatable CurrentLocation
		{
			get { return EditorHelp.Location(m_Device, "ModbusSlave:ModbusSlave"); }
		}

		public override void OnUpdate(object sender, object hint, Enum flags)
		{
			if (EditorHelp.IsRefresh(flags)) {
				ShowInfo();
			}
		}
	}
}

namespace QuataTro.UI.Protocol
{
	/// <summary>The EGD tab: the device's network adapters (number, network, addresses).</summary>
	public class ProtocolEditControl : BaseEditControl
	{
		private ListView m_List;
		private ILS2100Device m_Device;
		private IWorkspace m_Workspace;
		private Control m_DetailView;
		private Control m_UndefDetailView;
		private Splitter m_PanelSplitter;
		private bool m_UseTabControlDetailView;

		public ProtocolEditControl()
		{
			m_List = NewList();
			Controls.Add(m_List);
		}

		private static ListView NewList()
		{
			ListView list = new ListView();
			list.View = View.Details;
			list.FullRowSelect = true;
			list.Dock = DockStyle.Fill;
			list.Columns.Add("Adapter", 80);
			list.Columns.Add("Network", 150);
			list.Columns.Add("Address", 250);
			return list;
		}

		public object Device
		{
			get { return m_Device; }
			set { m_Device = value as ILS2100Device; ShowAdapters(); }
		}

		public IWorkspace Workspace
		{
			get { return m_Workspace; }
			set { m_Workspace = value; }
		}

		/// <summary>The list shown. Setting a list replaces the shown one; null keeps it.</summary>
		public ListView ListView
		{
			get { return m_List; }
			set {
				if (value == null || value == m_List) {
					return;
				}
				Controls.Remove(m_List);
				m_List = value;
				Controls.Add(m_List);
				ShowAdapters();
			}
		}

		public Control DetailView
		{
			get { return m_DetailView; }
			set { m_DetailView = value; }
		}

		public Control UndefDetailView
		{
			get { return m_UndefDetailView; }
			set { m_UndefDetailView = value; }
		}

		public Splitter PanelSplitter
		{
			get { return m_PanelSplitter; }
			set { m_PanelSplitter = value; }
		}

		public bool UseTabControlDetailView
		{
			get { return m_UseTabControlDetailView; }
			set { m_UseTabControlDetailView = value; }
		}

		private void ShowAdapters()
		{
			m_List.BeginUpdate();
			m_List.Items.Clear();
			if (m_Device != null && m_Device.NetworkAdapters != null) {
				foreach (INetworkAdapter adapter in m_Device.NetworkAdapters) {
					List<string> addresses = new List<string>();
					for (int channel = 0; channel < Math.Max(1, m_Device.Redundancy); channel++) {
						IPAddress address = adapter.GetIPAddress(channel);
						addresses.Add(address == null ? "(none)" : address.ToString());
					}
					m_List.Items.Add(new ListViewItem(new string[] {
						adapter.AdapterNumber.ToString(), adapter.NetworkName, string.Join(", ", addresses) }));
				}
			}
			m_List.EndUpdate();
		}

		public override void OnUpdate(object sender, object hint, Enum flags)
		{
			if (EditorHelp.IsRefresh(flags)) {
				ShowAdapters();
			}
		}
	}
}
