// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using QuataTro.Automation;
using QuataTro.DocumentView;
using QuataTro.InternalInterfaces;
using QuataTro.Util;

namespace QuataTro.UI.Sys
{
	#region BaseEditControl

	/// <summary>Base of the editor controls shown in a frame's tabs.</summary>
	public class BaseEditControl : UserControl, IVectorableUI, IView
	{
		private IDocument m_Document;

		public virtual bool NavigateTo(Locator loc, int level)
		{
			return false;
		}

		public virtual ILocatable CurrentLocation
		{
			get { return null; }
		}

		#region IView Members

		public IDocument Document
		{
			get { return m_Document; }
			set { m_Document = value; }
		}

		public virtual void OnUpdate(object sender, object hint, Enum flags)
		{
		}

		public bool Close()
		{
			if (m_Document != null) {
				m_Document.Views.Remove(this);
			}
			return true;
		}

		#endregion
	}

	#endregion

	#region ComponentFrameWnd

	/// <summary>
	/// An editor window for one component: a form with the auxiliary tabs (status and log)
	/// docked at the bottom and the current error context shown in the log.
	/// </summary>
	public class ComponentFrameWnd : Form, IVectorableUI, IComponentFrameWnd
	{
		protected AuxTabs m_AuxTabs;

		public ComponentFrameWnd()
		{
			// Added first, so it is docked first (WinForms docks in reverse z-order) and the
			// derived window's Fill control takes the rest of the space.
			m_AuxTabs = new AuxTabs();
			Controls.Add(m_AuxTabs);
		}

		/// <summary>The current error context; setting it shows it in the log tab.</summary>
		public virtual IErrorContext ErrorContext
		{
			get { return m_AuxTabs.ErrorContext; }
			set { m_AuxTabs.ErrorContext = value; }
		}

		public virtual ILocatable CurrentLocation
		{
			get { return null; }
		}

		public virtual string HelpFileRootName
		{
			get { return GetType().Name; }
		}

		/// <summary>The help file beside the program: &lt;HelpFileRootName&gt;.chm.</summary>
		public string LocalizedHelpFileName()
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, HelpFileRootName + ".chm");
		}
	}

	#endregion

	#region StatusTab

	/// <summary>The status page of the auxiliary tabs; its text shows the alert state.</summary>
	public class StatusTab : TabPage
	{
		public enum AlertType { None, Normal, Warning, Trip }

		private AlertType m_AlertState;

		public StatusTab()
		{
			Text = "Status";
		}

		public AlertType AlertState
		{
			get { return m_AlertState; }
			set
			{
				m_AlertState = value;
				Text = value == AlertType.Warning || value == AlertType.Trip ? "Status (" + value + ")" : "Status";
				BackColor = value == AlertType.Trip ? Color.MistyRose :
					value == AlertType.Warning ? Color.LightYellow : SystemColors.Control;
			}
		}
	}

	#endregion

	#region AuxTabs

	/// <summary>
	/// The auxiliary tabs at the bottom of a frame: the status tab and the log, which lists the
	/// messages of the current error context.
	/// </summary>
	public class AuxTabs : TabControl
	{
		private StatusTab m_StatusTab;
		private TabPage m_LogTab;
		private ListView m_LogList;
		private Label m_Info;
		private IErrorContext m_ErrorContext;

		public AuxTabs()
		{
			Dock = DockStyle.Bottom;
			Height = 160;
			m_StatusTab = new StatusTab();
			m_LogTab = new TabPage("Log");
			m_LogList = new ListView();
			m_LogList.View = View.Details;
			m_LogList.FullRowSelect = true;
			m_LogList.Dock = DockStyle.Fill;
			m_LogList.Columns.Add("Type", 90);
			m_LogList.Columns.Add("Message", 600);
			m_Info = new Label();
			m_Info.Dock = DockStyle.Top;
			m_Info.AutoSize = false;
			m_Info.Height = 18;
			m_LogTab.Controls.Add(m_LogList);
			m_LogTab.Controls.Add(m_Info);
			TabPages.Add(m_StatusTab);
			TabPages.Add(m_LogTab);
		}

		public StatusTab StatusTab
		{
			get { return m_StatusTab; }
		}

		public IErrorContext ErrorContext
		{
			get { return m_ErrorContext; }
			internal set
			{
				QuataTro.Util.ErrorContext old = m_ErrorContext as QuataTro.Util.ErrorContext;
				if (old != null)
					old.Changed -= new EventHandler(OnErrorContextChanged);
				m_ErrorContext = value;
				QuataTro.Util.ErrorContext ec = value as QuataTro.Util.ErrorContext;
				if (ec != null)
					ec.Changed += new EventHandler(OnErrorContextChanged);
				m_LogList.Items.Clear();
				RefreshLog();
			}
		}

		public string Info
		{
			set { m_Info.Text = value; }
		}

		/// <summary>Brings the log tab (or, with false, the status tab) to the front.</summary>
		public void ActivateLogTab(bool activate = true)
		{
			SelectedTab = activate ? m_LogTab : m_StatusTab;
		}

		/// <summary>Passes a document update on to the status tab's child controls.</summary>
		internal void OnUpdate(IDocument doc, object sender, object hint, Enum flags)
		{
			foreach (Control child in m_StatusTab.Controls)
			{
				IAuxTabsChildControl aux = child as IAuxTabsChildControl;
				if (aux != null)
					aux.OnUpdate(doc, sender, hint, flags);
			}
		}

		private void OnErrorContextChanged(object sender, EventArgs e)
		{
			// Messages may be reported from a worker thread (download, scan).
			if (InvokeRequired)
				BeginInvoke(new MethodInvoker(RefreshLog));
			else
				RefreshLog();
		}

		/// <summary>
		/// Sizes the pages before their children load (Mono would size them later), so the status
		/// tab's child lays out its columns to the real width, as in the host.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			foreach (TabPage page in TabPages)
				page.Bounds = DisplayRectangle;
		}

		/// <summary>Appends the messages not yet listed.</summary>
		private void RefreshLog()
		{
			if (m_ErrorContext == null)
				return;
			int index = 0;
			foreach (IErrorContextItem item in m_ErrorContext.Items)
			{
				if (index++ < m_LogList.Items.Count)
					continue;
				ListViewItem row = new ListViewItem(item.Type.ToString());
				row.SubItems.Add(item.Message);
				if (item.Type == ErrorType.Error || item.Type == ErrorType.Fatal)
					row.ForeColor = Color.Red;
				else if (item.Type == ErrorType.Warning)
					row.ForeColor = Color.DarkOrange;
				m_LogList.Items.Add(row);
			}
			if (m_LogList.Items.Count > 0)
				m_LogList.EnsureVisible(m_LogList.Items.Count - 1);
		}
	}

	#endregion
}
