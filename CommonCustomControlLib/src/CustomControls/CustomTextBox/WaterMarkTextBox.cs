/*
 * Shows hint text (grey by default) over an empty text box by placing a child Panel on it whose
 * Paint handler draws the hint string while the box lacks focus. The panel exists only while the
 * text is empty: DrawWaterMark adds it, RemoveWaterMark takes it off, and the Enter, Leave and
 * TextChanged handlers choose between the two from TextLength. Invalidating the box is passed on
 * to the panel, so setting the hint text, colour or font repaints it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CommonCustomControlLib.CustomControls.CustomTextBox
{
    public class WaterMarkTextBox : TextBox
    {
        /// <summary>
        /// The hint string; until WaterMark is set the panel draws an empty string.
        /// </summary>
        protected string m_waterMarkText = "";
        protected Color m_waterMarkActiveColor;

        private Panel m_waterMarkContainer;
        private Font m_waterMarkFont;
        private SolidBrush m_waterMarkBrush;

        public WaterMarkTextBox()
        {
            this.Initialize();
        }

        private void Initialize()
        {
            m_waterMarkActiveColor = Color.Gray;
            // The hint font is the box's Font at construction; later assignments to Font leave it
            // unchanged, and only the WaterMarkFont setter replaces it.
            m_waterMarkFont = this.Font;
            m_waterMarkBrush = new SolidBrush(m_waterMarkActiveColor);
            m_waterMarkContainer = null;

            // Runs before the handlers are hooked; with no text yet, this adds the panel at once.
            DrawWaterMark();

            this.Enter += new EventHandler(this.ThisHasFocus);
            this.Leave += new EventHandler(this.ThisWasLeaved);
            this.TextChanged += new EventHandler(ThisTextChanged);
            this.KeyDown += new KeyEventHandler(WaterMarkTextBox_KeyDown);
        }

        private void WaterMarkTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                Focus();
            }
        }

        public void RemoveWaterMark()
        {
            if (m_waterMarkContainer != null)
            {
                this.Controls.Remove(m_waterMarkContainer);
                m_waterMarkContainer = null;
            }
        }

        public void DrawWaterMark()
        {
            // The null check keeps repeated calls from OnPaint, Leave and TextChanged from
            // stacking a second panel.
            if ((m_waterMarkContainer == null) && (this.TextLength <= 0))
            {
                m_waterMarkContainer = new Panel();
                m_waterMarkContainer.Paint += new PaintEventHandler(waterMarkContainer_Paint);
                m_waterMarkContainer.Invalidate();
                m_waterMarkContainer.Click += new EventHandler(waterMarkContainer_Click);
                this.Controls.Add(m_waterMarkContainer);
            }
        }

        private void waterMarkContainer_Click(object sender, EventArgs e)
        {
            this.Focus();
        }

        private void waterMarkContainer_Paint(object sender, PaintEventArgs e)
        {
            // Layout is redone on each paint so the panel follows the box's size: a 120x24 box
            // gets a 98x19 panel at (2,2), leaving the right 20 pixels and bottom 3 pixels
            // uncovered.
            m_waterMarkContainer.Location = new Point(2, 2);
            m_waterMarkContainer.Height = this.Height - 5;
            m_waterMarkContainer.Width = this.Width - 22;
            m_waterMarkContainer.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            // Nothing is drawn while the box or any child has focus.
            if (!this.ContainsFocus)
            {
                using (Graphics g = e.Graphics)
                {
                    // The point (-2,1) is relative to the panel, which sits at (2,2), so the text
                    // starts at (0,3) in the box.
                    g.DrawString(m_waterMarkText, m_waterMarkFont, m_waterMarkBrush, new PointF(-2, 1));
                }
            }
        }

        private void ThisHasFocus(object sender, EventArgs e)
        {
            // The brush used by the Paint handler is rebuilt from WaterMarkActiveForeColor here,
            // on each Enter.
            m_waterMarkBrush = new SolidBrush(m_waterMarkActiveColor);
            if (this.TextLength <= 0)
            {
                // An empty box loses its panel on focus so typing starts on the bare text box.
                RemoveWaterMark();
            }
        }

        private void ThisWasLeaved(object sender, EventArgs e)
        {
            if (this.TextLength > 0)
            {
                RemoveWaterMark();
            }
            else
            {
                // Leaving with empty text brings the panel back; Invalidate then repaints it
                // through OnInvalidated.
                DrawWaterMark();
                this.Invalidate();
            }
        }

        private void ThisTextChanged(object sender, EventArgs e)
        {
            if (this.TextLength > 0)
            {
                RemoveWaterMark();
            }
            else
            {
                DrawWaterMark();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawWaterMark();
        }

        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            base.OnInvalidated(e);
            // The panel is a separate child control, so it repaints only when invalidated itself.
            if (m_waterMarkContainer != null)
            {
                m_waterMarkContainer.Invalidate();
            }
        }

        public String WaterMark
        {
            get
            {
                return m_waterMarkText;
            }
            set
            {
                m_waterMarkText = value;
                // Reaches the panel through OnInvalidated, so the new text shows at once.
                this.Invalidate();
            }
        }

        public Color WaterMarkActiveForeColor
        {
            get
            {
                return m_waterMarkActiveColor;
            }
            set
            {
                m_waterMarkActiveColor = value;
                this.Invalidate();
            }
        }

        public Font WaterMarkFont
        {
            get
            {
                return m_waterMarkFont;
            }
            set
            {
                m_waterMarkFont = value;
                this.Invalidate();
            }
        }
    }
}
