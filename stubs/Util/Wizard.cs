// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QuataTro.Util
{
	/// <summary>
	/// A wizard dialog: a title, the page area and Help, Back, Next/Finish and Cancel. Pages run in
	/// the order added unless a page names the next one.
	/// </summary>
	public class Wizard : Form
	{
		#region Fields

		protected Button m_FinishButton;
		protected Label labelTitle;
		protected HelpProvider WizardHelpProvider;

		private Button m_NextButton;
		private Button m_BackButton;
		private Button m_CancelButton;
		private Button m_HelpButton;
		private Panel m_PagePanel;
		private Panel m_ButtonPanel;
		private List<WizardPage> m_Pages = new List<WizardPage>();
		private Stack<WizardPage> m_History = new Stack<WizardPage>();
		private WizardPage m_Current;
		private bool m_CancelDone;

		#endregion

		#region Construction

		public Wizard()
		{
			m_PagePanel = new Panel();
			m_PagePanel.Dock = DockStyle.Fill;

			labelTitle = new Label();
			labelTitle.Dock = DockStyle.Top;
			labelTitle.Height = 24;
			labelTitle.Font = new Font(Font, FontStyle.Bold);
			labelTitle.TextAlign = ContentAlignment.MiddleLeft;
			labelTitle.Name = "labelTitle";

			m_ButtonPanel = new Panel();
			m_ButtonPanel.Dock = DockStyle.Bottom;
			m_ButtonPanel.Size = new Size(498, 48);

			m_HelpButton = MakeButton("&Help", 8, AnchorStyles.Top | AnchorStyles.Left);
			m_BackButton = MakeButton("< &Back", 248, AnchorStyles.Top | AnchorStyles.Right);
			m_NextButton = MakeButton("&Next >", 329, AnchorStyles.Top | AnchorStyles.Right);
			m_FinishButton = MakeButton("&Finish", 329, AnchorStyles.Top | AnchorStyles.Right);
			m_FinishButton.Name = "buttonFinish";
			m_FinishButton.Visible = false;
			m_CancelButton = MakeButton("Cancel", 413, AnchorStyles.Top | AnchorStyles.Right);

			m_HelpButton.Click += new EventHandler(OnHelpClick);
			m_BackButton.Click += new EventHandler(OnBackClick);
			m_NextButton.Click += new EventHandler(OnNextClick);
			m_FinishButton.Click += new EventHandler(OnFinishClick);
			m_CancelButton.Click += new EventHandler(OnCancelClick);

			WizardHelpProvider = new HelpProvider();

			ClientSize = new Size(498, 405);
			Controls.Add(m_PagePanel);
			Controls.Add(labelTitle);
			Controls.Add(m_ButtonPanel);
			CancelButton = m_CancelButton;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
		}

		private Button MakeButton(string text, int x, AnchorStyles anchor)
		{
			Button button = new Button();
			button.Text = text;
			button.Location = new Point(x, 12);
			button.Size = new Size(75, 23);
			button.Anchor = anchor;
			m_ButtonPanel.Controls.Add(button);
			return button;
		}

		#endregion

		#region Buttons and pages

		/// <summary>The Finish button on the last page, else the Next button.</summary>
		public Button NextOrFinishButton
		{
			get { return m_Current != null && IsLastPage(m_Current) ? m_FinishButton : m_NextButton; }
		}

		public Button BackButton
		{
			get { return m_BackButton; }
		}

		public Button ButtonCancel
		{
			get { return m_CancelButton; }
		}

		protected void AddPage(WizardPage page)
		{
			if (page.m_Wizard == null)
				page.m_Wizard = this;
			page.Visible = false;
			// A page keeps its designed size: its controls are laid out (and anchored) for it.
			page.Location = Point.Empty;
			m_Pages.Add(page);
			m_PagePanel.Controls.Add(page);
		}

		/// <summary>The page at the 1-based position <paramref name="index"/>.</summary>
		protected WizardPage GetPage(int index)
		{
			return m_Pages[index - 1];
		}

		/// <summary>Shows the title of <paramref name="page"/> when it is the current one.</summary>
		internal void UpdateTitle(WizardPage page)
		{
			if (page == m_Current)
				labelTitle.Text = page.Title;
		}

		private bool IsLastPage(WizardPage page)
		{
			return page == m_Pages[m_Pages.Count - 1] || page.NextPage == -1;
		}

		private void EnterPage(WizardPage page, bool next)
		{
			if (m_Current != null)
				m_Current.Visible = false;
			m_Current = page;
			page.Visible = true;
			labelTitle.Text = page.Title;

			bool last = IsLastPage(page);
			// Finish takes Next's place (layout does not move the hidden one when the form is resized).
			m_FinishButton.Bounds = m_NextButton.Bounds;
			m_FinishButton.Visible = last;
			m_NextButton.Visible = !last;
			NextOrFinishButton.Enabled = true;
			m_BackButton.Enabled = m_History.Count > 0 && page.EnableBackButton;
			m_CancelButton.Enabled = page.EnableCancelButton;

			page.DoDataExchange(false);
			page.OnEntered(next);

			// A page whose Validator reports invalid fields (for example an empty required name)
			// starts with Next disabled; the page enables it again from its own TextChanged handler.
			if (page.HasInvalidFields)
				NextOrFinishButton.Enabled = false;
		}

		#endregion

		#region Overridables

		protected virtual bool OnFinish()
		{
			return true;
		}

		protected virtual void OnCancel()
		{
		}

		protected virtual bool OnHelp()
		{
			if (String.IsNullOrEmpty(WizardHelpProvider.HelpNamespace))
				MessageBox.Show(this, "No help is available for this page.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			return true;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (m_Current == null && m_Pages.Count > 0)
				EnterPage(m_Pages[0], true);
		}

		#endregion

		#region Button handlers

		private void OnNextClick(object sender, EventArgs e)
		{
			WizardPage page = m_Current;
			if (page == null || !page.DoDataExchange(true) || !page.OnNextPage())
				return;

			WizardPage target = null;
			string name = page.NextPageName;
			if (!String.IsNullOrEmpty(name))
				target = m_Pages.Find(delegate(WizardPage p) { return p.Name == name; });
			else if (m_Pages.IndexOf(page) + 1 < m_Pages.Count)
				target = m_Pages[m_Pages.IndexOf(page) + 1];
			if (target == null)
				return;

			m_History.Push(page);
			EnterPage(target, true);
		}

		private void OnBackClick(object sender, EventArgs e)
		{
			if (m_Current == null || m_History.Count == 0)
				return;
			m_Current.OnPrevPage();
			EnterPage(m_History.Pop(), false);
		}

		private void OnFinishClick(object sender, EventArgs e)
		{
			WizardPage page = m_Current;
			if (page == null || !page.DoDataExchange(true) || !page.OnFinish() || !OnFinish())
				return;
			DialogResult = DialogResult.OK;
			Close();
		}

		private void OnCancelClick(object sender, EventArgs e)
		{
			m_CancelDone = true;
			OnCancel();
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>Closing the wizard any other way than Finish (title bar, Close()) cancels it too.</summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			if (DialogResult != DialogResult.OK && !m_CancelDone)
			{
				m_CancelDone = true;
				OnCancel();
			}
			base.OnFormClosed(e);
		}

		private void OnHelpClick(object sender, EventArgs e)
		{
			OnHelp();
		}

		#endregion
	}

	/// <summary>One page of a <see cref="Wizard"/>; the virtual members steer the wizard.</summary>
	public class WizardPage : UserControl
	{
		protected internal Wizard m_Wizard;
		private string m_Title = "";
		private List<Validator> m_Validators = new List<Validator>();

		public WizardPage()
		{
		}

		public WizardPage(Wizard wizard)
		{
			m_Wizard = wizard;
		}

		public string Title
		{
			get { return m_Title; }
			set
			{
				m_Title = value ?? "";
				if (m_Wizard != null)
					m_Wizard.UpdateTitle(this);
			}
		}

		public virtual bool DoDataExchange(bool saveAndValidate)
		{
			return true;
		}

		public virtual void OnPrevPage()
		{
		}

		public virtual void OnEntered(bool next)
		{
		}

		public virtual bool OnFinish()
		{
			return true;
		}

		public virtual bool OnNextPage()
		{
			return true;
		}

		public virtual string NextPageName
		{
			get { return null; }
		}

		public virtual int NextPage
		{
			get { return 0; }
		}

		public virtual bool EnableBackButton
		{
			get { return true; }
		}

		public virtual bool EnableCancelButton
		{
			get { return true; }
		}

		/// <summary>Called by a Validator whose controls were placed on this page.</summary>
		internal void AddValidator(Validator validator)
		{
			if (!m_Validators.Contains(validator))
				m_Validators.Add(validator);
		}

		/// <summary>True when a Validator of this page reports invalid fields.</summary>
		internal bool HasInvalidFields
		{
			get
			{
				foreach (Validator validator in m_Validators)
				{
					if (validator.InvalidCount > 0)
						return true;
				}
				return false;
			}
		}
	}

	/// <summary>
	/// Checks registered controls: a required control must not be empty, and for String fields a
	/// numeric min/max limits the text length. Errors are shown through the ErrorProvider as the
	/// text changes. When a control is placed on a WizardPage the validator registers with it, so
	/// the wizard keeps Next disabled while the page is invalid.
	/// </summary>
	public class Validator : Component
	{
		public enum ValidatorType
		{
			String
		}

		private class Entry
		{
			public bool Required;
			public string MinValue = "";
			public string MaxValue = "";
			public ValidatorType Type = ValidatorType.String;
		}

		private Dictionary<Control, Entry> m_Entries = new Dictionary<Control, Entry>();
		private bool m_Enabled = true;
		private bool m_ValidateAllOnly;
		private ErrorProvider m_ErrorProvider;

		public Validator()
		{
		}

		#region Registration

		public void SetRequired(Control control, bool required)
		{
			GetEntry(control).Required = required;
		}

		public void SetMinValue(Control control, string value)
		{
			GetEntry(control).MinValue = value ?? "";
		}

		public void SetMaxValue(Control control, string value)
		{
			GetEntry(control).MaxValue = value ?? "";
		}

		public void SetValidatorType(Control control, ValidatorType type)
		{
			GetEntry(control).Type = type;
		}

		private Entry GetEntry(Control control)
		{
			Entry entry;
			if (!m_Entries.TryGetValue(control, out entry))
			{
				entry = new Entry();
				m_Entries.Add(control, entry);
				control.TextChanged += new EventHandler(OnControlTextChanged);
				control.ParentChanged += new EventHandler(OnControlParentChanged);
			}
			return entry;
		}

		#endregion

		#region Settings

		public bool Enabled
		{
			set { m_Enabled = value; }
		}

		public ErrorProvider ErrorProvider
		{
			set { m_ErrorProvider = value; }
		}

		/// <summary>When true, errors are not shown while typing.</summary>
		public bool ValidateAllOnly
		{
			set { m_ValidateAllOnly = value; }
		}

		/// <summary>Kept for the designer code; every registered control is checked.</summary>
		public bool ValidateArray
		{
			set { }
		}

		#endregion

		#region Validation

		/// <summary>The number of registered controls whose text is invalid.</summary>
		public int InvalidCount
		{
			get
			{
				if (!m_Enabled)
					return 0;
				int count = 0;
				foreach (KeyValuePair<Control, Entry> pair in m_Entries)
				{
					if (ErrorText(pair.Key, pair.Value) != null)
						count++;
				}
				return count;
			}
		}

		private static string ErrorText(Control control, Entry entry)
		{
			string text = control.Text ?? "";
			if (entry.Required && text.Trim().Length == 0)
				return "A value is required.";
			int limit;
			if (entry.Type == ValidatorType.String && int.TryParse(entry.MinValue, out limit) && text.Length < limit)
				return String.Format("At least {0} characters are required.", limit);
			if (entry.Type == ValidatorType.String && int.TryParse(entry.MaxValue, out limit) && text.Length > limit)
				return String.Format("At most {0} characters are allowed.", limit);
			return null;
		}

		private void OnControlTextChanged(object sender, EventArgs e)
		{
			Control control = (Control)sender;
			if (m_ErrorProvider != null && !m_ValidateAllOnly)
				m_ErrorProvider.SetError(control, m_Enabled ? ErrorText(control, m_Entries[control]) ?? "" : "");
		}

		private void OnControlParentChanged(object sender, EventArgs e)
		{
			Control parent = ((Control)sender).Parent;
			while (parent != null && !(parent is WizardPage))
				parent = parent.Parent;
			if (parent != null)
				((WizardPage)parent).AddValidator(this);
		}

		#endregion
	}
}
