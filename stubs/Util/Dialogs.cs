// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QuataTro.Automation;

namespace QuataTro.Util
{
	/// <summary>Layout helpers shared by the small dialogs in this folder.</summary>
	internal static class DialogButtons
	{
		/// <summary>Adds OK (and Cancel) at the bottom right; they close the dialog with their result, or the window when it is not modal.</summary>
		public static void AddOkCancel(Form form, bool withCancel)
		{
			Size client = form.ClientSize;
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.Click += delegate { if (!form.Modal) form.Close(); };
			ok.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			ok.SetBounds(client.Width - (withCancel ? 168 : 87), client.Height - 35, 75, 23);
			form.Controls.Add(ok);
			form.AcceptButton = ok;
			form.CancelButton = ok;
			if (withCancel)
			{
				Button cancel = new Button();
				cancel.Text = "Cancel";
				cancel.DialogResult = DialogResult.Cancel;
				cancel.Click += delegate { if (!form.Modal) form.Close(); };
				cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
				cancel.SetBounds(client.Width - 87, client.Height - 35, 75, 23);
				form.Controls.Add(cancel);
				form.CancelButton = cancel;
			}
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.MaximizeBox = false;
			form.MinimizeBox = false;
			form.ShowInTaskbar = false;
			form.StartPosition = FormStartPosition.CenterParent;
		}

		public static Label AddLabel(Form form, string text, int y)
		{
			Label label = new Label();
			label.Text = text;
			label.SetBounds(12, y, form.ClientSize.Width - 24, 20);
			form.Controls.Add(label);
			return label;
		}
	}

	#region Event viewer

	/// <summary>A dialog listing the messages of an error context.</summary>
	public class EventViewerDialog : Form
	{
		private EventViewerControl m_EventViewer;

		public EventViewerDialog()
		{
			Text = "Event Viewer";
			ClientSize = new Size(520, 300);
			m_EventViewer = new EventViewerControl();
			m_EventViewer.SetBounds(8, 8, 504, 244);
			m_EventViewer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			Controls.Add(m_EventViewer);
			DialogButtons.AddOkCancel(this, false);
			FormBorderStyle = FormBorderStyle.Sizable;
		}

		public EventViewerControl EventViewer
		{
			get { return m_EventViewer; }
		}
	}

	/// <summary>
	/// Shows the items of its ErrorContext as a list; Clear() gives it a new empty context, so the
	/// caller can report into it what it wants shown.
	/// </summary>
	public class EventViewerControl : UserControl
	{
		private ListView m_List;
		private IErrorContext m_ErrorContext;

		public EventViewerControl()
		{
			m_List = new ListView();
			m_List.Dock = DockStyle.Fill;
			m_List.View = View.Details;
			m_List.FullRowSelect = true;
			m_List.Columns.Add("Type", 80, HorizontalAlignment.Left);
			m_List.Columns.Add("Message", 400, HorizontalAlignment.Left);
			Controls.Add(m_List);
		}

		public IErrorContext ErrorContext
		{
			get { return m_ErrorContext; }
			set
			{
				ErrorContext old = m_ErrorContext as ErrorContext;
				if (old != null)
					old.Changed -= new EventHandler(OnContextChanged);
				m_ErrorContext = value;
				ErrorContext context = value as ErrorContext;
				if (context != null)
					context.Changed += new EventHandler(OnContextChanged);
				RefreshList();
			}
		}

		public void Clear()
		{
			ErrorContext = new ErrorContext();
		}

		private void OnContextChanged(object sender, EventArgs e)
		{
			if (InvokeRequired)
				BeginInvoke(new MethodInvoker(RefreshList));
			else
				RefreshList();
		}

		private void RefreshList()
		{
			m_List.BeginUpdate();
			m_List.Items.Clear();
			if (m_ErrorContext != null)
			{
				foreach (IErrorContextItem item in m_ErrorContext.Items)
				{
					ListViewItem row = new ListViewItem(item.Type.ToString());
					row.SubItems.Add(item.Message);
					m_List.Items.Add(row);
				}
			}
			m_List.EndUpdate();
		}
	}

	#endregion

	#region Message boxes and small dialogs

	/// <summary>Shows an exception's message in a message box.</summary>
	public static class ExceptionMessageBox
	{
		public static DialogResult Show(Exception e)
		{
			return Show(null, e, Application.ProductName);
		}

		public static DialogResult Show(Exception e, string caption)
		{
			return Show(null, e, caption);
		}

		public static DialogResult Show(IWin32Window owner, Exception e)
		{
			return Show(owner, e, Application.ProductName);
		}

		public static DialogResult Show(IWin32Window owner, Exception e, string caption)
		{
			string message = e.Message;
			if (e.InnerException != null && e.InnerException.Message != message)
				message += Environment.NewLine + e.InnerException.Message;
			if (owner != null)
				return MessageBox.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			return MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}

	/// <summary>Asks for a password (masked).</summary>
	public class PasswordDialog : Form
	{
		private TextBox m_Password;

		public PasswordDialog(string prompt)
		{
			Text = "Password";
			ClientSize = new Size(320, 110);
			DialogButtons.AddLabel(this, prompt, 12);
			m_Password = new TextBox();
			m_Password.PasswordChar = '*';
			m_Password.SetBounds(12, 36, 296, 20);
			Controls.Add(m_Password);
			DialogButtons.AddOkCancel(this, true);
		}

		public string Password
		{
			get { return m_Password.Text; }
		}
	}

	/// <summary>Shows the product name and version.</summary>
	public class AboutDialog : Form
	{
		public AboutDialog(string productName, bool showLicense, bool showVersion)
		{
			Text = "About " + productName;
			ClientSize = new Size(320, 110);
			DialogButtons.AddLabel(this, productName, 16).Font = new Font(Font, FontStyle.Bold);
			if (showVersion)
				DialogButtons.AddLabel(this, "Version " + Application.ProductVersion.Split('+')[0], 40); // without the build's source revision
			if (showLicense)
				DialogButtons.AddLabel(this, "Licensed for use with the LS2100 controller.", 60);
			DialogButtons.AddOkCancel(this, false);
		}
	}

	/// <summary>A form showing multi-line text; read-only when ReadOnly is set.</summary>
	public class TextEditor : Form
	{
		private TextBox m_Text;

		public TextEditor()
		{
			ClientSize = new Size(640, 320);
			m_Text = new TextBox();
			m_Text.Multiline = true;
			m_Text.ScrollBars = ScrollBars.Both;
			m_Text.WordWrap = false;
			m_Text.Font = new Font(FontFamily.GenericMonospace, 9f); // the reports line up columns
			m_Text.SetBounds(8, 8, 624, 266);
			m_Text.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			Controls.Add(m_Text);
			DialogButtons.AddOkCancel(this, false);
			FormBorderStyle = FormBorderStyle.Sizable;
		}

		public bool ReadOnly
		{
			set { m_Text.ReadOnly = value; }
		}

		public string UserText
		{
			set { m_Text.Text = value ?? ""; }
		}
	}

	#endregion

	#region Wait cursor and wait form

	/// <summary>Shows the wait cursor (on the owner form as well) until disposed.</summary>
	public class WaitCursor : IDisposable
	{
		private Form m_Owner;
		private Cursor m_OldCursor;
		private Cursor m_OldOwnerCursor;

		public WaitCursor(Form owner)
		{
			m_Owner = owner;
			m_OldCursor = Cursor.Current;
			if (m_Owner != null)
			{
				m_OldOwnerCursor = m_Owner.Cursor;
				m_Owner.Cursor = Cursors.WaitCursor;
			}
			Cursor.Current = Cursors.WaitCursor;
		}

		public void Dispose()
		{
			if (m_Owner != null && !m_Owner.IsDisposed)
				m_Owner.Cursor = m_OldOwnerCursor;
			Cursor.Current = m_OldCursor;
			m_Owner = null;
		}
	}

	/// <summary>
	/// A small borderless window showing a message while some work runs; closed on Dispose.
	/// WaitForm(Command.Hide) hides the open wait windows until it is disposed.
	/// </summary>
	public class WaitForm : IDisposable
	{
		public enum Command
		{
			Hide
		}

		private static List<Form> s_Open = new List<Form>();
		private Form m_Form;
		private List<Form> m_Hidden;

		public WaitForm(Form owner, string message)
		{
			m_Form = new Form();
			m_Form.FormBorderStyle = FormBorderStyle.None;
			m_Form.ShowInTaskbar = false;
			m_Form.ClientSize = new Size(300, 60);
			Label label = new Label();
			label.Text = message;
			label.Dock = DockStyle.Fill;
			label.BorderStyle = BorderStyle.FixedSingle;
			label.TextAlign = ContentAlignment.MiddleCenter;
			m_Form.Controls.Add(label);
			if (owner != null && owner.Visible)
			{
				m_Form.StartPosition = FormStartPosition.Manual;
				Rectangle b = owner.Bounds;
				m_Form.Location = new Point(b.Left + (b.Width - 300) / 2, b.Top + (b.Height - 60) / 2);
				m_Form.Show(owner);
			}
			else
			{
				m_Form.StartPosition = FormStartPosition.CenterScreen;
				m_Form.Show();
			}
			m_Form.Refresh();
			lock (s_Open)
				s_Open.Add(m_Form);
		}

		public WaitForm(Command command)
		{
			m_Hidden = new List<Form>();
			lock (s_Open)
			{
				foreach (Form form in s_Open)
				{
					if (form.Visible)
					{
						form.Hide();
						m_Hidden.Add(form);
					}
				}
			}
		}

		public void Dispose()
		{
			if (m_Form != null)
			{
				lock (s_Open)
					s_Open.Remove(m_Form);
				m_Form.Close();
				m_Form.Dispose();
				m_Form = null;
			}
			if (m_Hidden != null)
			{
				foreach (Form form in m_Hidden)
				{
					if (!form.IsDisposed)
						form.Show();
				}
				m_Hidden = null;
			}
		}
	}

	#endregion

	#region How-to guides

	/// <summary>Adds "How to ..." items to a help menu; each shows its steps in a message box.</summary>
	public class HowToGuides
	{
		public HowToGuides()
		{
		}

		/// <summary>
		/// Adds the download, upgrade and initial-setup guides that are asked for. A menu item that
		/// had no sub-items keeps its own command as the first sub-item.
		/// </summary>
		public void InsertMenuItems(MenuItem menu, bool download, bool upgrade, bool setup)
		{
			if (menu.MenuItems.Count == 0)
			{
				MenuItem self = new MenuItem(menu.Text.Replace("&", "") + " Contents");
				self.Click += delegate { menu.PerformClick(); };
				menu.MenuItems.Add(self);
			}
			menu.MenuItems.Add("-");
			if (download)
				AddGuide(menu, "How to Download a Controller",
					"1. Select Device > Build.\n2. Select Device > Download > Download Wizard...\n3. Press Scan, check the items to download, and press Next.\n4. Read the caveats, press Next, then Start.");
			if (upgrade)
				AddGuide(menu, "How to Upgrade the Product Version",
					"1. Go offline.\n2. Select File > Upgrade.\n3. Choose the newer version and press Finish.\n4. Build and download the device.");
			if (setup)
				AddGuide(menu, "How to Set Up a New Controller",
					"1. Enter the network adapter addresses on the General tab.\n2. Select Device > Download > Controller Initial Setup...\n3. Choose the serial port the controller is connected to and press Finish.");
		}

		private static void AddGuide(MenuItem menu, string title, string steps)
		{
			MenuItem item = new MenuItem(title);
			item.Click += delegate { MessageBox.Show(steps, title, MessageBoxButtons.OK, MessageBoxIcon.Information); };
			menu.MenuItems.Add(item);
		}
	}

	#endregion
}

namespace QuataTro.UI.Dsp
{
	/// <summary>Asks for the user id that change-history entries are recorded under.</summary>
	public class UserIdDialog : Form
	{
		private TextBox m_UserId;

		public UserIdDialog()
		{
			Text = "User Id";
			ClientSize = new Size(320, 110);
			QuataTro.Util.DialogButtons.AddLabel(this, "Enter your user id:", 12);
			m_UserId = new TextBox();
			m_UserId.SetBounds(12, 36, 296, 20);
			Controls.Add(m_UserId);
			QuataTro.Util.DialogButtons.AddOkCancel(this, true);
		}

		public string UserId
		{
			get { return m_UserId.Text; }
		}
	}
}
