// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using QuataTro.DocumentView;

namespace QuataTro.Util
{
	/// <summary>
	/// A set of user options. Derived classes add the option properties and keep them in
	/// ToolboxGlobal.Values through Load and Save.
	/// </summary>
	public class OptionsData : IOptionsData
	{
		public OptionsData()
		{
		}

		public virtual IOptionsData Clone()
		{
			return (IOptionsData)MemberwiseClone();
		}

		/// <summary>The texts of the option names (key = property name) and of the page name (DisplayName).</summary>
		public virtual ResourceManager Resources
		{
			get { return null; }
		}

		public virtual void Copy(IOptionsData from)
		{
		}

		public virtual bool HasOptions
		{
			get { return false; }
		}

		public virtual void Load()
		{
		}

		public virtual void Save()
		{
		}

		/// <summary>The page name: the "DisplayName" resource text, else the type name.</summary>
		public string DisplayName
		{
			get
			{
				string text = PropGridDataObjectProxy.GetText(Resources, "DisplayName");
				return String.IsNullOrEmpty(text) ? GetType().Name : text;
			}
		}
	}

	/// <summary>
	/// One page per OptionsData: the list of pages on the left and a property grid on the right
	/// that edits a working copy. OK copies the working copies back and saves them.
	/// </summary>
	public class OptionsDialog : Form
	{
		private ListBox m_Pages;
		private PropertyGrid m_Grid;
		private List<OptionsData> m_Originals = new List<OptionsData>();
		private List<OptionsData> m_Copies = new List<OptionsData>();

		public OptionsDialog(IDocument document, object systemOptions, string pageName)
		{
			Text = "Options";
			ClientSize = new Size(560, 360);

			m_Pages = new ListBox();
			m_Pages.SetBounds(8, 8, 150, 306);
			m_Pages.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			m_Pages.SelectedIndexChanged += new EventHandler(OnPageSelected);
			m_Grid = new PropertyGrid();
			m_Grid.SetBounds(166, 8, 386, 306);
			m_Grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			m_Grid.ToolbarVisible = false;
			Controls.Add(m_Pages);
			Controls.Add(m_Grid);
			DialogButtons.AddOkCancel(this, true);
			((Button)AcceptButton).Click += new EventHandler(OnOk);

			IEnumerable options = systemOptions as IEnumerable;
			if (options != null)
			{
				foreach (object item in options)
				{
					OptionsData original = item as OptionsData;
					if (original == null || !original.HasOptions)
						continue;
					OptionsData copy = (OptionsData)original.Clone();
					m_Originals.Add(original);
					m_Copies.Add(copy);
					m_Pages.Items.Add(original.DisplayName);
				}
			}
			int index = m_Pages.Items.IndexOf(pageName);
			if (m_Pages.Items.Count > 0)
				m_Pages.SelectedIndex = index >= 0 ? index : 0;
		}

		private void OnPageSelected(object sender, EventArgs e)
		{
			int index = m_Pages.SelectedIndex;
			if (index < 0)
			{
				m_Grid.SelectedObject = null;
				return;
			}
			OptionsData copy = m_Copies[index];
			m_Grid.SelectedObject = PropGridDataObjectProxy.ForOptions(copy, m_Originals[index].Resources);
		}

		private void OnOk(object sender, EventArgs e)
		{
			for (int i = 0; i < m_Originals.Count; i++)
			{
				m_Originals[i].Copy(m_Copies[i]);
				m_Originals[i].Save();
			}
		}
	}
}
