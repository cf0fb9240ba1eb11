/*
 * Draws a skinned vertical scroll bar from six sprite-strip images and turns mouse clicks, drags
 * and wheel turns into changes of an integer Value kept within Minimum..Maximum. Every change to
 * Value goes through the Value setter, which clamps it, raises a cancelable ValueChanging, stores
 * it, repaints and then raises ValueChanged. The thumb's position and size are recomputed on each
 * paint from Height, ThumbSizeRate and Value. While a drag is in progress, the mouse handlers
 * instead keep the thumb's pixel top in _MoveTop and OnPaint draws it there. The mouse handlers
 * also set state fields that pick which of four frames of each image is drawn.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using CommonLib;

namespace CommonCustomControlLib
{
[Designer(typeof(ScrollBarControlDesigner))]
	public class CustomVScrollBar2 : UserControl
	{
		bool _ScrollVisible = true;

		/// <summary>
		/// Thumb height as a fraction of the control height; 1.0 makes the thumb fill the whole
		/// track.
		/// </summary>
		float _ThumbSizeRate = 1.0f;

		int _Minimum;
		int _Maximum = 100;

		int _SmallChange = 1; //* Bigger than 0

		int _Value;

		Image _ThumbTopImage;
		Image _ThumbTopSpanImage;
		Image _ThumbBottomImage;
		Image _ThumbBottomSpanImage;
		Image _ThumbMiddleImage;
		Image _ScrollAreaImage;

		/// <summary>
		/// Frame index into the sprite strips: 0 idle, 1 hover, 2 pressed or dragging; DrawScroll
		/// substitutes frame 3 when the control is disabled.
		/// </summary>
		int _BackState;
		int _ThumbState;

		public event CancelEventHandler ValueChanging;
		public event EventHandler ValueChanged;

		/// <summary>
		/// Drag snapshot taken on MouseDown over the thumb: cursor Y, Value and thumb top at press
		/// time, plus the live thumb top that follows the cursor.
		/// </summary>
		int _DownY;	
		int _DownValue;	
		int _DownTop;
		int _MoveTop;
		
		public CustomVScrollBar2()
		{
			InitializeComponent();

			// ResizeRedraw is needed because thumb top and height are derived from Height on every
			// paint; the other two styles reduce flicker from the frequent Refresh calls.
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
		}

		/// <summary>
		/// * For Property Form
		/// </summary>
		[Browsable(true),DefaultValue(false),EditorBrowsable(EditorBrowsableState.Always),Category("Behavior"),Description("ScrollVisible")]
		public bool ScrollVisible
		{
			get
			{
				return _ScrollVisible;
			}

			set
			{
				if(_ScrollVisible == value) return;  
				_ScrollVisible	= value;
				Invalidate();   // * Invalidate()를 호출한 다음 OnPaint 이벤트가 일어난다. Refresh()는 바로 OnPaint 이벤트를 호출한다.
				
			}

		}

		[Browsable(true),DefaultValue(false),EditorBrowsable(EditorBrowsableState.Always),Category("Behavior"),Description("ThumbSizeRate")]
		public float ThumbSizeRate
		{
			get
			{
				return _ThumbSizeRate;
			}

			set
			{
				if(_ThumbSizeRate == value) return;  
				// Only rates strictly between 0 and 1 are kept; anything else, such as 0 or 1.5,
				// falls back to 1.0.
				_ThumbSizeRate	= (value > 0 && value < 1) ? value : 1.0f;
				Invalidate();   // * Invalidate()를 호출한 다음 OnPaint 이벤트가 일어난다. Refresh()는 바로 OnPaint 이벤트를 호출한다.
				
			}

		}
		[Browsable(true),DefaultValue(false),EditorBrowsable(EditorBrowsableState.Always),Category("Behavior"),Description("SmallChange")]
		public int SmallChange
		{
			get
			{
				return _SmallChange;
			}

			set
			{
				if(_SmallChange == value) return;  
				// Values below 1 are raised to 1, so a wheel notch or a track click always moves
				// by at least one unit.
				_SmallChange = value > 1 ? value : 1;
				Invalidate();   
				
			}

		}
		[Browsable(true),DefaultValue(false),EditorBrowsable(EditorBrowsableState.Always),Category("Behavior"),Description("Minimum")]
		public int Minimum
		{
			get
			{
				return _Minimum;
			}

			set
			{
				// Minimum is clamped so it never exceeds Maximum; the current Value is not
				// re-clamped here.
				int t = value;
				if(t > _Maximum) t = _Maximum;
				if(_Minimum != t)
				{
					_Minimum = t;
					Invalidate();
				}
			}
		}
		[Browsable(true),DefaultValue(false),EditorBrowsable(EditorBrowsableState.Always),Category("Behavior"),Description("Maximum")]
		public int Maximum
		{
			get
			{
				return _Maximum;
			}

			set
			{
				int t = value;
				if(t < _Minimum) t = _Minimum;
				if(_Maximum != t)
				{
					_Maximum = t;
					Invalidate();
				}
			}
		}

		[Browsable(true),DefaultValue(false),EditorBrowsable(EditorBrowsableState.Always),Category("Behavior"),Description("Value")]
		public int Value
		{
			get
			{
				return _Value;
			}

			set
			{
				// Clamping happens before the comparison, so setting an out-of-range value equal
				// in effect to the current one raises no events.
				int t = value;
				if(t < _Minimum) t = _Minimum;
				if(t > _Maximum) t = _Maximum;
					
				if(_Value != t)
				{
					CancelEventArgs ceaValueChanging = new CancelEventArgs();
					if(ValueChanging != null)
						ValueChanging(this, ceaValueChanging);
						
					// A handler can veto the change by setting Cancel; then _Value stays as it was
					// and ValueChanged is not raised.
					if(!ceaValueChanging.Cancel)
					{
						_Value = t;
						// Refresh paints synchronously, so the thumb is already redrawn when
						// ValueChanged handlers run.
						Refresh();
						if(ValueChanged != null)
							ValueChanged(this, EventArgs.Empty);
					}
				}
			}
		}

		#region *** Default Images ***
		[Browsable(true),DefaultValue(false),EditorBrowsable(EditorBrowsableState.Always),Category("Skin"),Description("Background Graphic")]
		public Image ScrollAreaImage
		{
			get
			{
				return _ScrollAreaImage;
			}

			set
			{
				_ScrollAreaImage = value;
			}
		}
		[Browsable(true),DefaultValue(false),EditorBrowsable(EditorBrowsableState.Always),Category("Skin"),Description("Up Arrow Graphic")]
		public Image ThumbTopImage
		{
			get
			{
				return _ThumbTopImage;
			}

			set
			{
				_ThumbTopImage = value;
			}
            
		}

		[Browsable(true),DefaultValue(false),EditorBrowsable(EditorBrowsableState.Always),Category("Skin"),Description("Up Arrow Graphic")]
		public Image ThumbTopSpanImage
		{
			get
			{
				return _ThumbTopSpanImage;
			}

			set
			{
				_ThumbTopSpanImage = value;
			}
		}
		[Browsable(true),DefaultValue(false),EditorBrowsable(EditorBrowsableState.Always),Category("Skin"),Description("Scroll Center Graphic")]
		public Image ThumbMiddleImage
		{
			get
			{
				return _ThumbMiddleImage;
			}

			set
			{
				_ThumbMiddleImage = value;
			}
		}
		[Browsable(true),DefaultValue(false),EditorBrowsable(EditorBrowsableState.Always),Category("Skin"),Description("Down Arrow Graphic")]
		public Image ThumbBottomImage
		{
			get
			{
				return _ThumbBottomImage;
			}

			set
			{
				_ThumbBottomImage = value;
			}
            
		}
		
		[Browsable(true),DefaultValue(false),EditorBrowsable(EditorBrowsableState.Always),Category("Skin"),Description("Down Arrow Graphic")]
		public Image ThumbBottomSpanImage
		{
				get
				{
					return _ThumbBottomSpanImage;
				}

				set
				{
					_ThumbBottomSpanImage = value;
				}
		}

		#endregion

			
		/// <summary>
		/// The thumb's top and bottom caps together set the smallest thumb height that
		/// GetThumbHeight will return.
		/// </summary>
		int GetMinScrollHeight()
		{
			return (_ThumbTopImage != null ?_ThumbTopImage.Height : 0) + (_ThumbBottomImage != null ?_ThumbBottomImage.Height : 0);
		}

		int GetThumbTop()
		{
			
			int ht = GetThumbHeight();
			int
				y = 0;
			
			if(_Maximum - _Minimum > 0)
			{
				// Maps Value linearly onto the free track Height minus thumb height, rounding to
				// nearest. Example: Height 200, thumb 50, range 0..100, Value 40 gives
				// 150*40/100+0.5 = 60.5, so y is 60. With an empty range, y stays 0.
				y = (int)((float)((Height - ht) *(_Value - _Minimum)) / ((float)(_Maximum - _Minimum))+.5f);
                if (y + ht > Height) y = Height - ht;
			}
			return y;
		}

		int GetThumbHeight()
		{
			int ht =  (int)(Height * _ThumbSizeRate + .5f);

			int
				nMinHeight = GetMinScrollHeight();
			if( ht < nMinHeight ) ht = nMinHeight;
			return ht;
		}
		
		/// <summary>
		/// Reads Cursor.Position rather than event coordinates so it also works from MouseEnter,
		/// which carries no position; a Y equal to the thumb's bottom edge still counts as on the
		/// thumb.
		/// </summary>
		int GetMousePosition()
		{
			Point
				pp = PointToClient(Cursor.Position);
			
			int
				nThumbTop = GetThumbTop(),
				nThumbHeight = GetThumbHeight();
			
			if( pp.Y < nThumbTop )
				return -1;		// * in area above thumb
			else if(pp.Y <= nThumbTop + nThumbHeight )
			{
				return 0;		// * in thumb area
				
			}
			else
			{
				return +1;		// * in area below thumb

			}
	
		}

		void DrawScroll(Graphics g, int nThumbTop, int nThumbHeight )
		{
			// If any skin image is missing, nothing at all is painted, not even the track.
			if(ScrollAreaImage == null
				||ThumbTopImage == null ||ThumbTopSpanImage == null ||
				ThumbMiddleImage == null ||ThumbBottomSpanImage == null ||
				ThumbBottomImage == null
				)
				{
					return;
				}	
			

			g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
			
			// Each image is a horizontal strip of four equal frames, so a frame is a quarter of
			// the image width and frame k starts at k times that width.
			int 
				w1 = ScrollAreaImage.Width/4,
				w2 = ThumbTopImage.Width/4,
				w3 = ThumbTopSpanImage.Width/4,
				w4 = ThumbMiddleImage.Width/4,
				w5 = ThumbBottomSpanImage.Width/4,
				w7 = ThumbBottomImage.Width/4;
				

			int	
				x1 = (Enabled ? _BackState : 3) * w1,
				x2 = (Enabled ? _ThumbState  : 3) * w2,
				x3 = (Enabled ? _ThumbState  : 3) * w3,
				x4 = (Enabled ? _ThumbState  : 3) * w4,
				x5 = (Enabled ? _ThumbState  : 3) * w5,
				x7 = (Enabled ? _ThumbState  : 3) * w7;
				
			CommonImgLib.DrawImage(g, ScrollAreaImage, 0, 0, w1, Height, x1, 0, w1, ScrollAreaImage.Height);

            if (_ScrollVisible && Height >= GetMinScrollHeight())
            {
                int y = nThumbTop;

                // The thumb height left after the top, middle and bottom images is split between
                // the two stretchable spans, with any odd pixel going to the lower one. Example:
                // thumb 50 with 5, 10 and 5 pixel parts leaves 30, giving 15 and 15; a thumb of 51
                // gives 15 and 16.
                int
                    n1 = (nThumbHeight - (ThumbTopImage.Height + ThumbMiddleImage.Height + ThumbBottomImage.Height)) / 2,
                    n2 = nThumbHeight - (ThumbTopImage.Height + ThumbMiddleImage.Height + ThumbBottomImage.Height + n1);

				CommonImgLib.DrawImage(g, ThumbTopImage, 0, y, w2, ThumbTopImage.Height, x2, 0, w2, ThumbTopImage.Height);
				y += ThumbTopImage.Height;
                
				CommonImgLib.DrawImage(g, ThumbTopSpanImage, 0, y, w3,  n1, x3, 0, w3, ThumbTopSpanImage.Height);
				y += n1;

				CommonImgLib.DrawImage(g, ThumbMiddleImage, 0, y, w4, ThumbMiddleImage.Height, x4, 0, w4, ThumbMiddleImage.Height);
				y += ThumbMiddleImage.Height;

				CommonImgLib.DrawImage(g, ThumbBottomSpanImage, 0, y, w5, n2, x5, 0, w5, ThumbBottomSpanImage.Height);
				y += n2;
                
				CommonImgLib.DrawImage(g, ThumbBottomImage, 0, y, w7, ThumbTopImage.Height, x7, 0, w7, ThumbTopImage.Height);
				y += ThumbTopImage.Height;

            }

		}
		
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			// While dragging, the thumb is drawn at the cursor-driven _MoveTop, so it tracks the
			// mouse pixel by pixel even when the rounded Value or a cancelled change would place
			// it elsewhere.
			if(_ThumbState == 2)
				DrawScroll(e.Graphics, _MoveTop, GetThumbHeight());
			else
				DrawScroll(e.Graphics, GetThumbTop(), GetThumbHeight());
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// CustomScrollBar
			// 
			this.Name = "CustomScrollBar";
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CustomScrollBar_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.CustomScrollBar_MouseMove);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.CustomScrollBar_MouseUp);
            this.MouseLeave += new System.EventHandler(this.CustomScrollBar_MouseLeave);
            this.MouseEnter += new System.EventHandler(this.CustomScrollBar_MouseEnter);

            this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.CustomScrollBar_MouseWheel);
            
            this.ResumeLayout(false);
			
		}

        /// <summary>
        /// Lets another control forward its wheel events here so the bar scrolls while the mouse is
        /// over that control.
        /// </summary>
        public void SendMouseWheelEvent(object sender, MouseEventArgs e)
        {
            CustomScrollBar_MouseWheel(sender, e);
        }

        void CustomScrollBar_MouseWheel(object sender, MouseEventArgs e)
        {
            if (!Visible) return;

            // One notch reports a Delta of 120, so each notch moves by SmallChange; a positive
            // Delta lowers Value. Integer division means partial deltas under 120 move nothing.
            Value -= (e.Delta / 120) * _SmallChange;
        }

		void CustomScrollBar_MouseEnter(object sender, EventArgs e)
		{
 			_BackState	= 1;
			
			if( GetMousePosition() == 0 )
				_ThumbState = 1;
			Refresh();
		}

		void CustomScrollBar_MouseLeave(object sender, EventArgs e)
		{
			_BackState	= 0;
			_ThumbState	= 0;
			Refresh();
		}

		void CustomScrollBar_MouseDown(object sender, MouseEventArgs e)
		{
			_BackState	= 2;
			GetMousePosition();		// * Indicate the position of Thumb. It is up/on/below
			
			// Clicking above the thumb steps up by SmallChange, below steps down; only a press on
			// the thumb starts a drag.
			switch(GetMousePosition())
			{
				case -1 : 
					Value -= _SmallChange; 
					break;
					
				case 0:
					_ThumbState = 2;
					_DownY	= e.Y;	// *mouse position
					_DownValue = Value;	// * current value
					_DownTop =  GetThumbTop();
					_MoveTop = _DownTop;
					Refresh();
					break;
					
				case 1 :  
					Value += _SmallChange; 
					break;
			}
		}

		/// <summary>
		/// Ending a press always returns both states to hover; the next MouseMove recomputes the
		/// thumb state from the cursor position.
		/// </summary>
		void CustomScrollBar_MouseUp(object sender, MouseEventArgs e)
		{
			_BackState	= 1;
			_ThumbState	= 1;
			
			Refresh();
		}
		
		void CustomScrollBar_MouseMove(object sender, MouseEventArgs e)
		{
			
			if(_ThumbState == 2)
			{
				int
					th = GetThumbHeight();

				// Converts the pixel distance dragged into value units using the same scale as
				// GetThumbTop. Example: 30 pixels with range 100 over a 150 pixel free track gives
				// 30*100/150+0.5 = 20.5, so r is 20. The offset is applied to the value saved at
				// press time, not added step by step, so rounding errors do not accumulate.
				int r = Height - th > 0 ? (int)((float)Math.Abs(e.Y - _DownY) * (_Maximum - _Minimum) / (Height - th)+ 0.5f) : 0;
				Value = _DownValue + (e.Y > _DownY ? r : -r);
				
				_MoveTop = _DownTop + e.Y - _DownY;
			
				// Keeps the drawn thumb inside the track even when the cursor moves beyond the
				// control.
				if(_MoveTop < 0) _MoveTop = 0;
				if(_MoveTop > Height - th) _MoveTop = Height - th;

			}
			else
			{
				// Outside a drag, moving only switches the thumb between hover and idle frames.
				_ThumbState	= GetMousePosition() == 0 ? 1 : 0;
			}
			
			Refresh();
		}
		
		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);
			// The control disposes every skin image assigned to it, so an image shared with other
			// controls becomes unusable once this one is disposed.
			if(_ThumbTopImage != null) _ThumbTopImage.Dispose();
			if(_ThumbTopSpanImage != null) _ThumbTopSpanImage.Dispose();
			if(_ThumbBottomImage != null) _ThumbBottomImage.Dispose();
			if(_ThumbBottomSpanImage != null) _ThumbBottomSpanImage.Dispose();
			if(_ThumbMiddleImage != null) _ThumbMiddleImage.Dispose();
			if(_ScrollAreaImage != null) _ScrollAreaImage.Dispose();
			_ThumbTopImage = null;
			_ThumbTopSpanImage = null;
			_ThumbBottomImage = null;
			_ThumbBottomSpanImage = null;
			_ThumbMiddleImage = null;
			_ScrollAreaImage = null;
		}
	}
}
