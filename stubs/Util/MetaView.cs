// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using QuataTro.Automation;
using QuataTro.DocumentView;

namespace QuataTro.Util
{
	/// <summary>
	/// A diagram viewer: shows the loaded metafile's name and path and lists the other diagrams
	/// (*.wmf) in its folder; double-clicking one raises OpenDiagram for it.
	/// </summary>
	public class MetaView : UserControl, IVectorableUI, IView
	{
		#region Fields

		private Label m_Title;
		private Label m_Symbol;
		private ListBox m_Diagrams;
		private Panel m_Toolbar;
		private string m_Path;
		private IDocument m_Document;

		public event MetaViewNavigate OpenDiagram;

		#endregion

		public MetaView()
		{
			m_Diagrams = new ListBox();
			m_Diagrams.Dock = DockStyle.Fill;
			m_Diagrams.DoubleClick += new EventHandler(OnDiagramDoubleClick);
			m_Symbol = new Label();
			m_Symbol.Dock = DockStyle.Top;
			m_Symbol.Height = 20;
			m_Title = new Label();
			m_Title.Dock = DockStyle.Fill;
			m_Title.TextAlign = ContentAlignment.MiddleLeft;
			m_Title.Text = "No diagram loaded.";
			m_Toolbar = new Panel();
			m_Toolbar.Dock = DockStyle.Top;
			m_Toolbar.Height = 24;
			m_Toolbar.Controls.Add(m_Title);
			Controls.Add(m_Diagrams);
			Controls.Add(m_Symbol);
			Controls.Add(m_Toolbar);
		}

		#region Settings

		/// <summary>The folder diagrams are looked up in before the first one is loaded.</summary>
		public string BaseFilePath { get; set; }

		public object Context { get; set; }

		public object Device { get; set; }

		public object DiagramHost { get; set; }

		public object Host { get; set; }

		public bool HasNavigation { get; set; }

		public IVectorableUI ParentVector { get; set; }

		public bool ShowDebugToolbar { get; set; }

		public bool ShowHistoryToolbar { get; set; }

		public bool ShowThreadToolbar { get; set; }

		/// <summary>Shows or hides the bar with the diagram's name and path.</summary>
		public bool ShowToolbar
		{
			set { m_Toolbar.Visible = value; }
		}

		#endregion

		#region Diagrams

		public void LoadMetafile(string path)
		{
			m_Path = path;
			m_Title.Text = Path.GetFileNameWithoutExtension(path) + "  (" + path + ")" + (File.Exists(path) ? "" : "  - file not found");
			m_Symbol.Text = "";
			m_Diagrams.Items.Clear();
			string folder = Path.GetDirectoryName(path);
			if (!String.IsNullOrEmpty(folder) && Directory.Exists(folder))
			{
				foreach (string file in Directory.GetFiles(folder, "*.wmf"))
					m_Diagrams.Items.Add(Path.GetFileNameWithoutExtension(file));
			}
		}

		public void ClearMetafile()
		{
			m_Path = null;
			m_Title.Text = "No diagram loaded.";
			m_Symbol.Text = "";
			m_Diagrams.Items.Clear();
		}

		/// <summary>Shows the symbol that was asked for.</summary>
		public void FindSymbol(ISymbol symbol)
		{
			m_Symbol.Text = symbol == null ? "" : "Symbol: " + symbol;
		}

		/// <summary>Loads the diagram named by the locator's instance name at level, from the current folder.</summary>
		public bool NavigateTo(Locator loc, int level)
		{
			if (level >= loc.Count)
				return false;
			string folder = m_Path != null ? Path.GetDirectoryName(m_Path) : BaseFilePath;
			if (String.IsNullOrEmpty(folder))
				return false;
			string path = Path.Combine(folder, loc.IDInstanceName(level) + ".wmf");
			if (!File.Exists(path))
				return false;
			LoadMetafile(path);
			return true;
		}

		private void OnDiagramDoubleClick(object sender, EventArgs e)
		{
			if (m_Diagrams.SelectedItem == null || m_Path == null)
				return;
			string name = (string)m_Diagrams.SelectedItem;
			string path = Path.Combine(Path.GetDirectoryName(m_Path), name + ".wmf");
			// A true result asks the viewer to show the diagram itself.
			if (OpenDiagram == null || OpenDiagram(name, path, null, false))
				LoadMetafile(path);
		}

		#endregion

		/// <summary>Drops the OpenDiagram handlers when a window is reused for another diagram.</summary>
		internal void ResetNavigation()
		{
			OpenDiagram = null;
		}

		#region IVectorableUI, IView

		public ILocatable CurrentLocation
		{
			get
			{
				string name = m_Path == null ? "" : Path.GetFileNameWithoutExtension(m_Path);
				return new Locator("Metaview:" + name);
			}
		}

		public IDocument Document
		{
			get { return m_Document; }
			set { m_Document = value; }
		}

		public void OnUpdate(object sender, object hint, Enum flags)
		{
			Invalidate();
		}

		public bool Close()
		{
			if (m_Document != null && m_Document.Views.Contains(this))
				m_Document.RemoveView(this);
			return true;
		}

		#endregion
	}

	/// <summary>Opens diagrams in their own windows.</summary>
	public static class MetaViewWindow
	{
		private static Form s_LastWindow;

		/// <summary>
		/// Shows the diagram at path in a window (a new one when newFrame is true or none is open,
		/// else the last one) and returns its MetaView.
		/// </summary>
		public static MetaView OpenMetaView(IWin32Window owner, IVectorableUI parent, IDocument doc, string name, string path, object device, bool newFrame, object host, ISymbol select)
		{
			MetaView view;
			if (!newFrame && s_LastWindow != null && !s_LastWindow.IsDisposed)
			{
				view = (MetaView)s_LastWindow.Controls[0];
				view.ResetNavigation();
			}
			else
			{
				Form window = new Form();
				window.ClientSize = new Size(640, 480);
				view = new MetaView();
				view.Dock = DockStyle.Fill;
				window.Controls.Add(view);
				window.FormClosed += delegate { view.Close(); };
				s_LastWindow = window;
				if (doc != null)
					doc.AddView(view);
				Form ownerForm = owner as Form;
				if (ownerForm != null)
					window.Show(ownerForm);
				else
					window.Show();
			}
			view.Document = doc;
			view.ParentVector = parent;
			view.Device = device;
			view.Host = host;
			view.Parent.Text = name;
			view.LoadMetafile(path);
			view.FindSymbol(select);
			view.FindForm().Activate();
			return view;
		}
	}
}
