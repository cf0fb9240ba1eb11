/*
 * Draws a skinned text box: a Panel paints a bitmap frame sliced from shared image strips and
 * hosts a borderless AlphaBlendTextBox centred inside it. Most text properties pass straight
 * through to the inner box, while its key, text and mouse events are routed back here to filter
 * input, trim text to MaxLength bytes and track a pointer state. The frame bitmap is built by
 * UpdateBackgroundImage only after the first OnPaint has set _StartPaint, and is rebuilt on
 * resize, on becoming visible and on Enabled changes. The re-declared TextChanged and KeyDown
 * events are raised from the inner box's handlers with this control's handlers' arguments.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using CommonCustomControlLib.Properties;

namespace CommonCustomControlLib
{
    public class CustomTextBox : Panel
    {
        /// <summary>
        /// Backing delegates for the re-declared events below; Dispose sets both to null.
        /// </summary>
        private EventHandler TextChangedEvent;
        private KeyEventHandler KeyDownEvent;
        /// <summary>
        /// Static, so all instances share one set of images and colours, loaded by the first
        /// constructor.
        /// </summary>
        private static Image[] _BackgroundImageSet;
        private static Color[] _ForeColorSet;
        /// <summary>
        /// Style number; it picks entries _Sytle*3 to _Sytle*3+2 of _BackgroundImageSet, so values
        /// 0 to 4 fit the 15 images loaded.
        /// </summary>
        public int _Sytle = 0;
        public AlphaBlendTextBox txtBox;
        /// <summary>
        /// 0 after the mouse leaves, 1 after it enters or a button is released, 2 after a button is
        /// pressed; selects the frame column and the text colour.
        /// </summary>
        private int _State;
        private bool _UpperCaseOnly;
        private bool _DigitOnly;
        /// <summary>
        /// An empty string turns off the character filter in txtBox_KeyPress.
        /// </summary>
        private string _CharacterSet = "";
        private int _HorizontalMargin = 3;
        /// <summary>
        /// False until the first OnPaint; UpdateBackgroundImage does nothing while it is false.
        /// </summary>
        private bool _StartPaint;
        /// <summary>
        /// Bitmap the size of the control holding the whole frame, drawn by OnPaint.
        /// </summary>
        private Image _ControlImage;
        private IContainer components;
        private static bool bImageLoaded = false;

        /// <summary>
        /// Hides the Panel's own TextChanged; handlers here hear edits of the inner box, sent with
        /// this control as sender.
        /// </summary>
        public event EventHandler TextChanged
        {
            add
            {
                EventHandler handler2;
                EventHandler textChangedEvent = this.TextChangedEvent;
                // Reads the current delegate, builds the combined one and swaps it in only if no
                // other thread changed the field in between; otherwise retries with the newer
                // value.
                do
                {
                    handler2 = textChangedEvent;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(handler2, value);
                    textChangedEvent = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.TextChangedEvent, handler3, handler2);
                }
                while (textChangedEvent != handler2);
            }
            remove
            {
                EventHandler handler2;
                EventHandler textChangedEvent = this.TextChangedEvent;
                do
                {
                    handler2 = textChangedEvent;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(handler2, value);
                    textChangedEvent = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.TextChangedEvent, handler3, handler2);
                }
                while (textChangedEvent != handler2);
            }
        }

        /// <summary>
        /// Raised from txtBox_KeyDown with the inner box's own KeyEventArgs, so a subscriber
        /// setting Handled affects the inner box's key handling.
        /// </summary>
        public event KeyEventHandler KeyDown
        {
            add
            {
                KeyEventHandler handler2;
                KeyEventHandler keyDownEvent = this.KeyDownEvent;
                do
                {
                    handler2 = keyDownEvent;
                    KeyEventHandler handler3 = (KeyEventHandler)Delegate.Combine(handler2, value);
                    keyDownEvent = System.Threading.Interlocked.CompareExchange<KeyEventHandler>(ref this.KeyDownEvent, handler3, handler2);
                }
                while (keyDownEvent != handler2);
            }
            remove
            {
                KeyEventHandler handler2;
                KeyEventHandler keyDownEvent = this.KeyDownEvent;
                do
                {
                    handler2 = keyDownEvent;
                    KeyEventHandler handler3 = (KeyEventHandler)Delegate.Remove(handler2, value);
                    keyDownEvent = System.Threading.Interlocked.CompareExchange<KeyEventHandler>(ref this.KeyDownEvent, handler3, handler2);
                }
                while (keyDownEvent != handler2);
            }
        }

        public CustomTextBox()
        {
            this.InitializeComponent();
            if (!bImageLoaded)
            {
                // Three images per style, left, centre and right; styles 1 and 2 use the same
                // three resources.
                _BackgroundImageSet = new Image[] {
                    Resources.popup_inputbox_left, Resources.popup_inputbox_center, Resources.popup_inputbox_right, Resources.setup_device_input_left, Resources.setup_device_input_center, Resources.setup_device_input_right,
                    Resources.setup_device_input_left, Resources.setup_device_input_center, Resources.setup_device_input_right, Resources.bottomframe_search_input_left, Resources.bottomframe_search_input_center, Resources.bottomframe_search_input_right,
                    Resources.event_message_left, Resources.event_message_center, Resources.event_message_right
                 };
                // Indexed by _State, which takes values 0 to 2, in UpdateBackgroundImage.
                _ForeColorSet = new Color[] {
                    Color.Black, Color.Black, Color.Black, Color.Black
                 };
                bImageLoaded = true;
            }
            // Has no effect here, since _StartPaint is still false; the first OnPaint builds the
            // frame.
            this.UpdateBackgroundImage();
        }

        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
                this.txtBox.Font = value;
            }
        }

        public override string Text
        {
            get
            {
                return this.txtBox.Text;
            }
            set
            {
                this.txtBox.Text = value;
            }
        }

        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
                this.txtBox.BackColor = value;
            }
        }

        public HorizontalAlignment TextAlign
        {
            get
            {
                return this.txtBox.TextAlign;
            }
            set
            {
                this.txtBox.TextAlign = value;
            }
        }

        public int HorizontalMargin
        {
            get
            {
                return this._HorizontalMargin;
            }
            set
            {
                this._HorizontalMargin = value;
                // Re-runs layout at once so the inner box moves to the new margin.
                this.CustomTextBox_SizeChanged(this, EventArgs.Empty);
            }
        }

        public char PasswordChar
        {
            get
            {
                return this.txtBox.PasswordChar;
            }
            set
            {
                this.txtBox.PasswordChar = value;
            }
        }

        public int MaxLength
        {
            get
            {
                return this.txtBox.MaxLength;
            }
            set
            {
                this.txtBox.MaxLength = value;
            }
        }

        public bool UseSystemPasswordChar
        {
            get
            {
                return this.txtBox.UseSystemPasswordChar;
            }
            set
            {
                this.txtBox.UseSystemPasswordChar = value;
            }
        }

        public bool ReadOnly
        {
            get
            {
                return this.txtBox.ReadOnly;
            }
            set
            {
                this.txtBox.ReadOnly = value;
            }
        }

        public bool UpperCaseOnly
        {
            get
            {
                return this._UpperCaseOnly;
            }
            set
            {
                this._UpperCaseOnly = value;
            }
        }

        [DefaultValue(false)]
        public bool DigitOnly
        {
            get
            {
                return this._DigitOnly;
            }
            set
            {
                this._DigitOnly = value;
            }
        }

        public bool MultiLine
        {
            get
            {
                return this.txtBox.Multiline;
            }
            set
            {
                if (value)
                {
                    // The inner box is enlarged first because layout in CustomTextBox_SizeChanged
                    // keeps the inner box's current height.
                    this.txtBox.Size = new Size(270, 90);
                }
                this.txtBox.Multiline = value;
            }
        }

        /// <summary>
        /// The setter ignores value: any assignment, true or false, sets the inner box to 270x40.
        /// </summary>
        public bool Size2
        {
            set
            {
                this.txtBox.Size = new Size(270, 40);
            }
        }

        public string CharacterSet
        {
            get
            {
                return this._CharacterSet;
            }
            set
            {
                this._CharacterSet = value;
            }
        }

        public bool ShortcutsEnabled
        {
            get
            {
                return this.txtBox.ShortcutsEnabled;
            }
            set
            {
                this.txtBox.ShortcutsEnabled = value;
            }
        }

        public int BackAlpha
        {
            get
            {
                return this.txtBox.BackAlpha;
            }
            set
            {
                this.txtBox.BackAlpha = value;
            }
        }

        /// <summary>
        /// The first call only sets _StartPaint and builds the bitmap; the Invalidate at the end of
        /// UpdateBackgroundImage brings a second paint that draws it. Later calls paint the
        /// background and then the bitmap at the origin.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (!this._StartPaint)
            {
                this._StartPaint = true;
                this.UpdateBackgroundImage();
            }
            else
            {
                base.OnPaintBackground(e);
                e.Graphics.DrawImage(this._ControlImage, 0, 0);
            }
        }

        private void UpdateBackgroundImage()
        {
            int index = 0;
            // Each style owns three consecutive images; style 3 starts at index 9.
            index += this._Sytle * 3;
            if (this._StartPaint && (_BackgroundImageSet != null))
            {
                if (this._ControlImage != null)
                    this._ControlImage.Dispose();
                // The previous bitmap is disposed before each rebuild replaces it.
                this._ControlImage = new Bitmap(base.Width, base.Height);
                Graphics graphics = Graphics.FromImage(this._ControlImage);
                if (((_BackgroundImageSet[index] != null) && (_BackgroundImageSet[index + 1] != null)) && (_BackgroundImageSet[index + 2] != null))
                {
                    // Each strip holds four frames side by side, one per column; a 40-pixel-wide
                    // left image gives a 10-pixel left edge.
                    int leftWidth = _BackgroundImageSet[index].Width / 4;
                    int midWidth = _BackgroundImageSet[index + 1].Width / 4;
                    int rightWidth = _BackgroundImageSet[index + 2].Width / 4;
                    int height = _BackgroundImageSet[index].Height;
                    // Disabled wins and shows column 3; an enabled read-only box shows column 0;
                    // otherwise the column is _State.
                    int column = (!this.Enabled) ? 3 : ((!this.Enabled || !this.ReadOnly) ? this._State : 0);
                    // The nine calls split the frame into left, centre and right columns, each
                    // with a 3-pixel top band, a middle band Height-6 tall and a 3-pixel bottom
                    // band; the middle bands stretch a single source row, row 3, of the strip. For
                    // a 200x24 control with 10-pixel edges, the centre column is 180 wide, the
                    // middle bands are 18 tall, and column 2 reads from x = 20 in the left strip.
                    CustomControlLib.DrawImage(graphics, _BackgroundImageSet[index], 0, 0, leftWidth, 3, leftWidth * column, 0, leftWidth, 3);
                    CustomControlLib.DrawImage(graphics, _BackgroundImageSet[index], 0, 3, leftWidth, this._ControlImage.Height - 6, leftWidth * column, 3, leftWidth, 1);
                    CustomControlLib.DrawImage(graphics, _BackgroundImageSet[index], 0, this._ControlImage.Height - 3, leftWidth, 3, leftWidth * column, height - 3, leftWidth, 3);
                    CustomControlLib.DrawImage(graphics, _BackgroundImageSet[index + 1], leftWidth, 0, (this._ControlImage.Width - leftWidth) - rightWidth, 3, midWidth * column, 0, midWidth, 3);
                    CustomControlLib.DrawImage(graphics, _BackgroundImageSet[index + 1], leftWidth, 3, (this._ControlImage.Width - leftWidth) - rightWidth, this._ControlImage.Height - 6, midWidth * column, 3, midWidth, 1);
                    CustomControlLib.DrawImage(graphics, _BackgroundImageSet[index + 1], leftWidth, this._ControlImage.Height - 3, (this._ControlImage.Width - leftWidth) - rightWidth, 3, midWidth * column, height - 3, midWidth, 3);
                    CustomControlLib.DrawImage(graphics, _BackgroundImageSet[index + 2], this._ControlImage.Width - rightWidth, 0, rightWidth, 3, rightWidth * column, 0, rightWidth, 3);
                    CustomControlLib.DrawImage(graphics, _BackgroundImageSet[index + 2], this._ControlImage.Width - rightWidth, 3, rightWidth, this._ControlImage.Height - 6, rightWidth * column, 3, rightWidth, 1);
                    CustomControlLib.DrawImage(graphics, _BackgroundImageSet[index + 2], this._ControlImage.Width - rightWidth, this._ControlImage.Height - 3, rightWidth, 3, rightWidth * column, height - 3, rightWidth, 3);
                }
                if (_ForeColorSet != null)
                {
                    // Indexed by _State, not column, so the text colour follows hover and press even
                    // when the frame shows the disabled or read-only column.
                    this.txtBox.ForeColor = _ForeColorSet[this._State];
                }
                // Repaints the control so OnPaint draws the new bitmap.
                base.Invalidate();
                graphics.Dispose();
            }
        }

        /// <summary>
        /// With UpperCaseOnly on, filtering happens only when CharacterSet is non-empty: a key
        /// found in the set is kept, upper-cased if lower, and any other key except backspace is
        /// dropped. For CharacterSet "abc", 'b' becomes 'B' and 'x' is dropped; 'B' is dropped too,
        /// since the set is searched before upper-casing. DigitOnly is looked at only when
        /// UpperCaseOnly is off.
        /// </summary>
        private void txtBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (this._UpperCaseOnly)
            {
                if ((this._CharacterSet != "") && (e.KeyChar != '\b'))
                {
                    for (int i = 0; i < this._CharacterSet.Length; i++)
                    {
                        if (this._CharacterSet[i] == e.KeyChar)
                        {
                            if (this._UpperCaseOnly && char.IsLower(e.KeyChar))
                            {
                                e.KeyChar = char.ToUpper(e.KeyChar);
                            }
                            return;
                        }
                    }
                    e.Handled = true;
                }
            }
            else if (this._DigitOnly && (!char.IsDigit(e.KeyChar) && (e.KeyChar != '\b')))
            {
                e.Handled = true;
            }
        }

        private void txtBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (KeyDownEvent != null)
            {
                // Passes the inner box's arguments unchanged, with this control as sender.
                this.KeyDownEvent(this, e);
            }
        }

        private void txtBox_TextChanged(object sender, EventArgs e)
        {
            // Length is counted in bytes of Encoding.Default, so MaxLength here limits bytes, not
            // characters.
            byte[] destinationArray = Encoding.Default.GetBytes(this.Text);
            if (destinationArray.Length > this.MaxLength)
            {
                // Unhooked while the text is rewritten, so setting Text below does not run this
                // handler again.
                this.txtBox.TextChanged -= new EventHandler(this.txtBox_TextChanged);
                int selectionStart = this.txtBox.SelectionStart;
                if (selectionStart == 0)
                {
                    // With the caret at 0, the first character is removed instead.
                    selectionStart = 1;
                }
                // Characters before the caret are removed until the text fits in MaxLength bytes.
                int removeCount = 1;
                // The count stops at selectionStart, so no more than the characters before the
                // caret are removed. With a single-byte encoding, MaxLength 4 and "abcde" with the
                // caret at 5, one character goes, leaving "abcd" with the caret at 4.
                while (removeCount < selectionStart && Encoding.Default.GetByteCount(this.Text.Remove(selectionStart - removeCount, removeCount)) > this.MaxLength)
                    removeCount++;
                string text = this.Text.Remove(selectionStart - removeCount, removeCount);
                this.Text = text;
                this.txtBox.SelectionStart = selectionStart - removeCount;
                this.txtBox.TextChanged += new EventHandler(this.txtBox_TextChanged);
            }
            // Raised once per edit, after any trimming; the trim itself does not raise a second
            // event because the handler was unhooked.
            if (this.TextChangedEvent != null)
            {
                EventHandler textChangedEvent = this.TextChangedEvent;
                textChangedEvent(this, EventArgs.Empty);
            }
        }

        private string getWordByByte(string src, int byteCount)
        {
            // Encodes in the named code page and decodes the first byteCount bytes back to a
            // string; a byteCount beyond the encoded length makes GetString throw.
            Encoding encoding = Encoding.GetEncoding("ks_c_5601-1987");
            byte[] bytes = encoding.GetBytes(src);
            return encoding.GetString(bytes, 0, byteCount);
        }

        private void CustomTextBox_VisibleChanged(object sender, EventArgs e)
        {
            // Layout is skipped while hidden, so it is redone when the control is shown.
            if (this.Visible)
            {
                this.CustomTextBox_SizeChanged(this, EventArgs.Empty);
            }
        }

        private void CustomTextBox_SizeChanged(object sender, EventArgs e)
        {
            if (this.Visible && (this.Width != 0))
            {
                // Centres the inner box vertically and keeps its height: for a 200x30 control,
                // margin 3 and an 18-pixel inner box, the bounds become (3, 6, 194, 18).
                this.txtBox.SetBounds(this._HorizontalMargin, (this.Height - this.txtBox.Height) / 2, this.Width - (this._HorizontalMargin * 2), this.txtBox.Height);
                this.UpdateBackgroundImage();
            }
        }

        private void CustomTextBox_MouseDown(object sender, MouseEventArgs e)
        {
            // The mouse handlers only record the state; the frame shows it at the next
            // UpdateBackgroundImage.
            if (this._State != 2)
            {
                this._State = 2;
            }
        }

        private void CustomTextBox_MouseUp(object sender, MouseEventArgs e)
        {
            if (this._State != 1)
            {
                this._State = 1;
            }
        }

        private void CustomTextBox_MouseEnter(object sender, EventArgs e)
        {
            if (this._State != 1)
            {
                this._State = 1;
            }
        }

        private void CustomTextBox_MouseLeave(object sender, EventArgs e)
        {
            if (this._State != 0)
            {
                this._State = 0;
            }
        }

        private void CustomTextBox_Click(object sender, EventArgs e)
        {
            // Clicks on the frame outside the inner box move focus into it.
            this.txtBox.Focus();
        }

        private void CustomTextBox_EnabledChanged(object sender, EventArgs e)
        {
            // Rebuilds so column 3 is shown while disabled and the normal column once enabled
            // again.
            this.UpdateBackgroundImage();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
            // Clearing the delegates and txtBox after base.Dispose drops this control's references
            // to subscribers and to the child.
            this.TextChangedEvent = null;
            this.KeyDownEvent = null;
            this.txtBox = null;
            this._ControlImage = null;
        }

        /// <summary>
        /// Hooks the mouse handlers to both the inner box and the panel, so _State follows the
        /// pointer over the whole control; TextChanged, KeyDown and KeyPress come only from the
        /// inner box.
        /// </summary>
        protected void InitializeComponent()
        {
            this.txtBox = new AlphaBlendTextBox();
            base.SuspendLayout();
            this.txtBox.BorderStyle = BorderStyle.None;
            this.txtBox.TabIndex = 0;
            this.txtBox.TextChanged += new EventHandler(this.txtBox_TextChanged);
            this.txtBox.MouseLeave += new EventHandler(this.CustomTextBox_MouseLeave);
            this.txtBox.KeyDown += new KeyEventHandler(this.txtBox_KeyDown);
            this.txtBox.KeyPress += new KeyPressEventHandler(this.txtBox_KeyPress);
            this.txtBox.MouseDown += new MouseEventHandler(this.CustomTextBox_MouseDown);
            this.txtBox.MouseUp += new MouseEventHandler(this.CustomTextBox_MouseUp);
            this.txtBox.MouseEnter += new EventHandler(this.CustomTextBox_MouseEnter);
            base.Controls.Add(this.txtBox);
            base.MouseLeave += new EventHandler(this.CustomTextBox_MouseLeave);
            base.Click += new EventHandler(this.CustomTextBox_Click);
            base.MouseDown += new MouseEventHandler(this.CustomTextBox_MouseDown);
            base.MouseUp += new MouseEventHandler(this.CustomTextBox_MouseUp);
            base.SizeChanged += new EventHandler(this.CustomTextBox_SizeChanged);
            base.MouseEnter += new EventHandler(this.CustomTextBox_MouseEnter);
            base.VisibleChanged += new EventHandler(this.CustomTextBox_VisibleChanged);
            base.EnabledChanged += new EventHandler(this.CustomTextBox_EnabledChanged);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
