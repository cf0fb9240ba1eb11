using System;
using System.Drawing;
using System.Windows.Forms;

namespace CommonCustomControlLib
{
    /// <summary>
    /// The skinned scroll bar of the time line list: CustomVScrollBar2 with the members of a
    /// standard scroll bar (LargeChange, arrow images, channel colour) and a Scroll event raised
    /// with every change of Value.
    /// </summary>
    public class CustomVScrollEx : CustomVScrollBar2
    {
        private int _OldValue;

        public Color ChannelColor { get; set; }
        public Image UpArrowImage { get; set; }
        public Image DownArrowImage { get; set; }
        public Image ThumbShadowImage { get; set; }
        public int LargeChange { get; set; }

        public CustomVScrollEx(int nStyle)
        {
            ValueChanged += CustomVScrollEx_ValueChanged;
        }

        private void CustomVScrollEx_ValueChanged(object sender, EventArgs e)
        {
            ScrollEventArgs args = new ScrollEventArgs(ScrollEventType.ThumbPosition, _OldValue, Value, ScrollOrientation.VerticalScroll);
            _OldValue = Value;
            OnScroll(args);
        }
    }
}
