// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuataTro.UI.Dsp
{
	#region KPKey

	/// <summary>A keypad key: paints a button face with ButtonText in ButtonFont on Color (or the
	/// first image of BitmapList when it has one). Clicking raises Click.</summary>
	public class KPKey : Control
	{
		private ImageList m_BitmapList;
		private Font m_ButtonFont;
		private string m_ButtonText = "";
		private Color m_Color = Color.SteelBlue;

		public KPKey()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
		}

		public ImageList BitmapList
		{
			get { return m_BitmapList; }
			set { m_BitmapList = value; Invalidate(); }
		}

		public Font ButtonFont
		{
			get { return m_ButtonFont ?? Font; }
			set { m_ButtonFont = value; Invalidate(); }
		}

		public string ButtonText
		{
			get { return m_ButtonText; }
			set { m_ButtonText = value ?? ""; Invalidate(); }
		}

		public Color Color
		{
			get { return m_Color; }
			set { m_Color = value; Invalidate(); }
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle face = new Rectangle(0, 0, Width - 1, Height - 1);
			if (m_BitmapList != null && m_BitmapList.Images.Count > 0) {
				e.Graphics.DrawImage(m_BitmapList.Images[0], face);
			} else {
				using (Brush brush = new SolidBrush(Enabled ? m_Color : Color.Gray)) {
					e.Graphics.FillRectangle(brush, face);
				}
				e.Graphics.DrawRectangle(Pens.Black, face);
			}
			TextRenderer.DrawText(e.Graphics, m_ButtonText, ButtonFont, face,
				Enabled ? Color.White : Color.LightGray,
				TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
		}
	}

	#endregion

	#region Bargraph

	/// <summary>A bar from MinValue to MaxValue filled up to Value; horizontal when wider than
	/// high, otherwise vertical. MinText and MaxText label the ends.</summary>
	public class Bargraph : Control
	{
		private double m_MinValue;
		private double m_MaxValue = 100;
		private double m_Value;
		private string m_MinText = "";
		private string m_MaxText = "";

		public Bargraph()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
		}

		public double MinValue
		{
			get { return m_MinValue; }
			set { m_MinValue = value; Invalidate(); }
		}

		public double MaxValue
		{
			get { return m_MaxValue; }
			set { m_MaxValue = value; Invalidate(); }
		}

		public double Value
		{
			get { return m_Value; }
			set { m_Value = value; Invalidate(); }
		}

		public string MinText
		{
			get { return m_MinText; }
			set { m_MinText = value ?? ""; Invalidate(); }
		}

		public string MaxText
		{
			get { return m_MaxText; }
			set { m_MaxText = value ?? ""; Invalidate(); }
		}

		/// <summary>The filled part of the bar, 0 to 1.</summary>
		public double Fraction
		{
			get {
				double range = m_MaxValue - m_MinValue;
				if (range <= 0) {
					return 0;
				}
				return Math.Max(0.0, Math.Min(1.0, (m_Value - m_MinValue) / range));
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			bool horizontal = Width >= Height;
			int textSize = horizontal ? Font.Height : 0;
			Rectangle bar = new Rectangle(0, 0, Width - 1, Height - 1 - textSize);
			if (horizontal) {
				int filled = (int)(bar.Width * Fraction);
				g.FillRectangle(Brushes.SeaGreen, bar.X, bar.Y, filled, bar.Height);
			} else {
				int filled = (int)(bar.Height * Fraction);
				g.FillRectangle(Brushes.SeaGreen, bar.X, bar.Bottom - filled, bar.Width, filled);
			}
			g.DrawRectangle(Pens.Black, bar);
			if (horizontal) {
				Rectangle text = new Rectangle(0, bar.Bottom, Width, textSize);
				TextRenderer.DrawText(g, m_MinText, Font, text, ForeColor, TextFormatFlags.Left);
				TextRenderer.DrawText(g, m_MaxText, Font, text, ForeColor, TextFormatFlags.Right);
			} else {
				TextRenderer.DrawText(g, m_MaxText, Font, bar, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.Top);
				TextRenderer.DrawText(g, m_MinText, Font, bar, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.Bottom);
			}
		}
	}

	#endregion

	#region KPReadout

	/// <summary>A readout: Description above, Value below.</summary>
	public class KPReadout : Control
	{
		private string m_Description = "";
		private string m_Value = "";

		public KPReadout()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
		}

		public string Description
		{
			get { return m_Description; }
			set { m_Description = value ?? ""; Invalidate(); }
		}

		public string Value
		{
			get { return m_Value; }
			set { m_Value = value ?? ""; Invalidate(); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle top = new Rectangle(0, 0, Width, Height / 2);
			Rectangle bottom = new Rectangle(0, Height / 2, Width, Height - Height / 2);
			TextRenderer.DrawText(e.Graphics, m_Description, Font, top, ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
			using (Font bold = new Font(Font, FontStyle.Bold)) {
				TextRenderer.DrawText(e.Graphics, m_Value, bold, bottom, ForeColor, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
			}
		}
	}

	#endregion

	#region KPIndicator

	/// <summary>A small lamp. Index selects the image of Images when there is one; without one,
	/// Index 0 paints the lamp off and a positive Index on. A negative Index paints nothing.</summary>
	public class KPIndicator : Control
	{
		private int m_Index;
		private ImageList m_Images;

		public KPIndicator()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
		}

		protected override Size DefaultSize
		{
			get { return new Size(16, 16); }
		}

		public int Index
		{
			get { return m_Index; }
			set { m_Index = value; Invalidate(); }
		}

		public ImageList Images
		{
			get { return m_Images; }
			set { m_Images = value; Invalidate(); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (m_Index < 0) {
				return;
			}
			if (m_Images != null && m_Index < m_Images.Images.Count) {
				e.Graphics.DrawImage(m_Images.Images[m_Index], 0, 0, Width, Height);
				return;
			}
			Rectangle lamp = new Rectangle(1, 1, Math.Max(1, Math.Min(Width, Height) - 3), Math.Max(1, Math.Min(Width, Height) - 3));
			e.Graphics.FillEllipse(m_Index > 0 ? Brushes.LimeGreen : Brushes.DarkGray, lamp);
			e.Graphics.DrawEllipse(Pens.Black, lamp);
		}
	}

	#endregion
}
