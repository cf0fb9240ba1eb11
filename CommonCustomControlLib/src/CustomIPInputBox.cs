/*
 * Hosts an IPTextBox inside a Panel and paints a stretchable frame behind it from three sprite
 * strips (left, centre and right), each cut into four equal state columns. UpdateBackgroundImage
 * composes the frame once into the cached _ControlImage, and OnPaint only copies that bitmap.
 * Mouse handlers record the hover or press state in _State, while resizing, showing, enabling and
 * the two image and colour setters trigger a rebuild. Nothing is composed until the first paint
 * has run.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;


namespace CommonCustomControlLib
{
	#region CIPTextBox
	public partial class CustomIPInputBox : Panel
	{
		#region NewDelegate
		public event EventHandler TextChanged;
		#endregion

		#region Private Declaration
		/// <summary>
		/// Left, centre and right strips sit in slots 0 to 2, and a fourth slot is optional.
		/// Dispose disposes every image held here, so the control owns the images once they are
		/// assigned.
		/// </summary>
		private Image[] _BackgroundImageSet;
		private Color[] _ForeColorSet;

		private IPTextBox txtIpBox;

		/// <summary>
		/// Sprite column and text colour index: 0 after the pointer leaves, 1 on enter or button
		/// release, and 2 while pressed. Column 3 is used only when the control is disabled.
		/// </summary>
		private int _State;

		/// <summary>
		/// Stays false until the first OnPaint, so setters called before then skip building the
		/// bitmap.
		/// </summary>
		private bool _StartPaint = false;

		private Image _ControlImage;

		#endregion

		#region Public Declaration
		public CustomIPInputBox()
		{
			InitializeComponent();

			txtIpBox.Name = "txtIpBox";
		}

		#endregion

		#region Properties
		public Image[] BackgroundImageSet
		{
			set
			{
				_BackgroundImageSet = value;
				UpdateBackgroundImage();
			}
			get
			{
				return _BackgroundImageSet;
			}
		}
		public Color[] ForeColorSet
		{
			set
			{
				_ForeColorSet = value;
				UpdateBackgroundImage();
			}
			get
			{
				return _ForeColorSet;
			}
		}

		public override System.Drawing.Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				base.Font = value;
				txtIpBox.Font = value;
			}
		}
		/// <summary>
		/// Reads and writes go straight to the inner box, so the panel keeps no text of its own.
		/// </summary>
		public override string Text
		{
			get
			{
				return txtIpBox.Text;
			}
			set
			{
				txtIpBox.Text = value;
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Re-raises the inner box's change with the panel as sender, so handlers see this control
		/// rather than the IPTextBox.
		/// </summary>
		private void txtIpBox_TextChanged(object sender, EventArgs e)
		{
			if (this.TextChanged != null)
				this.TextChanged(this, EventArgs.Empty);
		}
		#endregion

		#region Public Functions

		#endregion

		#region Private Functions
		/// <summary>
		/// The first paint only turns composing on and builds the bitmap. The Invalidate inside
		/// UpdateBackgroundImage then queues the paint that actually draws it.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (!_StartPaint)
			{
				_StartPaint = true;
				UpdateBackgroundImage();
				return;
			}

			this.OnPaintBackground(e);
			if (_ControlImage != null)
				e.Graphics.DrawImage(_ControlImage, 0, 0);
		}

		private void UpdateBackgroundImage()
		{
			if (_StartPaint && _BackgroundImageSet != null)
			{
				if (_ControlImage != null)
					_ControlImage.Dispose();
				// Width and Height must be above zero here, because Bitmap rejects an empty size.
				_ControlImage = new Bitmap(Width, Height);
				Graphics _gpControl = Graphics.FromImage(_ControlImage);
				if (_BackgroundImageSet[0] != null && _BackgroundImageSet[1] != null && _BackgroundImageSet[2] != null)
				{
					// Each strip holds four state columns side by side, so one column is a quarter
					// of the strip's width. For example, a 16-pixel-wide left strip in state 2
					// gives a column 4 wide that starts at source x 8.
					int iLeftWidth = _BackgroundImageSet[0].Width / 4;
					int iMidWidth = _BackgroundImageSet[1].Width / 4;
					int iRightWidth = _BackgroundImageSet[2].Width / 4;
					// The bottom-edge rows of all three strips are read using the left strip's
					// height.
					int iSrcBtmBgnY = _BackgroundImageSet[0].Height;

					// A disabled control uses column 3 whatever the mouse state.
					int iUsedState = (Enabled) ? _State : 3;

					// Each part copies the top three rows unchanged, stretches the single source
					// row 3 over the middle, and copies the bottom three rows. On an 18 px high
					// control, the stretched band runs from y 3 to y 15.
					CustomControlLib.DrawImage(_gpControl, _BackgroundImageSet[0], 0, 0, iLeftWidth, 3, (iLeftWidth * iUsedState), 0, iLeftWidth, 3);
					CustomControlLib.DrawImage(_gpControl, _BackgroundImageSet[0], 0, 3, iLeftWidth, _ControlImage.Height - 6, (iLeftWidth * iUsedState), 3, iLeftWidth, 1);
					CustomControlLib.DrawImage(_gpControl, _BackgroundImageSet[0], 0, _ControlImage.Height - 3, iLeftWidth, 3, (iLeftWidth * iUsedState), iSrcBtmBgnY - 3, iLeftWidth, 3);

					// The centre strip fills the width the caps leave, for example 128 − 4 − 4 =
					// 120 px.
					CustomControlLib.DrawImage(_gpControl, _BackgroundImageSet[1], iLeftWidth, 0, _ControlImage.Width - iLeftWidth - iRightWidth, 3, (iMidWidth * iUsedState), 0, iMidWidth, 3);
					CustomControlLib.DrawImage(_gpControl, _BackgroundImageSet[1], iLeftWidth, 3, _ControlImage.Width - iLeftWidth - iRightWidth, _ControlImage.Height - 6, (iMidWidth * iUsedState), 3, iMidWidth, 1);
					CustomControlLib.DrawImage(_gpControl, _BackgroundImageSet[1], iLeftWidth, _ControlImage.Height - 3, _ControlImage.Width - iLeftWidth - iRightWidth, 3, (iMidWidth * iUsedState), iSrcBtmBgnY - 3, iMidWidth, 3);

					CustomControlLib.DrawImage(_gpControl, _BackgroundImageSet[2], _ControlImage.Width - iRightWidth, 0, iRightWidth, 3, (iRightWidth * iUsedState), 0, iRightWidth, 3);
					CustomControlLib.DrawImage(_gpControl, _BackgroundImageSet[2], _ControlImage.Width - iRightWidth, 3, iRightWidth, _ControlImage.Height - 6, (iRightWidth * iUsedState), 3, iRightWidth, 1);
					CustomControlLib.DrawImage(_gpControl, _BackgroundImageSet[2], _ControlImage.Width - iRightWidth, _ControlImage.Height - 3, iRightWidth, 3, (iRightWidth * iUsedState), iSrcBtmBgnY - 3, iRightWidth, 3);

					CustomControlLib.DrawImage(_gpControl, _BackgroundImageSet[0], 0, 0, iLeftWidth, 3, (iLeftWidth * iUsedState), 0, iLeftWidth, 3);
					CustomControlLib.DrawImage(_gpControl, _BackgroundImageSet[0], 0, 3, iLeftWidth, _ControlImage.Height - 6, (iLeftWidth * iUsedState), 3, iLeftWidth, 1);
					CustomControlLib.DrawImage(_gpControl, _BackgroundImageSet[0], 0, _ControlImage.Height - 3, iLeftWidth, 3, (iLeftWidth * iUsedState), iSrcBtmBgnY - 3, iLeftWidth, 3);

					CustomControlLib.DrawImage(_gpControl, _BackgroundImageSet[1], iLeftWidth, 0, _ControlImage.Width - iLeftWidth - iRightWidth, 3, (iMidWidth * iUsedState), 0, iMidWidth, 3);
					CustomControlLib.DrawImage(_gpControl, _BackgroundImageSet[1], iLeftWidth, 3, _ControlImage.Width - iLeftWidth - iRightWidth, _ControlImage.Height - 6, (iMidWidth * iUsedState), 3, iMidWidth, 1);
					CustomControlLib.DrawImage(_gpControl, _BackgroundImageSet[1], iLeftWidth, _ControlImage.Height - 3, _ControlImage.Width - iLeftWidth - iRightWidth, 3, (iMidWidth * iUsedState), iSrcBtmBgnY - 3, iMidWidth, 3);

					CustomControlLib.DrawImage(_gpControl, _BackgroundImageSet[2], _ControlImage.Width - iRightWidth, 0, iRightWidth, 3, (iRightWidth * iUsedState), 0, iRightWidth, 3);
					CustomControlLib.DrawImage(_gpControl, _BackgroundImageSet[2], _ControlImage.Width - iRightWidth, 3, iRightWidth, _ControlImage.Height - 6, (iRightWidth * iUsedState), 3, iRightWidth, 1);
					CustomControlLib.DrawImage(_gpControl, _BackgroundImageSet[2], _ControlImage.Width - iRightWidth, _ControlImage.Height - 3, iRightWidth, 3, (iRightWidth * iUsedState), iSrcBtmBgnY - 3, iRightWidth, 3);
				}
				if (_ForeColorSet != null)
				{
					Color cBlueFore = _ForeColorSet[0];
					Color cSilverFore = _ForeColorSet[1];
					Color cOrangeFore = _ForeColorSet[2];
					Color cBlackFore = _ForeColorSet[3];
					// An unset ForeColorSet leaves the text colour as it is; a set one needs four
					// entries. Text colour follows _State, not the disabled frame.
					txtIpBox.ForeColor = _ForeColorSet[_State];
				}
				Invalidate();
				_gpControl.Dispose();
			}
		}

		/// <summary>
		/// SizeChanged skips resizes made while the control is hidden, so showing it replays the
		/// layout.
		/// </summary>
		private void CustomIPInputBox_VisibleChanged(object sender, EventArgs e)
		{
			if (this.Visible == true)
				this.CustomIPInputBox_SizeChanged(this, EventArgs.Empty);
		}

		private void CustomIPInputBox_SizeChanged(object sender, EventArgs e)
		{
			if (this.Visible == true)
			{
				// Insets the inner box 3 px on each side and centres it on the font height. An 18
				// px high control with a 12 px font puts it at y 3.
				txtIpBox.SetBounds(3, (this.Height - Font.Height) / 2, this.Width - 6, 14);
				UpdateBackgroundImage();
			}
		}

		/// <summary>
		/// These handlers are wired to both the panel and the inner box and only record the state.
		/// The frame shows the new state at the next rebuild, such as a resize or an Enabled
		/// change.
		/// </summary>
		private void CustomIPInputBox_MouseDown(object sender, MouseEventArgs e)
		{
			if (_State != 2)
			{
				_State = 2;
			}
		}

		private void CustomIPInputBox_MouseUp(object sender, MouseEventArgs e)
		{
			if (_State != 1)
			{
				_State = 1;
			}
		}

		private void CustomIPInputBox_MouseEnter(object sender, EventArgs e)
		{
			if (_State != 1)
			{
				_State = 1;
			}
		}

		private void CustomIPInputBox_MouseLeave(object sender, EventArgs e)
		{
			if (_State != 0)
			{
				_State = 0;
			}
		}

		/// <summary>
		/// A click on the frame around the box moves focus into the IP entry.
		/// </summary>
		private void CustomIPInputBox_Click(object sender, EventArgs e)
		{
			txtIpBox.Focus();
		}

		/// <summary>
		/// Rebuilds the frame so it switches to or from the disabled column 3.
		/// </summary>
		private void CustomIPInputBox_EnabledChanged(object sender, EventArgs e)
		{
			UpdateBackgroundImage();
		}
        #endregion
    }
	#endregion
}
