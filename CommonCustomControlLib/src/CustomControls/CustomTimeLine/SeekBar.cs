using System.Drawing;
using System.Windows.Forms;

namespace CommonCustomControlLib.CustomControls.CustomTimeLine
{
    /// <summary>
    /// The thin vertical marker a time line moves over its play position or an event.
    /// </summary>
    public class SeekBar : Control
    {
        private Color _SeekBarColor = Color.Red;

        public SeekBar()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
        }

        public void SetSeekBarColor(Color color)
        {
            _SeekBarColor = color;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (SolidBrush br = new SolidBrush(_SeekBarColor))
                e.Graphics.FillRectangle(br, 0, 0, Width, Height);
        }
    }
}
