using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace CommonCustomControlLib
{
    /// <summary>
    /// The skinned scroll bar of the drop-down lists: CustomVScrollBar2 under the name the lists
    /// use, with the extended-list flag they pass on.
    /// </summary>
    public class CustomVScrollBar : CustomVScrollBar2
    {
        public bool ExType { get; set; }
    }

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

    /// <summary>
    /// Design-time support of the skinned scroll bars (the designer's default behaviour).
    /// </summary>
    internal class ScrollBarControlDesigner : ControlDesigner
    {
    }

    /// <summary>
    /// The tiling helper of the skins under its other name (see CustomControlLib.DrawImage).
    /// </summary>
    public static class CommonImgLib
    {
        public static void DrawImage(Graphics g, Image source, int dx, int dy, int dw, int dh, int sx, int sy, int sw, int sh)
        {
            CustomControlLib.DrawImage(g, source, dx, dy, dw, dh, sx, sy, sw, sh);
        }
    }

    /// <summary>
    /// Borderless text box of the skinned text boxes; BackAlpha is the opacity (0-255) of its
    /// back colour over the frame, applied where the box supports a see-through back.
    /// </summary>
    public class AlphaBlendTextBox : TextBox
    {
        public int BackAlpha { get; set; } = 255;
    }

    /// <summary>
    /// Panel around an event-type tree that sizes the tree to its nodes, so the panel scrolls
    /// instead of the tree.
    /// </summary>
    public class CustomScrollTree : Panel
    {
        public EventTreeView treeView;

        public CustomScrollTree()
        {
            AutoScroll = true;
            treeView = new EventTreeView();
            treeView.Location = new Point(0, 0);
            treeView.Scrollable = false;
            Controls.Add(treeView);
        }

        /// <summary>
        /// Makes the tree as tall as its visible nodes and at least as wide as the panel.
        /// </summary>
        public void ChangeTreeSize()
        {
            int nRows = 0;
            foreach (TreeNode node in treeView.Nodes)
                nRows += CountVisible(node);
            treeView.Size = new Size(Math.Max(ClientSize.Width, treeView.GetTreeWidth()), Math.Max(ClientSize.Height, (nRows + 1) * treeView.ItemHeight));
        }

        private static int CountVisible(TreeNode node)
        {
            int n = 1;
            if (node.IsExpanded)
                foreach (TreeNode child in node.Nodes)
                    n += CountVisible(child);
            return n;
        }
    }

    /// <summary>
    /// Event viewer tree: gives each event type the node type its icon is drawn with.
    /// </summary>
    public class EventTreeView : CustomTreeView
    {
        public EventTreeView()
            : base((int)TreeStyle.EVENT_VIEWER)
        {
        }

        public NODETYPE GetNodeType(CommonLib.LOG_TYPE nType)
        {
            string strName = nType.ToString();
            if (strName.Contains("MOTION") || strName.StartsWith("MD_EVENT"))
                return NODETYPE.MOTION_DETECT;
            if (strName.Contains("VIDEO_LOSS") || strName.Contains("SIGNAL_INPUT") || strName.Contains("CAM_LOST"))
                return NODETYPE.VIDEO_LOSS;
            if (strName.Contains("PASSING"))
                return NODETYPE.VA_PASSING;
            if (strName.Contains("ENTERING"))
                return NODETYPE.VA_ENTERING;
            if (strName.Contains("EXITING"))
                return NODETYPE.VA_EXITING;
            if (strName.Contains("DISAPPEARING"))
                return NODETYPE.VA_DISAPPEARING;
            if (strName.Contains("APPEARING"))
                return NODETYPE.VA_APPEARING;
            if (strName.Contains("SCENE_CHANG"))
                return NODETYPE.VA_SCENECHANGE;
            if (strName.Contains("TRACKING"))
                return NODETYPE.VA_TRACKING;
            if (strName.Contains("FACE"))
                return NODETYPE.VA_FACEDETECTING;
            if (strName.Contains("AUDIO"))
                return NODETYPE.AUDIODTECTION;
            if (strName.Contains("RFID"))
                return NODETYPE.RFID;
            if (strName.Contains("DEFOCUSED"))
                return NODETYPE.DEFOCUSED;
            if (strName.Contains("ALRAM_OUT"))
                return NODETYPE.EVENT_TYPE_ALARMOUT;
            if (strName.Contains("CAMERA"))
                return NODETYPE.CAMERA_SYSTEM;
            if (strName.Contains("SSM") || strName.Contains("TSM"))
                return NODETYPE.TSM_SYSTEM;
            return NODETYPE.EVENT_TYPE_DEVICE;
        }
    }
}
