/*
 * Chooses the node type, and so the tree icon, for an event log type. It searches the enum
 * member's name for fixed substrings in a fixed order, the first match wins, and anything
 * unmatched is a device event. The constructor only passes the event-viewer style to
 * CustomTreeView.
 */
namespace CommonCustomControlLib
{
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
            // A value with no named member becomes digits, which match nothing and give
            // EVENT_TYPE_DEVICE.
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
            // Must come before the APPEARING test, since "DISAPPEARING" contains "APPEARING".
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
            // Tested late, so a name holding both CAMERA and MOTION is a motion node.
            if (strName.Contains("CAMERA"))
                return NODETYPE.CAMERA_SYSTEM;
            if (strName.Contains("SSM") || strName.Contains("TSM"))
                return NODETYPE.TSM_SYSTEM;
            return NODETYPE.EVENT_TYPE_DEVICE;
        }
    }
}
