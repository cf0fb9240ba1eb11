/*
 * Provides WinForms controls that draw themselves from bitmap strips and host helper controls.
 * CustomCheckBox keeps a frame index that its mouse and enabled handlers change, then rebuilds a
 * small per-instance bitmap from one of two shared strip images and paints it beside a child label
 * that shows the text. CheckedComboBox hides the native drop-down and instead shows a borderless
 * form holding a CheckedListBox, filled by DataBind and summarised back into the combo text when
 * that form loses focus. CustomControlCommonLib tiles a source rectangle across a destination
 * area, and FormWithoutProcess is a borderless form with an extra extended window style.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;

namespace CommonCustomControlLib
{
    /// <summary>
    /// Draws the box from a strip image and shows its text in a child label placed to the right of
    /// the image.
    /// </summary>
    public class CustomCheckBox : CheckBox
    {
        /// <summary>
        /// Shared by every instance: index 0 holds the strip used when checked, index 1 the strip
        /// used when unchecked; both are clones of resources so the resource objects themselves are
        /// never drawn from.
        /// </summary>
        private static Image[] _BackgroundImageSet = new Image[2];
        /// <summary>
        /// Set after the first construction loads the strips, so later instances reuse the same
        /// static images.
        /// </summary>
        private static bool bImageLoaded = false;

        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Frame index into the strip: 0 after leave or re-enable, 1 after enter or mouse up, 2
        /// while pressed, 3 while disabled.
        /// </summary>
        private int _State = 0;
        private Label _lblText = new Label();
        private Color _ForeColor = Color.Empty;
        /// <summary>
        /// Static, so one lock serialises bitmap rebuilds and painting across all instances.
        /// </summary>
        private static object _Lock = new object();
        /// <summary>
        /// Starts as a blank 15x16 bitmap so OnPaint has something to draw before the first rebuild
        /// replaces it.
        /// </summary>
        private Image _ControlImage = default(Image);

        public CustomCheckBox()
            : base()
        {
            // Runs first so the event handlers are attached before any property set below can
            // raise them.
            this.InitializeComponent();

            _lblText.BackColor = Color.Transparent;
            _lblText.TextAlign = ContentAlignment.MiddleLeft;
            _lblText.Click += new EventHandler(_lblText_Click);

            this.Controls.Add(_lblText);

            lock (_Lock)
            {
                _ControlImage = new Bitmap(15, 16);

            }

            // Goes through the overridden Font setter, so the label gets the same font.
            this.Font = new Font("Tahoma", 10F);

            if (!bImageLoaded)
            {
                _BackgroundImageSet[0] = (Image)(Properties.Resources.popup_check_select.Clone());
                _BackgroundImageSet[1] = (Image)(Properties.Resources.popup_check_unselect.Clone());

                bImageLoaded = true;
            }

            // Queues a paint; OnPaint rebuilds the image from the current state and Checked value.
            this.Invalidate();

        }

        /// <summary>
        /// Overridden so the label text always uses the control's font.
        /// </summary>
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
                this._lblText.Font = value;

            }
        }

        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;

                // When the control is disabled at the time ForeColor is set, the label gets a
                // fixed light gray instead of the requested colour.
                this._lblText.ForeColor = (this.Enabled) ? ForeColor : Color.FromArgb(201, 201, 201);
            }
        }

        /// <summary>
        /// Mirrors the text into the label, because OnPaint does not call base.OnPaint and so the
        /// checkbox's own text is never drawn.
        /// </summary>
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
                this._lblText.Text = value;
            }
        }

        #region Private

        /// <summary>
        /// Forwards a label click to the checkbox's own click handling, so clicking the text
        /// behaves like clicking the box.
        /// </summary>
        private void _lblText_Click(object sender, EventArgs e)
        {
            base.OnClick(e);
        }


        private void CustomCheckBox_SizeChanged(object sender, System.EventArgs e)
        {
            lock (_Lock)
            {
                // Starts the label 20 pixels in, leaving the left edge for the drawn image.
                _lblText.SetBounds(20, 0, this.Width, this.Height);

            }
        }

        /// <summary>
        /// Disabling selects frame 3 and re-enabling selects frame 0, then the image is rebuilt and
        /// a repaint queued.
        /// </summary>
        private void CustomCheckBox_EnabledChanged(object sender, System.EventArgs e)
        {
            if (!this.Enabled)
            {
                _State = 3;
            }
            else
            {
                _State = 0;
            }

            this.UpdateBackgroundImage();
            this.Invalidate();
        }

        private void CustomCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            this.UpdateBackgroundImage();
        }

        /// <summary>
        /// Pressing selects frame 2; the check avoids rebuilding when already pressed.
        /// </summary>
        private void CustomCheckBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if ((_State != 2))
            {
                _State = 2;
                this.UpdateBackgroundImage();
            }
        }

        /// <summary>
        /// Release returns to frame 1, the same frame used while the pointer is over the control.
        /// </summary>
        private void CustomCheckBox_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if ((_State != 1))
            {
                _State = 1;
                this.UpdateBackgroundImage();
            }
        }

        /// <summary>
        /// Does not override frame 2, so moving back in while pressed keeps the pressed frame.
        /// </summary>
        private void CustomCheckBox_MouseEnter(object sender, System.EventArgs e)
        {
            if ((_State != 1 && _State != 2))
            {
                _State = 1;
                this.UpdateBackgroundImage();
            }
        }

        private void CustomCheckBox_MouseLeave(object sender, System.EventArgs e)
        {
            if ((_State != 0))
            {
                _State = 0;
                this.UpdateBackgroundImage();
            }
        }



        #endregion

        /// <summary>
        /// Disposes the designer container, then the base control, then the per-instance bitmap,
        /// and finally detaches the handlers that InitializeComponent attached.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);

            if (_ControlImage != null)
            {
                _ControlImage.Dispose();
                _ControlImage = null;
            }

            this.CheckedChanged -= new EventHandler(CustomCheckBox_CheckedChanged);
            this.EnabledChanged -= new EventHandler(CustomCheckBox_EnabledChanged);
            this.MouseLeave -= new EventHandler(CustomCheckBox_MouseLeave);
            this.MouseEnter -= new EventHandler(CustomCheckBox_MouseEnter);
            this.MouseUp -= new System.Windows.Forms.MouseEventHandler(CustomCheckBox_MouseUp);
            this.MouseDown -= new System.Windows.Forms.MouseEventHandler(CustomCheckBox_MouseDown);
            this.SizeChanged -= new EventHandler(CustomCheckBox_SizeChanged);
        }

        /// <summary>
        /// Attaches each state handler to this control's own events; Dispose removes the same set.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.CheckedChanged += new EventHandler(CustomCheckBox_CheckedChanged);
            this.EnabledChanged += new EventHandler(CustomCheckBox_EnabledChanged);
            this.MouseLeave += new EventHandler(CustomCheckBox_MouseLeave);
            this.MouseEnter += new EventHandler(CustomCheckBox_MouseEnter);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(CustomCheckBox_MouseUp);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(CustomCheckBox_MouseDown);
            this.SizeChanged += new EventHandler(CustomCheckBox_SizeChanged);
        }

        /// <summary>
        /// Rebuilds the image on every paint, paints only the background, then draws the rebuilt
        /// image at the top-left corner under the shared lock.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            this.UpdateBackgroundImage();
            base.OnPaintBackground(e);
            lock (_Lock)
            {
                e.Graphics.DrawImage(_ControlImage, 0, 0);
            }
        }

        /// <summary>
        /// Builds a one-frame bitmap: the strip is treated as four equal frames side by side, and
        /// the frame at _State is copied. Example: a 60-pixel-wide strip gives w = 15, and with
        /// _State = 2 the source x is 30. The checked strip is used when Checked is true, otherwise
        /// the unchecked one.
        /// </summary>
        private void UpdateBackgroundImage()
        {
            int w, h, x;
            Graphics g;

            lock (_Lock)
            {
                try
                {
                    if (_BackgroundImageSet != null)
                    {
                        if (_BackgroundImageSet[0] != null && _BackgroundImageSet[1] != null)
                        {
                            w = _BackgroundImageSet[0].Width / 4;
                            h = _BackgroundImageSet[0].Height;
                            // _State values 0 to 3 keep x inside the four-frame strip.
                            x = _State * w;
                            if (_ControlImage != null)
                            {
                                // The previous bitmap is disposed before being replaced so each
                                // rebuild does not leave one behind.
                                _ControlImage.Dispose();
                            }
                            _ControlImage = new Bitmap(w, h);
                            g = Graphics.FromImage(_ControlImage);

                            if (this.Checked)
                            {

                                // Passes the frame's left and right edges (x and x + w) to
                                // CustomControlLib.DrawImage along with the destination size w by
                                // h.
                                CustomControlLib.DrawImage(g, _BackgroundImageSet[0], 0, 0, w, h, x, 0, x + w, h);
                            }
                            else
                            {
                                CustomControlLib.DrawImage(g, _BackgroundImageSet[1], 0, 0, w, h, x, 0, x + w, h);
                            }
                            g.Dispose();
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Exceptions are written to Trace and swallowed, so a failed rebuild does not
                    // stop painting.
                    Trace.WriteLine("[EXCEPTION] : CustomCheckbox::UpdateBackgroundImage " + ex.Message);
                }
            }

        }
    }

    /// <summary>
    /// Adds a Style value that is stored and returned as given; the constructor sets it to 0.
    /// </summary>
    public class CustomCheckBoxEx : CustomCheckBox
    {
        private uint _Style;
        public CustomCheckBoxEx()
            : base()
        {
            this.Style = 0;
        }


        public uint Style
        {
            get
            {
                return _Style;
            }
            set
            {

                _Style = value;
            }
        }

    }

    /// <summary>
    /// Replaces the native drop-down list with a borderless form holding a CheckedListBox, and
    /// writes the checked item texts back as the combo's comma-separated text.
    /// </summary>
    public class CheckedComboBox : ComboBox
    {
        private System.Data.DataTable _DataSource;

        private Form _Form = new Form();
        /// <summary>
        /// Public field, so callers can reach the list directly as well as through DataBind and the
        /// selection properties.
        /// </summary>
        public CheckedListBox _CheckedListBox = new CheckedListBox();

        public CheckedComboBox()
            : base()
        {
            this.DrawMode = DrawMode.OwnerDrawVariable;
            this.DropDownStyle = ComboBoxStyle.DropDown;
            // Keeps the native drop-down as small as possible, since the popup form is shown in
            // its place.
            this.DropDownHeight = 1;
            this.DoubleBuffered = true;

            _CheckedListBox.Dock = DockStyle.Fill;
            _CheckedListBox.CheckOnClick = true;

            _Form.ShowInTaskbar = false;
            _Form.FormBorderStyle = FormBorderStyle.None;
            _Form.Deactivate += new EventHandler(_Form_Deactivate);
            _Form.Controls.Add(_CheckedListBox);

            this.Text = "";
            this.Size = new System.Drawing.Size(0, 0);
            this.Location = new System.Drawing.Point(0, 0);
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            // The control starts hidden at size zero; the deactivate handler hides it again after
            // each popup.
            this.Hide();
        }

        /// <summary>
        /// Positions the popup directly below the combo on screen with the combo's width. Its
        /// height fits between one and MaxDropDownItems rows: with MaxDropDownItems 8, three items
        /// and an item height of 16 it is 48 plus the list's top and bottom margins; an empty list
        /// still gets one row.
        /// </summary>
        protected override void OnDropDown(EventArgs e)
        {
            base.OnDropDown(e);

            var location = this.RectangleToScreen(this.ClientRectangle);

            int nDropDownItemCount = this.MaxDropDownItems;
            if (_CheckedListBox.Items.Count == 0)
            {
                nDropDownItemCount = 1;
            }
            else if (_CheckedListBox.Items.Count < nDropDownItemCount)
            {
                nDropDownItemCount = _CheckedListBox.Items.Count;
            }

            int height = _CheckedListBox.GetItemHeight(0) * nDropDownItemCount;
            height = height + _CheckedListBox.Margin.Top + _CheckedListBox.Margin.Bottom;

            _Form.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            _Form.Location = new Point(location.X, location.Y + this.Height);
            _Form.Size = new System.Drawing.Size(location.Width, height);
            // Showing with this control as owner sets _Form.Owner, which the deactivate handler
            // relies on.
            _Form.Show(this);
        }

        /// <summary>
        /// Only stored here; DataBind reads it.
        /// </summary>
        public System.Data.DataTable DataSource
        {
            get
            {
                return _DataSource;
            }
            set
            {
                _DataSource = value;
            }
        }

        #region PublicMethod
        /// <summary>
        /// 선택된 lisbox item 값들
        /// </summary>
        public List<string> SelectedTexts
        {
            // Returns the texts of the checked items in CheckedItems order; empty when nothing is
            // checked.
            get
            {
                List<string> selectedItemList = new List<string>();

                foreach (var item in _CheckedListBox.CheckedItems)
                {
                    selectedItemList.Add(item.ToString());
                }

                return selectedItemList;
            }
        }

        /// <summary>
        /// listbox combo box에서 선택된 value 값들을 반환한다.
        /// </summary>
        public string[] SelectedValues
        {
            get
            {
                List<string> list = new List<string>();

                // Tag holds the display-to-value dictionary set by DataBind; before DataBind it is
                // null and an empty array is returned.
                if (_CheckedListBox.Tag != null)
                {
                    Dictionary<string, string> dic = (Dictionary<string, string>)_CheckedListBox.Tag;
                    string val;
                    foreach (var text in this.SelectedTexts)
                    {
                        val = string.Empty;
                        // Checked texts with no dictionary entry are skipped, so the array can be
                        // shorter than SelectedTexts.
                        if (dic.TryGetValue(text, out val))
                        {
                            list.Add(val);
                        }
                    }
                }
                return list.ToArray();
            }
        }

        /// <summary>
        /// Requires DataSource, ValueMember and DisplayMember, throwing if any is missing, then
        /// refills the list with one item per display text and stores the display-to-value map in
        /// the list's Tag.
        /// </summary>
        public void DataBind()
        {
            if (_DataSource == null)
            {
                throw new Exception("DataSource 가 지정되지 않았습니다.");
            }
            if (this.ValueMember == "")
            {
                throw new Exception("ValueMember 가 지정되지 않았습니다.");
            }
            if (this.DisplayMember == "")
            {
                throw new Exception("DisplayMember 가 지정되지 않았습니다.");
            }

            _CheckedListBox.Items.Clear();

            Dictionary<string, string> dic = new Dictionary<string, string>();
            string displayMember;
            string valueMember;
            foreach (System.Data.DataRow dr in _DataSource.Rows)
            {
                displayMember = dr[this.DisplayMember].ToString();
                valueMember = dr[this.ValueMember].ToString();
                // Display texts act as keys, so two rows with the same display text make Add throw
                // and stop the bind partway through.
                dic.Add(displayMember, valueMember);
            }

            foreach (string key in dic.Keys)
            {
                _CheckedListBox.Items.Add(key);
            }

            // Stored last, after the list has been refilled, for SelectedValues to look up.
            _CheckedListBox.Tag = dic;
        }


        #endregion



        #region Private Method
        /// <summary>
        /// Runs when the popup loses focus: writes the checked texts to the combo, hides the popup
        /// and the combo.
        /// </summary>
        private void _Form_Deactivate(object sender, EventArgs e)
        {
            this.SetText();
            // The owner is made topmost only while the popup hides, then restored to not topmost.
            _Form.Owner.TopMost = true;
            _Form.Hide();
            _Form.Owner.TopMost = false;
            this.Hide();
        }

        /// <summary>
        /// Joins the checked items' texts with commas. Example: checked "A" and "B" build "A,B,"
        /// and the trim gives "A,B"; nothing checked gives an empty string.
        /// </summary>
        public void SetText()
        {
            string text = string.Empty;
            List<object> tempList = new List<object>();

            for (int i = 0; i < _CheckedListBox.Items.Count; ++i)
            {
                if (_CheckedListBox.GetItemCheckState(i) == CheckState.Checked)
                {
                    tempList.Add(_CheckedListBox.Items[i]);
                }
            }

            foreach (var item in tempList)
            {
                text = text + item.ToString() + ",";
            }

            // Trim removes commas at both ends, including any at the start of the first item's
            // text or the end of the last.
            text = text.Trim(',');

            this.Text = text;
        }
        #endregion
    }

    public class CustomControlCommonLib
    {

        /// <summary>
        /// Tiles the source rectangle over the destination, each tile drawn at full source size.
        /// Columns advance while a whole tile still fits, else jump to the end: destWidth 10,
        /// srcWidth 4 draws at 0, 4 and 8. Rows advance only while two more rows fit: destHeight
        /// 10, srcHeight 4 draws rows at 0 and 4.
        /// </summary>
        public static void DrawImage(Graphics g, Image source, int destX, int destY, int destWidth, int destHeight, int srcX, int srcY, int srcWidth, int srcHeight)
        {
            for (int i = destY; i < (destY + destHeight); )
            {
                // 가로 방향으로...
                for (int j = destX; j < (destX + destWidth); )
                {
                    g.DrawImage(source, new Rectangle(j, i, srcWidth, srcHeight), srcX, srcY, srcWidth, srcHeight, GraphicsUnit.Pixel);

                    if ((j + srcWidth) <= (destX + destWidth))
                    {
                        j = j + srcWidth;
                    }
                    else if ((j + srcWidth) > (destX + destWidth))
                    {
                        j = destX + destWidth;
                    }
                }
                if ((i + (srcHeight * 2)) <= (destY + destHeight))
                {
                    i = i + srcHeight;
                }
                else if ((i + (srcHeight * 2)) > (destY + destHeight))
                {
                    i = (destY + destHeight);
                }
            }
        }

        /// <summary>
        /// Same tiling as DrawImage, but columns also use the two-tile test: destWidth 10, srcWidth
        /// 4 draws columns at 0 and 4 only.
        /// </summary>
        public static Image MakeImage(Graphics g, Image source, int destX, int destY, int destWidth, int destHeight, int srcX, int srcY, int srcWidth, int srcHeight)
        {

            // 세로 방향으로...
            for (int i = destY; i < (destY + destHeight); )
            {
                // 가로 방향으로...
                for (int j = destX; j < (destX + destWidth); )
                {
                    g.DrawImage(source, new Rectangle(j, i, srcWidth, srcHeight), srcX, srcY, srcWidth, srcHeight, GraphicsUnit.Pixel);

                    if ((j + (srcWidth * 2)) <= (destX + destWidth))
                    {
                        j = j + srcWidth;
                    }
                    else if ((j + (srcWidth * 2)) > (destX + destWidth))
                    {
                        j = destX + destWidth;
                    }
                }
                if ((i + (srcHeight * 2)) <= (destY + destHeight))
                {
                    i = i + srcHeight;
                }
                else if ((i + (srcHeight * 2)) > (destY + destHeight))
                {
                    i = (destY + destHeight);
                }
            }
            // Returns the source argument itself; the tiled result exists only on whatever surface
            // g draws to.
            return source;
        }

    }

    /// <summary>
    /// Borderless form kept out of the taskbar, with one extra extended window style bit set when
    /// its window is created.
    /// </summary>
    public class FormWithoutProcess : Form
    {
        public FormWithoutProcess()
            : base()
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams Result = base.CreateParams;
                // ORs the bit into the style that base computes, keeping every style already set
                // there.
                Result.ExStyle |= 0x80;
                return Result;
            }
        }
    }
}
