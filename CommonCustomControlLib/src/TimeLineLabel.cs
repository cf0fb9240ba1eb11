using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace CommonCustomControlLib
{
    /// <summary>
    /// One cell (camera name, start or end time) of a row of the search result list.
    /// </summary>
    public class TimeLineLabel : Label
    {
        public Color BgColor
        {
            get { return BackColor; }
            set { BackColor = value; }
        }

        /// <summary>
        /// Hands the cell's clicks and drags to the row: select on click, play on double click,
        /// drag out to start playback.
        /// </summary>
        public void SetEvt(TimeLineInfoItem item)
        {
            MouseClick += item.Box_Click;
            MouseDoubleClick += item.Box_DClick;
            MouseDown += item.Item_MouseDown;
            MouseUp += item.Item_MouseUp;
        }
    }

    /// <summary>
    /// Compares in reverse order of the default comparer.
    /// </summary>
    public class SortReverserClass : IComparer
    {
        public int Compare(object x, object y)
        {
            return Comparer.Default.Compare(y, x);
        }
    }
}
