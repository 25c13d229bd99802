// Plain stand-in for the host program that loads the LS2100 plug-in.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace QuataTro.Util
{
	/// <summary>
	/// A progress bar drawn with a gradient, optional border and progress text. Updates from other
	/// threads are posted to the control's thread. An empty colour (the designer's "not set") keeps the default.
	/// </summary>
	public class ProgressBarEx : Control
	{
		#region Fields

		private int m_Minimum;
		private int m_Maximum = 100;
		private int m_Value;
		private int m_Step = 1;
		private bool m_ShowProgressText = true;
		private bool m_EnableBorder3D;
		private Border3DStyle m_Border3D = Border3DStyle.Flat;
		private Color m_BorderColor = SystemColors.ControlDark;
		private Color m_BackgroundColor = SystemColors.Window;
		private Color m_StartColor = Color.SteelBlue;
		private Color m_MiddleColor = Color.LightSteelBlue;
		private Color m_EndColor = Color.SteelBlue;
		private Color m_TextColor = Color.Black;
		private Color m_TextHighlightColor = Color.White;
		private string m_LabelText = "";
		private Label m_ProgressTextLabel;

		#endregion

		public ProgressBarEx()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
			Size = new Size(200, 20);
		}

		#region Appearance

		public Color BackgroundColor
		{
			set { m_BackgroundColor = value; Invalidate(); }
		}

		public Border3DStyle Border3D
		{
			set { m_Border3D = value; Invalidate(); }
		}

		public Color BorderColor
		{
			set { m_BorderColor = value; Invalidate(); }
		}

		public bool EnableBorder3D
		{
			set { m_EnableBorder3D = value; Invalidate(); }
		}

		/// <summary>The bar colour when no gradient colours are set.</summary>
		public Color ForegroundColor
		{
			set { m_StartColor = m_MiddleColor = m_EndColor = value; Invalidate(); }
		}

		public Color GradientEndColor
		{
			set { if (!value.IsEmpty) m_EndColor = value; Invalidate(); }
		}

		public Color GradientMiddleColor
		{
			set { if (!value.IsEmpty) m_MiddleColor = value; Invalidate(); }
		}

		public Color GradientStartColor
		{
			set { if (!value.IsEmpty) m_StartColor = value; Invalidate(); }
		}

		/// <summary>Text shown in front of the percentage.</summary>
		public string LabelText
		{
			set { m_LabelText = value ?? ""; RunOnUiThread(UpdateText); }
		}

		public Color ProgressTextColor
		{
			set { if (!value.IsEmpty) m_TextColor = value; Invalidate(); }
		}

		public Color ProgressTextHiglightColor
		{
			set { if (!value.IsEmpty) m_TextHighlightColor = value; Invalidate(); }
		}

		public bool ShowProgressText
		{
			set { m_ShowProgressText = value; Invalidate(); }
		}

		/// <summary>Kept for the designer code; the bar is always drawn smooth.</summary>
		public bool Smooth
		{
			set { }
		}

		/// <summary>A label that also shows the progress text.</summary>
		public Label ProgressTextLabel
		{
			set { m_ProgressTextLabel = value; RunOnUiThread(UpdateText); }
		}

		#endregion

		#region Progress

		public int Step
		{
			set { m_Step = value; }
		}

		public int Value
		{
			set { int v = value; RunOnUiThread(delegate { m_Value = Clamp(v); UpdateText(); }); }
		}

		public int Maximum
		{
			get { return m_Maximum; }
		}

		public void SetRange(int min, int max, int value)
		{
			RunOnUiThread(delegate
			{
				m_Minimum = min;
				m_Maximum = Math.Max(min, max);
				m_Value = Clamp(value);
				UpdateText();
			});
		}

		public void PerformStep()
		{
			RunOnUiThread(delegate { m_Value = Clamp(m_Value + m_Step); UpdateText(); });
		}

		private int Clamp(int value)
		{
			return Math.Max(m_Minimum, Math.Min(m_Maximum, value));
		}

		private string ProgressText
		{
			get
			{
				int range = m_Maximum - m_Minimum;
				int percent = range <= 0 ? 0 : (int)((long)(m_Value - m_Minimum) * 100 / range);
				return (m_LabelText.Length > 0 ? m_LabelText + " " : "") + percent + "%";
			}
		}

		private void UpdateText()
		{
			if (m_ProgressTextLabel != null)
				m_ProgressTextLabel.Text = ProgressText;
			Invalidate();
		}

		/// <summary>Runs the update now, or posts it when called from another thread.</summary>
		private void RunOnUiThread(MethodInvoker update)
		{
			if (InvokeRequired)
			{
				try { BeginInvoke(update); }
				catch (InvalidOperationException) { }
			}
			else
				update();
		}

		#endregion

		#region Painting

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			Rectangle bounds = ClientRectangle;
			using (SolidBrush back = new SolidBrush(m_BackgroundColor))
				g.FillRectangle(back, bounds);

			int range = m_Maximum - m_Minimum;
			int width = range <= 0 ? 0 : (int)((long)(bounds.Width - 2) * (m_Value - m_Minimum) / range);
			Rectangle bar = new Rectangle(1, 1, width, Math.Max(1, bounds.Height - 2));
			if (width > 0 && bounds.Height > 2)
			{
				using (LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(0, 0, bounds.Width, bounds.Height), m_StartColor, m_EndColor, LinearGradientMode.Horizontal))
				{
					ColorBlend blend = new ColorBlend(3);
					blend.Colors = new Color[] { m_StartColor, m_MiddleColor, m_EndColor };
					blend.Positions = new float[] { 0f, 0.5f, 1f };
					brush.InterpolationColors = blend;
					g.FillRectangle(brush, bar);
				}
			}

			if (m_ShowProgressText)
			{
				StringFormat format = new StringFormat();
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Center;
				using (SolidBrush text = new SolidBrush(width > bounds.Width / 2 ? m_TextHighlightColor : m_TextColor))
					g.DrawString(ProgressText, Font, text, bounds, format);
			}

			if (m_EnableBorder3D)
				ControlPaint.DrawBorder3D(g, bounds, m_Border3D);
			else
				ControlPaint.DrawBorder(g, bounds, m_BorderColor, ButtonBorderStyle.Solid);
		}

		#endregion
	}

	/// <summary>
	/// A small modeless progress window, shown when it is created and closed by the caller.
	/// </summary>
	public class ProgressDialog : Form
	{
		private ProgressBarEx m_MainBar;
		private ProgressBarEx m_SubBar;
		private Label m_MainLabel;
		private Label m_SubLabel;

		public ProgressDialog(IWin32Window owner, string title, ProgressDialogFlags flags)
		{
			Text = title;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 130);

			m_MainLabel = new Label();
			m_MainLabel.SetBounds(12, 8, 336, 16);
			m_MainBar = new ProgressBarEx();
			m_MainBar.SetBounds(12, 26, 336, 20);
			m_SubLabel = new Label();
			m_SubLabel.SetBounds(12, 52, 336, 16);
			m_SubBar = new ProgressBarEx();
			m_SubBar.SetBounds(12, 70, 336, 16);
			Controls.AddRange(new Control[] { m_MainLabel, m_MainBar, m_SubLabel, m_SubBar });

			if ((flags & ProgressDialogFlags.CancelBtn) == ProgressDialogFlags.CancelBtn)
			{
				Button cancel = new Button();
				cancel.Text = "Cancel";
				cancel.SetBounds(273, 96, 75, 23);
				cancel.DialogResult = DialogResult.Cancel;
				cancel.Click += delegate { Close(); };
				Controls.Add(cancel);
				CancelButton = cancel;
			}

			Form ownerForm = owner as Form;
			if (ownerForm != null)
				Show(ownerForm);
			else
				Show();
			Refresh();
		}

		/// <summary>
		/// Main bar min, max and step; secondary bar min, max and step; then the two label texts.
		/// </summary>
		public void SetMinMaxStepValues(int mainMin, int mainMax, int mainStep, int subMin, int subMax, int subStep, string mainText, string subText)
		{
			m_MainBar.SetRange(mainMin, mainMax, mainMin);
			m_MainBar.Step = mainStep;
			m_SubBar.SetRange(subMin, subMax, subMin);
			m_SubBar.Step = subStep;
			m_MainLabel.Text = mainText;
			m_SubLabel.Text = subText;
			Refresh();
		}

		public ProgressBarEx MainProgressBar
		{
			get { return m_MainBar; }
		}
	}
}
