// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using QuataTro.Automation;
using QuataTro.DocumentView;

namespace QuataTro.Util
{
	#region ListViewEx

	/// <summary>A ListView that tells which column of a row was clicked.</summary>
	public class ListViewEx : ListView
	{
		public ListViewEx()
		{
		}

		public bool AllowReorder
		{
			set { AllowColumnReorder = value; }
		}

		public bool NeedsEraseBackground
		{
			set { DoubleBuffered = !value; }
		}

		/// <summary>The index of the sub-item (column) of item under x, or -1.</summary>
		public int GetClickedSubitem(ListViewItem item, int x, int y)
		{
			int left = item.Bounds.Left;
			for (int i = 0; i < item.SubItems.Count && i < Columns.Count; i++)
			{
				int width = Columns[i].Width;
				if (x >= left && x < left + width)
					return i;
				left += width;
			}
			return -1;
		}
	}

	#endregion

	#region TreeViewEx

	/// <summary>
	/// A TreeView that navigates by locator: each segment's instance name selects the node whose
	/// Text, or whose Tag's Name, equals it. CurrentLocation is the selected node's path as a
	/// locator "Node:&lt;text&gt;/Node:&lt;text&gt;...".
	/// </summary>
	public class TreeViewEx : TreeView
	{
		public TreeViewEx()
		{
		}

		public bool CustomSort
		{
			set { Sorted = value; }
		}

		public IDocument Document { get; set; }

		public TreeNode LastExpanded { get; set; }

		/// <summary>Kept for the designer code; one node is selected at a time.</summary>
		public bool MultipleSelect
		{
			set { }
		}

		public bool NavigateTo(Locator loc, int level)
		{
			TreeNodeCollection scope = Nodes;
			TreeNode found = null;
			for (int i = level; i < loc.Count; i++)
			{
				TreeNode node = FindNode(scope, loc.IDInstanceName(i));
				if (node == null)
					break;
				found = node;
				scope = node.Nodes;
			}
			if (found == null)
				return false;
			SelectedNode = found;
			found.EnsureVisible();
			return true;
		}

		public ILocatable CurrentLocation
		{
			get
			{
				if (SelectedNode == null)
					return null;
				StringBuilder text = new StringBuilder();
				for (TreeNode node = SelectedNode; node != null; node = node.Parent)
					text.Insert(0, (node.Parent != null ? "/" : "") + "Node:" + node.Text);
				return new Locator(text.ToString());
			}
		}

		/// <summary>The first node (depth first) under scope that matches name.</summary>
		private static TreeNode FindNode(TreeNodeCollection scope, string name)
		{
			foreach (TreeNode node in scope)
			{
				if (node.Text == name || TagName(node.Tag) == name)
					return node;
			}
			foreach (TreeNode node in scope)
			{
				TreeNode child = FindNode(node.Nodes, name);
				if (child != null)
					return child;
			}
			return null;
		}

		private static string TagName(object tag)
		{
			if (tag == null)
				return null;
			ILS2100Device device = tag as ILS2100Device;
			if (device != null)
				return device.Name;
			PropertyDescriptor name = TypeDescriptor.GetProperties(tag)["Name"];
			return name != null ? name.GetValue(tag) as string : tag.ToString();
		}
	}

	public class TreeNodeEx : TreeNode
	{
		public TreeNodeEx(string text) : base(text)
		{
		}
	}

	#endregion

	#region Floating controls

	/// <summary>A captioned frame around one content control.</summary>
	public class FloatingControl : Control
	{
		private Label m_CaptionLabel;
		private Control m_Content;
		private FloatingControlContainer m_Host;
		private bool m_EqualSize = true;
		private Size m_IdealSize;

		public FloatingControl()
		{
			m_CaptionLabel = new Label();
			m_CaptionLabel.Dock = DockStyle.Top;
			m_CaptionLabel.Height = 18;
			m_CaptionLabel.BackColor = SystemColors.ActiveCaption;
			m_CaptionLabel.ForeColor = SystemColors.ActiveCaptionText;
			m_CaptionLabel.TextAlign = ContentAlignment.MiddleLeft;
			Controls.Add(m_CaptionLabel);
		}

		public string Caption
		{
			set { m_CaptionLabel.Text = value; }
		}

		/// <summary>True: shares the container's space equally; false: uses IdealSize.</summary>
		public bool EqualSize
		{
			internal get { return m_EqualSize; }
			set { m_EqualSize = value; }
		}

		/// <summary>The container; setting it adds this control to the container.</summary>
		public FloatingControlContainer Host
		{
			set
			{
				if (value != null && value != m_Host)
					value.Add(this, int.MaxValue);
				m_Host = value;
			}
		}

		internal void SetHost(FloatingControlContainer host)
		{
			m_Host = host;
		}

		public Size IdealSize
		{
			internal get { return m_IdealSize; }
			set { m_IdealSize = value; if (Parent != null) Parent.PerformLayout(); }
		}

		/// <summary>Kept for the designer code; the container sizes its controls.</summary>
		public bool Resizable
		{
			set { }
		}

		public void SetContent(Control content)
		{
			if (m_Content != null)
				Controls.Remove(m_Content);
			m_Content = content;
			if (content == null)
				return;
			content.Dock = DockStyle.Fill;
			Controls.Add(content);
			content.BringToFront();
		}
	}

	/// <summary>Stacks its floating controls vertically (or side by side).</summary>
	public class FloatingControlContainer : Control
	{
		private List<FloatingControl> m_Items = new List<FloatingControl>();
		private bool m_Vertical = true;

		public FloatingControlContainer()
		{
		}

		/// <summary>Kept for the designer code; the layout follows the container's own size.</summary>
		public bool TrackParentTab
		{
			set { }
		}

		public bool VerticalLayout
		{
			set { m_Vertical = value; PerformLayout(); }
		}

		public void Add(FloatingControl control, int index)
		{
			m_Items.Remove(control);
			m_Items.Insert(Math.Max(0, Math.Min(index, m_Items.Count)), control);
			control.SetHost(this);
			if (control.Parent != this)
				Controls.Add(control);
			PerformLayout();
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			if (m_Items.Count == 0)
				return;
			Rectangle area = ClientRectangle;
			int total = m_Vertical ? area.Height : area.Width;
			int fixedExtent = 0;
			int shared = 0;
			foreach (FloatingControl item in m_Items)
			{
				int ideal = m_Vertical ? item.IdealSize.Height : item.IdealSize.Width;
				if (!item.EqualSize && ideal > 0)
					fixedExtent += ideal;
				else
					shared++;
			}
			int each = shared == 0 ? 0 : Math.Max(0, total - fixedExtent) / shared;
			int pos = 0;
			foreach (FloatingControl item in m_Items)
			{
				int ideal = m_Vertical ? item.IdealSize.Height : item.IdealSize.Width;
				int extent = !item.EqualSize && ideal > 0 ? ideal : each;
				if (m_Vertical)
					item.SetBounds(area.Left, area.Top + pos, area.Width, extent);
				else
					item.SetBounds(area.Left + pos, area.Top, extent, area.Height);
				pos += extent;
			}
		}
	}

	#endregion

	#region SplitterEx

	/// <summary>A splitter drawn in its fill colour with a light and a dark edge.</summary>
	public class SplitterEx : Splitter
	{
		private Color m_Accent = SystemColors.ControlLightLight;
		private Color m_Shade = SystemColors.ControlDark;

		public SplitterEx()
		{
		}

		public Color AccentColor
		{
			set { m_Accent = value; Invalidate(); }
		}

		public Color FillColor
		{
			set { BackColor = value; }
		}

		public Color ShadeColor
		{
			set { m_Shade = value; Invalidate(); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle r = ClientRectangle;
			if (r.Width < 2 || r.Height < 2)
				return;
			using (Pen accent = new Pen(m_Accent))
			using (Pen shade = new Pen(m_Shade))
			{
				bool vertical = Dock == DockStyle.Left || Dock == DockStyle.Right;
				if (vertical)
				{
					e.Graphics.DrawLine(accent, r.Left, r.Top, r.Left, r.Bottom - 1);
					e.Graphics.DrawLine(shade, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
				}
				else
				{
					e.Graphics.DrawLine(accent, r.Left, r.Top, r.Right - 1, r.Top);
					e.Graphics.DrawLine(shade, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
				}
			}
		}
	}

	#endregion
}
