/*
 * Custom DataGridView cells and columns that draw radio buttons, check boxes and progress bars
 * themselves instead of relying on the grid's editing. The radio and check box cells keep private
 * checked and Cap flags that callers set through properties. Paint then picks one frame from a
 * four-frame sprite strip in the resources and draws it with CommonImgLib.DrawImage, centred
 * horizontally at the cell's top edge. The progress bar cell takes everything it draws from its
 * Tag string at paint time. The column classes install these cells as templates and mark
 * themselves read-only, so the grid does not edit their cells.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using CommonLib;
using CommonCustomControlLib.Properties;


namespace CommonCustomControlLib
{
    #region CustomDataGridView RadioButton
    ////////////////////////////////////////////////////////////
    ////Custom'DataGridView'RadioButton

    public class CustomDataGridViewRadioButtonCell : DataGridViewImageCell
    {
        /// <summary>
        /// Painted state, kept apart from the cell's Value, and changed only through the CHECKED
        /// setter.
        /// </summary>
        private Boolean _checked = false;
        public Boolean CHECKED
        {
            set
            {
                // A Tag of -1 marks the cell as unavailable: setting CHECKED then clears Cap and
                // leaves the checked state unchanged. Tag must be an int or null here, otherwise
                // the cast throws.
                if (this.Tag != null && (int)this.Tag == -1)
                {
                    this._isCap = false;
                    return;
                }
                this._checked = value;
            }
            get { return this._checked; }
        }

        /// <summary>
        /// True shows the checked or unchecked frame. False makes Paint show the fourth frame of
        /// the unselected strip, whatever CHECKED holds.
        /// </summary>
        private Boolean _isCap = true;
        public Boolean Cap
        {
            get { return this._isCap; }
            // Setting Cap directly skips the Tag check, so Cap can be turned back on for a cell
            // whose Tag is -1.
            set { this._isCap = value; }
        }

        /// <summary>
        /// Both bitmaps are horizontal strips of four equal frames. Paint reads only the first
        /// frame of each and the fourth frame of unselectImage.
        /// </summary>
        Bitmap selectImage;
        Bitmap unselectImage;
        public CustomDataGridViewRadioButtonCell()
        {
            selectImage = Resources.setup_radio_select;
            unselectImage = Resources.setup_radio;
        }
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds,
                           int rowIndex, DataGridViewElementStates elementState, Object value,
                           Object formattedValue, String errorText, DataGridViewCellStyle cellStyle,
                           DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            // Example: with a 64px-wide strip each frame is 16px. In an 80px-wide cell the frame
            // is drawn at X + 40 - 8, so 32px from the cell's left edge.
            if (this._isCap == true)
            {
                if (this._checked == true)
                {

                    // Centring subtracts Width/8, which is half of one frame (Width/4). Drawing
                    // starts at the cell's top edge with no vertical centring.
                    CommonImgLib.DrawImage(graphics, selectImage, cellBounds.X + cellBounds.Width / 2 - selectImage.Width / 8, cellBounds.Y, selectImage.Width / 4, selectImage.Height, 0, 0, selectImage.Width / 4, selectImage.Height);
                }
                else
                {
                    CommonImgLib.DrawImage(graphics, unselectImage, cellBounds.X + cellBounds.Width / 2 - unselectImage.Width / 8, cellBounds.Y, unselectImage.Width / 4, unselectImage.Height, 0, 0, unselectImage.Width / 4, unselectImage.Height);
                }
            }
            else
            {
                // A source X of 3 * Width / 4 picks the last frame. For a 64px strip, that reads
                // source pixels 48 to 64.
                CommonImgLib.DrawImage(graphics, unselectImage, cellBounds.X + cellBounds.Width / 2 - unselectImage.Width / 8, cellBounds.Y, unselectImage.Width / 4, unselectImage.Height, 3 * unselectImage.Width / 4, 0, unselectImage.Width / 4, unselectImage.Height);
            }

        }
    }
    #endregion

    #region Custom DataGridView CheckBox
    ///////////////////////////////////////////////
    //Custom'DataGridView'CheckBox

    public class CustomDataGridViewCheckBoxCell : DataGridViewImageCell
    {
        private Boolean _checked = false;
        public Boolean CHECKED
        {
            set
            {
                // Same Tag rule as the radio cell: a Tag of -1 turns Cap off and discards the new
                // value, and a non-int Tag makes the cast throw.
                if (this.Tag != null && (int)this.Tag == -1)
                {
                    this._isCap = false;
                    return;
                }
                this._checked = value;
            }
            get { return this._checked; }
        }

        private Boolean _isCap = true;
        public Boolean Cap
        {
            get { return this._isCap; }
            set { this._isCap = value; }
        }

        Bitmap selectImage;
        Bitmap unselectImage;
        public CustomDataGridViewCheckBoxCell()
        {
            // The cell's own style sets a white background behind the drawn frame.
            this.Style.BackColor = Color.White;
            selectImage = Resources.popup_check_select;
            unselectImage = Resources.popup_check_unselect;
        }
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds,
                           int rowIndex, DataGridViewElementStates elementState, Object value,
                           Object formattedValue, String errorText, DataGridViewCellStyle cellStyle,
                           DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // The select image is passed as the cell value, so the base cell has an image to paint
            // even when the bound value is empty.
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, this.selectImage, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            // Frame choice matches the radio cell: frame 0 of selectImage when checked, frame 0 of
            // unselectImage when unchecked, and frame 3 of unselectImage when Cap is off.
            if (this._isCap == true)
            {
                if (this._checked == true)
                {

                    CommonImgLib.DrawImage(graphics, selectImage, cellBounds.X + cellBounds.Width / 2 - selectImage.Width / 8, cellBounds.Y, selectImage.Width / 4, selectImage.Height, 0, 0, selectImage.Width / 4, selectImage.Height);
                }
                else
                {
                    CommonImgLib.DrawImage(graphics, unselectImage, cellBounds.X + cellBounds.Width / 2 - unselectImage.Width / 8, cellBounds.Y, unselectImage.Width / 4, unselectImage.Height, 0, 0, unselectImage.Width / 4, unselectImage.Height);
                }
            }
            else
            {
                CommonImgLib.DrawImage(graphics, unselectImage, cellBounds.X + cellBounds.Width / 2 - unselectImage.Width / 8, cellBounds.Y, unselectImage.Width / 4, unselectImage.Height, 3 * unselectImage.Width / 4, 0, unselectImage.Width / 4, unselectImage.Height);
            }

        }
    }
    #endregion

    #region Custom DateGridView ProgressBar
    /// <summary>
    /// Draws a progress bar from Tag. "percent#label" gives a bar and both texts, and a Tag without
    /// '#' is drawn as plain text. Tag must be a string, and the part before '#' must parse as an
    /// int.
    /// </summary>
    public class CustomDataGridViewProgressBarCellEx : DataGridViewImageCell
    {
        /// <summary>
        /// Holds no state of its own, so each repaint reflects the current Tag.
        /// </summary>
        public CustomDataGridViewProgressBarCellEx()
        {
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds,
                                        int rowIndex, DataGridViewElementStates elementState, Object value,
                                        Object formattedValue, String errorText, DataGridViewCellStyle cellStyle,
                                        DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);


            // A null Tag leaves only what base.Paint drew.
            if (this.Tag != null)
            {
                // Only s[0] and s[1] are read. In "50#a#b" the label is "a" and "#b" is dropped,
                // and "50#" draws an empty label.
                string[] s = ((string)this.Tag).Split(new char[] { '#' });

                if (s.Length > 1)
                {
                    // A non-numeric prefix such as "x#ok" makes int.Parse throw a FormatException
                    // during painting.
                    int nv = int.Parse(s[0]);

                    // The bar is scaled at half a pixel per percent, so 100% fills 50px inside the
                    // 53x13 frame. Example: "60#ok" fills 30px.
                    int nv2 = nv / 2;
                    string stag = s[1];

                    // The frame has a fixed size at the cell's top-left corner whatever the cell
                    // size. The fill is inset 2px inside it.
                    graphics.DrawRectangle(Pens.Gray, cellBounds.X, cellBounds.Y, 53, 13);

                    SolidBrush aa = new SolidBrush(Pens.Gray.Color);
                    // The percent is not clamped. 120 gives a 60px fill, wider than the 53px
                    // frame, and a negative percent gives a negative width.
                    graphics.FillRectangle(aa, (cellBounds.X + 2), (cellBounds.Y + 2), nv2, 10);


                    SolidBrush bb = new SolidBrush(Color.FromArgb(213, 213, 213));

                    // The percent text sits 15px in, on top of the bar.
                    graphics.DrawString(nv.ToString() + "%", new Font("Tahoma", 8), bb, cellBounds.X + 15, cellBounds.Y);


                    SolidBrush cc = new SolidBrush(Color.FromArgb(213, 213, 213));

                    // The label starts at X + 55, just right of the 53px frame, so it needs a cell
                    // wide enough to show it.
                    graphics.DrawString(stag, new Font("Tahoma", 8), cc, cellBounds.X + 55, cellBounds.Y);

                    aa.Dispose();
                    bb.Dispose();
                    cc.Dispose();


                }
                else
                {
                    // Without '#' the whole Tag is drawn as text at the cell's left edge, with no
                    // frame or bar.
                    string stag = (string)this.Tag;

                    SolidBrush cc = new SolidBrush(Color.FromArgb(213, 213, 213));

                    graphics.DrawString(stag, new Font("Tahoma", 8), cc, cellBounds.X , cellBounds.Y);
                    cc.Dispose();
                }


            }
        }
    }
    #endregion


    #region CustomDataGridViewTextBoxColumn
    public class CustomDataGridViewTextBoxColumn : DataGridViewTextBoxColumn
    {
        public CustomDataGridViewTextBoxColumn()
        {
            // The grid builds this column's cells by cloning CellTemplate, so each cell is a
            // CustomDataGridViewTextBoxCell.
            this.CellTemplate = new CustomDataGridViewTextBoxCell();
            this.ReadOnly = true;
        }
    }
    #endregion

    #region CustomDataGridViewColumn RadioButton
    public class CustomDataGridViewRadioButtonColumn : DataGridViewImageColumn
    {
        public CustomDataGridViewRadioButtonColumn()
        {
            // ReadOnly stops the grid from editing the cells. A null NullValue suppresses the
            // stock placeholder image for empty cells.
            this.CellTemplate = new CustomDataGridViewRadioButtonCell();
            // Because the column is read-only, CHECKED and Cap change only when code sets them.
            this.ReadOnly = true;
            this.DefaultCellStyle.NullValue = null;
        }
    }
    #endregion

    #region CustomDataGridViewColumn CheckBox
    public class CustomDataGridViewCheckBoxColumn : DataGridViewImageColumn
    {
        public CustomDataGridViewCheckBoxColumn()
        {
            // Same setup as the radio column: cloned template cells, no editing and no placeholder
            // image for null values.
            this.CellTemplate = new CustomDataGridViewCheckBoxCell();
            this.ReadOnly = true;
            this.DefaultCellStyle.NullValue = null;
        }
    }
    #endregion

}
