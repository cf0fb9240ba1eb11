/*
 * Owner-draws a tree whose per-node state is a NodeInfo struct kept in each TreeNode.Tag, and
 * turns presses on the drawn check boxes, radio buttons and expander arrows into state changes.
 * OnPaint calls DrawNode, which walks visible and expanded nodes, takes an icon index from
 * GetImageNumber and lays out check box, radio, arrow, icon and text from left to right.
 * OnMouseDown and OnMouseClick repeat that width arithmetic to hit-test, so a layout change has to
 * be made in all three places. Hover, multi-selection and selection fields are shared between the
 * mouse handlers and the painter, and GetTreeWidth reruns DrawNode without paint arguments to
 * measure.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using System.Resources;
using System.Collections;
using CommonLib;

namespace CommonCustomControlLib
{
    //========================================================
    // class : CustomTreeView
    //========================================================
    public class CustomTreeView : TreeView
    {
        #region Member-variables
        //--------------------------------------------------------
        // Member-variables
        //--------------------------------------------------------
        public static Image[]                 ExpanderImageSet        = null;
        /// <summary>
        /// Icon strips picked by the index GetImageNumber returns. That method hard-codes positions
        /// up to 138, so entries can only be appended, or else every number there has to be
        /// renumbered with them. Some resources appear at more than one position. Being static, the
        /// array is shared by every instance and filled once by the first constructor.
        /// </summary>
        public static Image[]                 TreeImageSet            = null;
        /// <summary>
        /// Check box strips: DrawNode draws entry 1 for a checked node and entry 0 otherwise. A
        /// quarter of entry 0's width plus 5 pixels is the horizontal slot a check box takes.
        /// DrawNode, OnMouseDown and OnMouseClick all use that same slot width. The radio hit test
        /// in OnMouseDown also measures its x range with this set.
        /// </summary>
        public static Image[]                 CheckBoxImageSet        = null;
        /// <summary>
        /// Radio button strips, chosen the same way: entry 1 for a checked node and entry 0
        /// otherwise. A quarter of entry 0's width plus 5 pixels is the radio slot. It is added to
        /// the layout when a node's type matches m_RadioBtnNodeType, and DrawNode also reserves it
        /// when the node's NodeCtrlType is RADIO.
        /// </summary>
        public static Image[]                 RadioBtnImageSet        = null;

        /// <summary>
        /// Set once the first constructor has filled the four static image arrays, so later
        /// instances reuse them instead of reading the resources again. Nothing in this class
        /// resets it.
        /// </summary>
        public static bool                    bTreeNodeImageLoaded    = false;

        /// <summary>
        /// Six text colors per style, indexed in DrawNode by nTextForeColorSet. Index 0 is plain, 1
        /// hovered, 2 selected, 3 camera off, and 5 shown on a tile. Index 4 covers no status, no
        /// authority, disabled, disconnected, and any node while the control is disabled. A
        /// constructor style outside TreeStyle leaves this array null.
        /// </summary>
        public Color[]                        TextForeColorSet        = null;
        /// <summary>
        /// Row fill colors, indexed by nNodeStatus in DrawNode: 0 behind a hovered node, 1 behind a
        /// selected or multi-selected node. No fill is drawn while nNodeStatus is -1 or while the
        /// control is disabled.
        /// </summary>
        public Color[]                        BackForeColorSet        = null;

        /// <summary>
        /// When true, every node except FED_SM gets a check box that is drawn and clickable. In
        /// that case m_CheckBoxNodeType is not consulted for check boxes, because the type-mask
        /// tests are the else branches of this test.
        /// </summary>
        public bool                           IsCheckBox              = false;
        /// <summary>
        /// Lets a check box toggle whatever the node's status is. Without it, OnMouseDown toggles
        /// only for the statuses listed in each check box branch.
        /// </summary>
        public bool                           IsCheckBoxAllWays       = false;
        public bool                           IsVScroll               = false;
        /// <summary>
        /// Switches DrawNode's highlight rules to NodeMultiSelected and turns on Ctrl and Shift
        /// handling in OnMouseDown. When false, only the TreeView's own SelectedNode gets the
        /// selected highlight.
        /// </summary>
        public bool                           IsMultiSelection        = false;

        /// <summary>
        /// Node under the pointer, refreshed by OnMouseMove and OnMouseUp, which also set its
        /// NodeOvered flag. DrawNode clears that flag after drawing the node, so a hover mark lasts
        /// one paint unless something sets it again.
        /// </summary>
        public TreeNode                       overedNode              = null;

        /// <summary>
        /// Node last pressed in OnMouseDown, or the newly selected leaf recorded by OnAfterSelect.
        /// OnMouseMove reports it through OnNodeDrag, and OnMouseClick refills it when a press on
        /// empty space cleared it.
        /// </summary>
        public TreeNode                       m_SelectedNode          = null;
        /// <summary>
        /// SelectedNode as it was before the pending change, written by OnBeforeSelect and by
        /// DrawNode. OnAfterSelect compares against it. DrawNode uses it together with
        /// m_TopBeforeNode to notice when the selection and the scroll position have both moved.
        /// </summary>
        private TreeNode                      m_SelectedBeforeNode    = null;
        /// <summary>
        /// TopNode seen at the previous paint, kept so DrawNode can tell when the first visible
        /// node has changed.
        /// </summary>
        private TreeNode                      m_TopBeforeNode         = null;

        public bool                           bExpandAll              = false;
        public bool                           bCollapseAll            = false;

        /// <summary>
        /// Widest right edge found by the measuring pass of DrawNode. DrawNode only ever raises it,
        /// which is why GetTreeWidth sets it to zero first.
        /// </summary>
        public int                            TreeWidth               = 0;
        /// <summary>
        /// Bit mask of NODETYPE values that get a check box when IsCheckBox is false; 0 turns the
        /// feature off. A node qualifies when its type shares any bit with the mask. Example:
        /// DEVICE | CAMERA is 0x6, so a CAMERA node (0x4) gives 0x6 &amp; 0x4 = 0x4 &gt; 0 and gets
        /// a check box.
        /// </summary>
        public NODETYPE                       m_CheckBoxNodeType      = NODETYPE.NONE;
        /// <summary>
        /// Bit mask of NODETYPE values that get a radio button, tested the same way as
        /// m_CheckBoxNodeType. Pressing one such node in OnMouseDown unchecks its checked siblings
        /// that have a different Name.
        /// </summary>
        public NODETYPE                       m_RadioBtnNodeType      = NODETYPE.NONE;

        /// <summary>
        /// Backs bEnableDrawNodes. While it is false, OnPaint skips node drawing entirely and only
        /// the base painting runs.
        /// </summary>
        private bool                          m_bEnableDrawNodes      = true;

        private bool                          NowShortName            = false;
        private bool                          NowEntered              = false;
        /// <summary>
        /// Shown by OnMouseMove with the hovered node's ToolTipText and hidden whenever the hovered
        /// node changes. It is created in the constructor and disposed in Dispose.
        /// </summary>
        private ToolTip                       TreeNodeTooltip         = null;
        private TreeNode                      TempNode                = null;
        /// <summary>
        /// Previous hover target, used only to detect that the pointer has moved onto another node
        /// so the tooltip can be hidden.
        /// </summary>
        private TreeNode                      tempNode                = null;
        /// <summary>
        /// Font for the node being drawn: the control Font, or TileFont for a node flagged
        /// NodeOnTile. GetActualNodeBound and MakeShortNodeName measure text with it, so their
        /// results reflect the last node DrawNode handled.
        /// </summary>
        private Font                          DrawFont                = null;
        /// <summary>
        /// Bold font for nodes on a tile. This control owns it and disposes it in Dispose.
        /// </summary>
        private Font                          TileFont                = new Font("Tahoma", 9, FontStyle.Bold);
        /// <summary>
        /// Set from the constructor argument; the constructor switch reads it to pick the colors.
        /// </summary>
        private TreeStyle                     m_TreeStyle;
        /// <summary>
        /// Nodes picked by Ctrl or Shift presses while IsMultiSelection is on; each one is also
        /// flagged NodeMultiSelected in its Tag. The list and the flags must change together, which
        /// OnMouseDown does by pairing SetMultiselect_Nodes with Add, Remove or Clear.
        /// </summary>
        public ArrayList                      m_CollectedNodes        = null;
        protected TreeNode                    m_lastNode              = null;
        /// <summary>
        /// Anchor for Shift range selection. It is set to the pressed node on every press without
        /// Shift, and to the single collected node when exactly one node is collected.
        /// </summary>
        protected TreeNode                    m_firstNode             = null;
        public bool                           m_bIsExpandCollapse     = false;
        /// <summary>
        /// Last pointer position inside the control, read by OnPaint to flag the hovered node again
        /// on any repaint. OnMouseLeave parks it at (-10, -10), outside the client area, so
        /// GetNodeAt finds nothing and no hover is drawn.
        /// </summary>
        private Point                         m_MouseMovePos          = new Point(-10, -10);
        #endregion

        public int                            ParentPlaneWidth        = 10;

        public delegate void DeleNodeMouseClick(object sender, MouseEventArgs e);
        /// <summary>
        /// Raised at the end of OnMouseClick, with the clicked node's NodeBound boxed as the sender
        /// and the original mouse arguments.
        /// </summary>
        public event DeleNodeMouseClick       OnNodeClick;

        public delegate void DeleNodeDrag(TreeNode DragedItem);
        /// <summary>
        /// Raised from OnMouseMove on every move while the left button is held and m_SelectedNode
        /// is set, passing that node each time.
        /// </summary>
        public event DeleNodeDrag             OnNodeDrag;

        /// <summary>
        /// Backs UseIcon. When it is false, DrawNode neither draws the type icon nor reserves its
        /// slot, so the text starts further left.
        /// </summary>
        private bool                          m_bUseIcon = true;

        public delegate void DeleFindAutoScroll(TreeNode NowTopNode);
        /// <summary>
        /// Called by DrawNode with the new TopNode when both the selection and the first visible
        /// node have changed since the previous paint. When it is null, no callback is made.
        /// </summary>
        public DeleFindAutoScroll             deleFindAutoScroll;

        /// <summary>
        /// Lets Dispose call itself again on the control's thread through Control.Invoke.
        /// </summary>
        private delegate void del_Dispose(bool disposing);

        public bool bEnableDrawNodes
        {
            get { return m_bEnableDrawNodes; }
            set { m_bEnableDrawNodes = value; }
        }

        public bool UseIcon
        {
            get { return m_bUseIcon; }
            set { m_bUseIcon = value; }
        }

        #region Enum-declarations
        //--------------------------------------------------------
        // Enum-declarations
        //--------------------------------------------------------
        public enum NODESTATUS
        {
            /// <summary>
            /// Connection and authority state held in NodeInfo.NodeStatus. GetImageNumber maps it
            /// to icon variants and DrawNode maps it to text color. With IsCheckBox on, a check box
            /// toggles only for CONNECT, DISCONNECT_PARENT_CONNECT, DISABLE_PARENT_CONNECT and
            /// CAMERA_OFF, and AUDIO_ON is read only for VOICEBROADCAST_CAMERA nodes.
            /// </summary>
            CONNECT               = 0,
            DISCONNECT            = 1,
            DISABLE               = 2,
            DISCONNECT_PARENT_CONNECT = 3,
            DISABLE_PARENT_CONNECT  = 4,
            CAMERA_OFF                = 5,
            NONE                      = 6,
            NONEAUTHO                 = 7,
            AUDIO_ON = 8,
            AUDIO_OFF = 9
        }
        
        public enum NODESUBTYPE 
        {
            /// <summary>
            /// Refines CAMERA, PTZ, ALARMOUT, ALARMBEEF and SENSOR nodes in GetImageNumber. A
            /// subtype that a case does not list leaves the icon index at 0.
            /// </summary>
            NONE        = 0,
            PTZ         = 1,
            BOX         = 2,
            BOX_PTZ     = 3,
            DOME        = 4,
            DOME_PTZ    = 5,
            PT_DRIVER   = 6,
            PT_DRIVER_PTZ   = 7,
            WIDE_LENS   = 8,
            IR          = 9,
            ID          = 10,
		    ACS		    = 11,
            SIREN       = 12,
            LIGHT       = 13,
		    DOOR		= 14,
        }

        public enum NODETYPE
        {
            /// <summary>
            /// The single-bit values from DEVICEGROUP to ALARMBEEF can be combined into
            /// m_CheckBoxNodeType and m_RadioBtnNodeType, which are tested with a bitwise AND. From
            /// ALARMAUX on, the values are plain sequential numbers that share bits with the
            /// earlier ones.
            /// </summary>
            NONE                    = 0x00000000,
            DEVICEGROUP             = 0x00000001,
            DEVICE                  = 0x00000002,
            CAMERA                  = 0x00000004,
            PTZ                     = 0x00000008,
            ALARMOUT                = 0x00000010,
            SENSOR                  = 0x00000020,
            USER_GROUP              = 0x00000040,
            USER                    = 0x00000080,
            SITE                    = 0x00000100,
            MEDIA_GATEWAY           = 0x00000200,
            SCHEDULE_BACKUP         = 0x00000400,
            LAYOUT                  = 0x00000800,
            MAP_LAYOUT              = 0x00001000,
            MAP_LAYOUT_GROUP        = 0x00002000,
            EVENT_ACTION            = 0x00004000,
            EVENT_TYPE              = 0x00008000,
            EVENT_TYPE_PRESET       = 0x00010000,
            EVENT_SUBTYPE_PRESET    = 0x00020000,
            VAM                     = 0x00040000,
            EVENT_TYPE_IV           = 0x00080000,
            EVENT_SUBTYPE_IV        = 0x00100000,
            SYSTEM                  = 0x00200000,
            VAM_CH                  = 0x00400000,
            ALARMOUT_ONOFF          = 0x00800000,
            OFS                     = 0x01000000,
            OPTICAL_ZONE            = 0x02000000,
            PC_DEVICE               = 0x04000000,
            NET_DEVICE              = 0x08000000,
            OPT_DEVICE              = 0x10000000,
            POW_DEVICE              = 0x20000000,
            ALARMBEEF               = 0x40000000,
            /// <summary>
            /// 0x111 is 0x100 + 0x10 + 0x1, the bits of SITE, ALARMOUT and DEVICEGROUP. A mask
            /// holding any of those three therefore also matches an ALARMAUX node.
            /// </summary>
            ALARMAUX                = 0x00000111,
            MOTION_DETECT           = 0x00000112,
            VIDEO_LOSS              = 0x00000113,
            VA_PASSING              = 0x00000114,
            VA_ENTERING             = 0x00000115,
            VA_EXITING              = 0x00000116,
            VA_APPEARING            = 0x00000117,
            VA_DISAPPEARING         = 0x00000118,
            VA_SCENECHANGE          = 0x00000119,
            VA_TRACKING             = 0x0000011A,
            VA_FACEDETECTING        = 0x0000011B,
            EVENT_TYPE_SENSOR       = 0x0000011C,
            EVENT_TYPE_ALARMOUT     = 0x0000011D,
            EVENT_TYPE_DEVICE       = 0x0000011E,
            TSM                     = 0x0000011F,
            TSM_SYSTEM              = 0x00000120,
            EVENT_ACTION_UNUSED     = 0x00000121,
            CONTROLLER              = 0x00000122,
            VIDEOWALL               = 0x00000123,
            RFID                    = 0x00000124,
            AUDIODTECTION           = 0x00000125,
            VOICE_BROADCAST_GROUP   = 0x00000126,
            VOICEBROADCAST_CAMERA   = 0x00000127,
            GIS_FAVORITE            = 0x00000128,
            GIS_SELECT_CAM          = 0x00000129,
            GIS_ROUTE               = 0x0000012A,
			CAMERA_SYSTEM			= 0x0000012B,
			HIGH_AVAILABILITY		= 0x0000012C,
			INTRUSION_DETECT		= 0x0000012D,
            INTRUSION_DETECT_SENSOR = 0x0000012E,
		    ACS				        = 0x0000012F,
            FED_SM                  = 0x00000130,
            EPOS                    = 0x00000131,
            GOOGLE_SPOT             = 0x00000132,
            GOOGLE_AREA             = 0x00000133,
            GOOGLE_ROUTE            = 0x00000134,
            GOOGLE_LAYER            = 0x00000135,
            GOOGLE_BUILDING         = 0x00000136,
            GOOGLE_FLOOR            = 0x00000137,
            GOOGLE_LINE             = 0x00000138,
            GOOGLE_ICON             = 0x00000139,
            DEFOCUSED               = 0x0000013A,
            INTERCOM                = 0x0000013B,
            INTERCOM_CONNECT        = 0x0000013C,
            INTERCOM_DISABLE        = 0x0000013D,
            INTERCOM_DISCONNECT     = 0x0000013E,
            INTERCOM_NORMAL         = 0x0000013F,
            INTERCOM_BUSY           = 0x00000140,
            CAMERA_DISCONNECT       = 0x00000141
        }

        public enum NODE_CONTROL_TYPE 
        {
            /// <summary>
            /// Only RADIO is read. DrawNode then draws a radio button in the first slot instead of
            /// applying the check box and mask rules. NONE and CHECK_BOX fall through to the mask
            /// rules.
            /// </summary>
            NONE = 0,
            CHECK_BOX = 1,
            RADIO = 2
        }

        public enum TreeStyle
        {
            /// <summary>
            /// Constructor style. The four values differ only in background and default text color,
            /// and SETUP is the only light variant.
            /// </summary>
            LIVE_SEARCH = 0,
            SETUP = 1,
            EVENT_VIEWER = 2,
            LIVE_REALTIME_EVENT = 3
        }
        #endregion

        /// <summary>
        /// Per-node state, stored boxed in TreeNode.Tag. Because it is a struct, each read unboxes
        /// a copy, so a change takes effect only after the modified copy is assigned back to Tag.
        /// Every handler here except DrawNode casts Tag without a null check, so each node needs
        /// one.
        /// </summary>
        public struct NodeInfo
        {
            public NODESTATUS        NodeStatus;
            public NODETYPE          NodeType;
            public NODESUBTYPE       NodeSubType;
            public bool              NowRecording;      // Node가 현재 Recording 상태인지 여부
            public bool              NowAlarmON;        // Node가 현재 Alarm ON 상태인지 여부
            public bool              NodeOvered;        // Node가 이미 선택되어 있는지 여부
            public bool              NodeMultiSelected; // Node가 Ctrl-다중노드 선택에 의해서 선택되었는지 여부
            public bool              NodeOnTile;        // Node의 Camera가 Tile상에 나타나는지 여부
            public string            tag;       // Node에 저장할 데이터
            /// <summary>
            /// Node에 저장할 CLIENT_LOG.CODE_LOG.SUB_LOG_TYPE 정보
            /// 이벤트(CODE_EVENT.SUB_EVENT_TYPE의 LOG_TYPE, LEVEL정보)
            /// </summary>
            public LOG_TYPE          nType;
            /// <summary>
            /// Node에 저장할 장치의 UID 정보
            /// </summary>
            public string            UID;
            public string            NodePID;           // Node의 상위 Node의 UID(노드를 검색하기 위함)
            /// <summary>
            /// Node에 저장할 권한정보
            /// </summary>
            public bool              Authority;
            public uint              CameraLevel;       // 카메라 권한 레벨
            public NODE_CONTROL_TYPE NodeCtrlType;
            public uint              nOrderingNumber;   // 동일 level에서 노드를 표시할 순서 정보(KKS, NAS display, MAP)
            public long              CreateTime;        // Node 생성시간
        };


        public struct NodeBound
        {
            /// <summary>
            /// Area of a node's icon and text in client pixels, built by GetActualNodeBound and
            /// handed to OnNodeClick subscribers.
            /// </summary>
            public int Left;
            public int Right;
            public int Top;
            public int Bottom;
        }

        //--------------------------------------------------------
        // function  : CustomTreeView
        // parameter : (int) style         : TreeStyle (LIVESEARCH, SETUP)
        // return    : None
        // description
        //     생성자
        //--------------------------------------------------------
        public CustomTreeView(int style)
	    {
            // UserPaint routes painting to OnPaint, where DrawNode renders every row. ResizeRedraw
            // repaints on resize. AllPaintingInWmPaint together with DoubleBuffer paints
            // off-screen in one pass, which avoids flicker.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                            ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
	        // The int is cast without validation. Only the four TreeStyle values configure colors
	        // in the switch below.
	        m_TreeStyle = (TreeStyle)style;

            // The four arrays are static, so this loading happens once for all instances.
            if (false == bTreeNodeImageLoaded)
            {
                TreeImageSet = new Image[]
                {
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_icon_group),
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_icon_dvr),
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_icon_camera),
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_icon_ptz),
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_icon_alarmout),
                    (global::CommonCustomControlLib.Properties.Resources.setup_tree_icon_sensor),
                    (global::CommonCustomControlLib.Properties.Resources.setup_tree_icon_admin),
                    (global::CommonCustomControlLib.Properties.Resources.setup_tree_icon_user),
                    (global::CommonCustomControlLib.Properties.Resources.setup_tree_icon_site),
                    (global::CommonCustomControlLib.Properties.Resources.setup_tree_icon_mediagateway),
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_icon_alarmout2),
                    (global::CommonCustomControlLib.Properties.Resources.setup_tree_icon_layout),
                    (global::CommonCustomControlLib.Properties.Resources.Live_tree_icon_LayoutGroup),
                    (global::CommonCustomControlLib.Properties.Resources.setup_tree_icon_map),
                    (global::CommonCustomControlLib.Properties.Resources.setup_icon_eventaction_check),
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_icon_alarmout2),
                    (global::CommonCustomControlLib.Properties.Resources.setup_tree_icon_preset),
                    (global::CommonCustomControlLib.Properties.Resources.setup_tree_icon_preset),
                    (global::CommonCustomControlLib.Properties.Resources.setup_tree_icon_vam),
                    (global::CommonCustomControlLib.Properties.Resources.setup_tree_icon_dvr_disable),
                    (global::CommonCustomControlLib.Properties.Resources.setup_tree_icon_cam_disable),
                    (global::CommonCustomControlLib.Properties.Resources.setup_tree_icon_alarm_disable),
                    (global::CommonCustomControlLib.Properties.Resources.setup_tree_icon_dvr_disconnect),
                    (global::CommonCustomControlLib.Properties.Resources.setup_tree_icon_cam_disconnect),
                    (global::CommonCustomControlLib.Properties.Resources.setup_tree_icon_alarm_disconnect),
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_icon_alarmout2),
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_icon_rec_camera),
                    (global::CommonCustomControlLib.Properties.Resources.setup_tree_icon_device_noright),
                    (global::CommonCustomControlLib.Properties.Resources.setup_tree_icon_camerasearch_noright),
                    (global::CommonCustomControlLib.Properties.Resources.setup_tree_icon_iv),
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_icon_noSearch),
                    (global::CommonCustomControlLib.Properties.Resources.bottomframe_icon_system),
                    (global::CommonCustomControlLib.Properties.Resources.setup_tree_icon_vam_ch),
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_icon_rec_ptz),
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_icon_ofs),
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_icon_optzone),
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_icon_pow),
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_icon_net),
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_icon_pc),
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_icon_ofs_err),
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_icon_pow_err),
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_icon_net_err),
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_icon_pc_err),
                    (global::CommonCustomControlLib.Properties.Resources.bottomframe_icon_motion),
                    (global::CommonCustomControlLib.Properties.Resources.bottomframe_icon_videoloss),
                    (global::CommonCustomControlLib.Properties.Resources.bottomframe_icon_passing),
                    (global::CommonCustomControlLib.Properties.Resources.setup_tree_icon_entering),
                    (global::CommonCustomControlLib.Properties.Resources.event_leftframe_icon_exiting),
                    (global::CommonCustomControlLib.Properties.Resources.event_leftframe_icon_appear_diappear),
                    (global::CommonCustomControlLib.Properties.Resources.event_leftframe_icon_appear_diappear),
                    (global::CommonCustomControlLib.Properties.Resources.bottomframe_icon_scene_change),
                    (global::CommonCustomControlLib.Properties.Resources.event_leftframe_icon_tracking),
                    (global::CommonCustomControlLib.Properties.Resources.event_leftframe_icon_facedetect),
                    (global::CommonCustomControlLib.Properties.Resources.bottomframe_icon_alram),
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_icon_alarmout),
                    (global::CommonCustomControlLib.Properties.Resources.bottomframe_icon_device),
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_icon_alarmbeep_onoff),
                    (global::CommonCustomControlLib.Properties.Resources.live_tree_icon_alarm_beep),
                    (global::CommonCustomControlLib.Properties.Resources.bottomframe_icon_ssm),
                    (global::CommonCustomControlLib.Properties.Resources.bottomframe_icon_ssmsystem),
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_icon_alarm_aux_onoff),
                    (global::CommonCustomControlLib.Properties.Resources.live_tree_icon_alarm_aux),
                    (global::CommonCustomControlLib.Properties.Resources.setup_icon_eventaction_uncheck),
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_tree_icon_audiodetection),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_icon_box),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_icon_box_ptz),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_camera_box_disable_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_camera_box_disconnect_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_camera_box_recording_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_camera_dome_nosearxh_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_icon_dome),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_icon_dome_ptz),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_camera_dome_disable_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_camera_dome_disconnect_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_camera_dome_recording_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_camera_dome_nosearxh_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_icon_housing),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_icon_housing_ptz),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_camera_housing_disable_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_camera_housing_disconnect_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_camera_housing_recording_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_camera_housing_nosearch_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_camera_fisheye_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_camera_fisheye_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_camera_fisheye_disable_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_camera_fisheye_diconnect_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_camera_fisheye_recording_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_camera_fisheye_nosearch_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_alarm_lightstick_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_alram_lightstock_disable_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_alram_lightstock_disconnect_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_alram_lightstock_on_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_alarm_sound_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_alarm_sound_disable_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_alarm_sound_disconnect_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_alarm_sound_on_console),
                    (global::CommonCustomControlLib.Properties.Resources.live_tree_icon_sensor),
                    (global::CommonCustomControlLib.Properties.Resources.live_tree_icon_sensor_disable),
                    (global::CommonCustomControlLib.Properties.Resources.live_tree_icon_sensor_disconnect),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_IR_sensor_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_IR_sensor_disable_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_IR_sensor_disconnect_console),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_icon_box_ptz_rec),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_icon_dome_ptz_rec),
                    (global::CommonCustomControlLib.Properties.Resources.event_action_tree_icon_housing_ptz_rec),
                    (global::CommonCustomControlLib.Properties.Resources.tree_audiobroadcast_group),
                    (global::CommonCustomControlLib.Properties.Resources.tree_audiobroadcast_camera_on),
                    (global::CommonCustomControlLib.Properties.Resources.tree_audiobroadcast_camera),
                    (global::CommonCustomControlLib.Properties.Resources.Door_close),
                    (global::CommonCustomControlLib.Properties.Resources.Door_Open_on),
                    (global::CommonCustomControlLib.Properties.Resources.Door_close_Disable),
                    (global::CommonCustomControlLib.Properties.Resources.Door_close_Disconnect),
                    (global::CommonCustomControlLib.Properties.Resources.System_camera),
                    (global::CommonCustomControlLib.Properties.Resources.HIGH_AVAILABILITY),
                    (global::CommonCustomControlLib.Properties.Resources.Intrusion_Detect_Connect_7218),
                    (global::CommonCustomControlLib.Properties.Resources.Intrusion_Detect_connect),
                    (global::CommonCustomControlLib.Properties.Resources.Intrusion_Detect_disable),
                    (global::CommonCustomControlLib.Properties.Resources.Intrusion_Detect_disconnect),
                    (global::CommonCustomControlLib.Properties.Resources.acs_control_connect_7218),
                    (global::CommonCustomControlLib.Properties.Resources.acs_control_connect),
                    (global::CommonCustomControlLib.Properties.Resources.acs_control_disable),
                    (global::CommonCustomControlLib.Properties.Resources.acs_control_disconnect),
                    (global::CommonCustomControlLib.Properties.Resources.system_tree_icon),
                    (global::CommonCustomControlLib.Properties.Resources.eventpanel_pos_normal_icon),
                    (global::CommonCustomControlLib.Properties.Resources.Console_gMap_tree_spot),
                    (global::CommonCustomControlLib.Properties.Resources.Console_gMap_tree_area),
                    (global::CommonCustomControlLib.Properties.Resources.Console_gMap_tree_route),
                    (global::CommonCustomControlLib.Properties.Resources.Console_gMap_tree_layer),
                    (global::CommonCustomControlLib.Properties.Resources.Console_gMap_tree_building),
                    (global::CommonCustomControlLib.Properties.Resources.Console_gMap_tree_bdFloor),
                    (global::CommonCustomControlLib.Properties.Resources.Console_gMap_tree_icon),
                    (global::CommonCustomControlLib.Properties.Resources.Console_gMap_tree_line),
                    (global::CommonCustomControlLib.Properties.Resources.bottomframe_icon_defocused),
                    (global::CommonCustomControlLib.Properties.Resources.Intercom_7218),
                    (global::CommonCustomControlLib.Properties.Resources.Intercom_connect),
                    (global::CommonCustomControlLib.Properties.Resources.Intercom_disable),
                    (global::CommonCustomControlLib.Properties.Resources.Intercom_disconnect),
                    (global::CommonCustomControlLib.Properties.Resources.Intercom_normal),
                    (global::CommonCustomControlLib.Properties.Resources.Intercom_busy)
                };
                // Two-state check box strips: index 0 is drawn for unchecked nodes, index 1 for
                // checked ones.
                CheckBoxImageSet = new Image[]
                {
                    (global::CommonCustomControlLib.Properties.Resources.check_unselect),
                    (global::CommonCustomControlLib.Properties.Resources.check_select),
                };

                // Two-state radio strips, indexed the same way as the check boxes.
                RadioBtnImageSet = new Image[]
                {
                        (global::CommonCustomControlLib.Properties.Resources.setup_radio),
                        (global::CommonCustomControlLib.Properties.Resources.setup_radio_select),
                };

                // Expander arrows. DrawNode uses index 0 for an expanded node and 1 for a
                // collapsed one, and every layout calculation takes the arrow slot width from
                // index 0.
                ExpanderImageSet = new Image[]
                {
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_tree_arrow_open),
                    (global::CommonCustomControlLib.Properties.Resources.leftframe_tree_arrow_close)
                };

                // Set only after all four arrays exist, so any later constructor skips the whole
                // block.
                bTreeNodeImageLoaded = true;
            }
            
            // Every style switches to full owner drawing with 20-pixel rows and no native lines or
            // plus/minus buttons. The hit tests in OnMouseDown depend on ItemHeight being this row
            // height.
            switch (m_TreeStyle)
            {
                case TreeStyle.LIVE_SEARCH:
	                DrawMode = TreeViewDrawMode.OwnerDrawAll;
	                ShowLines = false;
	                ShowPlusMinus = false;
	                ItemHeight = 20;
	                this.BorderStyle = BorderStyle.None;
	                this.BackColor = Color.FromArgb(49, 49, 49);
                    TextForeColorSet = new Color[] {
			                Color.FromArgb(171, 171, 171),
                            Color.FromArgb(255, 255, 255),
                            Color.FromArgb(255, 255, 255),
						    Color.FromArgb(153, 153, 153),
                            Color.FromArgb(90, 90, 90),
                            Color.FromArgb(70, 169, 255) };
                    BackForeColorSet = new Color[] {
			                Color.FromArgb(31, 143, 250),
                            Color.FromArgb(17, 169, 219) 
                        };
		            break;

                // SETUP differs from the other styles only in its white background and the black
                // default text color at index 0.
                case TreeStyle.SETUP:
                    DrawMode = TreeViewDrawMode.OwnerDrawAll;
                    ShowLines = false;
                    ShowPlusMinus = false;
                    ItemHeight = 20;
                    this.BorderStyle = BorderStyle.None;
                    this.BackColor = Color.FromArgb(255, 255, 255);
                    TextForeColorSet = new Color[] {
                            Color.FromArgb(0, 0, 0),
                            Color.FromArgb(255, 255, 255),
                            Color.FromArgb(255, 255, 255),
						    Color.FromArgb(153, 153, 153),
                            Color.FromArgb(90, 90, 90),
                            Color.FromArgb(70, 169, 255) };
                    BackForeColorSet = new Color[] {
			                Color.FromArgb(31, 143, 250),
                            Color.FromArgb(17, 169, 219) 
                        };
                    break;

                case TreeStyle.EVENT_VIEWER:
                    DrawMode = TreeViewDrawMode.OwnerDrawAll;
                    ShowLines = false;
                    ShowPlusMinus = false;
                    ItemHeight = 20;
                    this.BorderStyle = BorderStyle.None;
                    this.BackColor = Color.FromArgb(49, 49, 49);
                    TextForeColorSet = new Color[] {
			                Color.FromArgb(171, 171, 171),
                            Color.FromArgb(255, 255, 255),
                            Color.FromArgb(255, 255, 255),
						    Color.FromArgb(153, 153, 153),
                            Color.FromArgb(90, 90, 90),
                            Color.FromArgb(70, 169, 255) };
                    BackForeColorSet = new Color[] {
			                Color.FromArgb(31, 143, 250),
                            Color.FromArgb(17, 169, 219) 
                        };
                    break;

                case TreeStyle.LIVE_REALTIME_EVENT:
                    DrawMode = TreeViewDrawMode.OwnerDrawAll;
                    ShowLines = false;
                    ShowPlusMinus = false;
                    ItemHeight = 20;
                    this.BorderStyle = BorderStyle.None;
                    this.BackColor = Color.FromArgb(49, 49, 49);
                    TextForeColorSet = new Color[] {
			                Color.FromArgb(171, 171, 171),
                            Color.FromArgb(255, 255, 255),
                            Color.FromArgb(255, 255, 255),
						    Color.FromArgb(153, 153, 153),
                            Color.FromArgb(90, 90, 90),
                            Color.FromArgb(70, 169, 255) };
                    BackForeColorSet = new Color[] {
			                Color.FromArgb(31, 143, 250),
                            Color.FromArgb(17, 169, 219) 
                        };
                    break;
            }

            // The tooltip and the collection are created per instance, after the shared images, so
            // the mouse handlers can use them without null checks.
            TreeNodeTooltip = new ToolTip();
            m_CollectedNodes = new ArrayList();
	    }

        #region Public-methods (mostly voids)
        //--------------------------------------------------------
        // Public-methods (mostly voids)
        //--------------------------------------------------------
        public void SetTreeStyle(int _treestyle)
        {
        }

        /// <summary>
        /// Intercepts left double-clicks so the message never reaches base.WndProc, and the native
        /// TreeView double-click handling does not run. OnNodeMouseDoubleClick is raised instead,
        /// and only when a node lies under the pointer. All other messages go to the base handler.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_LBUTTONDBLCLK = 0x0203;

            try
            {
                if (m.Msg == WM_LBUTTONDBLCLK)
                {
                    // Marks the message as handled with a zero result.
                    m.Result = IntPtr.Zero;
                    // MousePosition is in screen coordinates, so it must be converted to client
                    // coordinates before calling GetNodeAt.
                    Point clientPos = PointToClient(new Point(MousePosition.X, MousePosition.Y));
                    TreeNode clickedNode = GetNodeAt(clientPos);
                    if (clickedNode != null)
                    {
                        // Raised with null arguments, so NodeMouseDoubleClick subscribers receive
                        // a null event-argument object and cannot read the node from it.
                        base.OnNodeMouseDoubleClick(null);
                    }
                }
                else
                {
                    base.WndProc(ref m);
                }
            }
            catch (Exception exception)
            {
                // Exceptions from message handling, including those thrown by event subscribers,
                // are written to the trace and swallowed, so the message loop keeps running.
                Trace.WriteLine("[Exception] WndProc Msg: " + exception.Message + "\n Stack: " + exception.StackTrace);
            }
        }

        /// <summary>
        /// Records the outgoing selection before the base raises BeforeSelect. Returning early
        /// while the control is disabled also suppresses the BeforeSelect event.
        /// </summary>
        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            if (false == this.Enabled)
                return;
                                    
            m_SelectedBeforeNode = SelectedNode;

            base.OnBeforeSelect(e);
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            if (false == this.Enabled)
                return;
            
            // Only a leaf that differs from the previous selection becomes m_SelectedNode.
            // Selecting a node with children leaves m_SelectedNode as OnMouseDown set it.
            if ((SelectedNode != m_SelectedBeforeNode) && (0 == SelectedNode.Nodes.Count))
            {
                  m_SelectedNode = SelectedNode;
            }

            // Repaints so DrawNode moves the selection highlight.
            Invalidate();

            base.OnAfterSelect(e);
        }

        /// <summary>
        /// Sets or clears NodeMultiSelected on one node; null nodes are ignored. It does not touch
        /// m_CollectedNodes, so callers must keep the list in step themselves.
        /// </summary>
        public void SetMultiselect_Nodes(TreeNode n, bool b)
        {
            if(n != null)
            {
                // Unboxing copies the struct, so without the store back to Tag the change would be
                // lost.
                NodeInfo ni = (NodeInfo)n.Tag;
                ni.NodeMultiSelected = b;
                n.Tag = ni;
            }
        }

        /// <summary>
        /// Does the same as the single-node overload for each node in the list, skipping null
        /// entries. An empty list does nothing.
        /// </summary>
        public void SetMultiselect_Nodes(ArrayList al, bool b)
        {
            foreach (TreeNode node in al)
            {
                if (node != null)
                {
                    NodeInfo ni = (NodeInfo)node.Tag;
                    ni.NodeMultiSelected = b;
                    node.Tag = ni;
                }
            }
        }

        /// <summary>
        /// Writes the current multi-selection to the trace output, one line per collected node,
        /// between separator lines.
        /// </summary>
        protected void DisplaySelectedNodes()
        {
            Trace.WriteLine("==============================");
            for (int i = 0; i < m_CollectedNodes.Count; i++)
            {
                Trace.WriteLine(m_CollectedNodes[i]);
            }
            Trace.WriteLine("is(are) selected.");
            Trace.WriteLine("==============================");
        }

        /// <summary>
        /// Tracks hover. It finds the node under the pointer, remembers the position for OnPaint,
        /// hides the tooltip when the hovered node changes, repaints, and reports drags of the
        /// pressed node.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (false == Enabled)
                return;

            overedNode = GetNodeAt(e.X, e.Y);

            m_MouseMovePos.X = e.X;
            m_MouseMovePos.Y = e.Y;

            // Hiding on every change of hovered node, including a move onto empty space, keeps a
            // tooltip from staying up on a node the pointer has left.
            if (overedNode != tempNode)
            {
                TreeNodeTooltip.Hide(this);
                tempNode = overedNode;
            }

            if (null != overedNode)
            {
                // DrawNode clears NodeOvered after drawing the node, so it must be set again on
                // each move for the highlight to stay.
                NodeInfo ni = (NodeInfo)overedNode.Tag;
                ni.NodeOvered = true;
                overedNode.Tag = ni;

                
                // Shows the tooltip only for nodes with non-empty ToolTipText. The Show call is
                // skipped when the node's Text equals the tooltip text already registered for the
                // control.
                if ((null != overedNode) && (overedNode.ToolTipText != "") && (overedNode.Text != TreeNodeTooltip.GetToolTip(this)))
                {

                    TreeNodeTooltip.Show(overedNode.ToolTipText, this);

                }
            }
            base.OnMouseMove(e);			
            // Invalidates on every move so the hover highlight follows the pointer.
            Invalidate();

            // Dragging is reported on each qualifying move rather than once, so subscribers see
            // repeated calls for the same node.
            if ((null != m_SelectedNode) && (e.Button == MouseButtons.Left) && (null != OnNodeDrag))
                OnNodeDrag(m_SelectedNode);			
        }
        /// <summary>
        /// Handles a press. It selects the node under the pointer, updates the multi-selection
        /// according to Ctrl or Shift, toggles expansion when the arrow is hit, and toggles check
        /// boxes or radio buttons when their image is hit. Hit areas are recomputed with the same
        /// slot widths DrawNode uses.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (false == Enabled)
                return;

            // The base runs first, so MouseDown subscribers still see the previous m_SelectedNode.
            base.OnMouseDown(e);            
          
            // A press on empty space sets m_SelectedNode to null and skips everything except the
            // final repaint.
            m_SelectedNode = GetNodeAt(e.X, e.Y);
            if (m_SelectedNode != null)
            {
                if (IsMultiSelection)
                {
                    try
                    {
                        // These are equality tests, so Ctrl and Shift held together count as
                        // neither key. Such a press behaves like a plain click and resets the
                        // multi-selection.
                        bool bCtrlKeyPressed = (ModifierKeys == Keys.Control);
                        bool bShiftKeyPressed = (ModifierKeys == Keys.Shift);

                        // Every press without Shift moves the range anchor to the pressed node.
                        if (bShiftKeyPressed == false) m_firstNode = m_SelectedNode;

                        // mouse down without ctrl or shift
                        if (bCtrlKeyPressed == false && bShiftKeyPressed == false)
                        {
                            // A plain press drops the whole multi-selection, clearing the nodes'
                            // flags before clearing the list.
                            SetMultiselect_Nodes(m_CollectedNodes, false);
                            m_CollectedNodes.Clear();
                        }

                        // ctrl + mouse down
                        if (bCtrlKeyPressed == true)
                        {
                            // Ctrl-press toggles membership only for DEVICE nodes. Any other type
                            // returns at once, so that press changes neither SelectedNode,
                            // expansion nor checks, and does not repaint.
                            if (((NodeInfo)m_SelectedNode.Tag).NodeType == NODETYPE.DEVICE)
                            {
                                if (m_CollectedNodes.Contains(m_SelectedNode) == false)
                                {
                                    SetMultiselect_Nodes(m_SelectedNode, true);
                                    m_CollectedNodes.Add(m_SelectedNode);
                                }
                                else // remove node as a target
                                {
                                    SetMultiselect_Nodes(m_SelectedNode, false);
                                    m_CollectedNodes.Remove(m_SelectedNode);
                                }
                            }
                            else
                            {
                                return;
                            }
                        }
                        else
                        {
                            // shift + mouse down
                            if (bShiftKeyPressed == true)
                            {
                                // With nothing collected, Shift only sets the anchor and returns
                                // without selecting anything.
                                if (m_CollectedNodes.Count == 0)
                                {
                                    m_firstNode = m_SelectedNode;
                                    return;
                                }
                                else if (m_CollectedNodes.Count == 1)
                                {
                                    // With exactly one collected node, that node becomes the
                                    // anchor, replacing any anchor from an earlier press.
                                    m_firstNode = (TreeNode)m_CollectedNodes[0];
                                }

                                NodeInfo selectedNode = (NodeInfo)m_SelectedNode.Tag;
                                NodeInfo fNode = (NodeInfo)m_firstNode.Tag;


                                // Range selection applies only when both ends are DEVICE nodes.
                                // Otherwise the press ends with no change to the collection.
                                if (selectedNode.NodeType == NODETYPE.DEVICE &&
                                    fNode.NodeType == NODETYPE.DEVICE)
                                {
                                    Queue<TreeNode> pushedNodes = new Queue<TreeNode>();

                                    TreeNode startNode = m_firstNode;
                                    TreeNode endNode = m_SelectedNode;

                                    // Indexes are positions within each node's own parent
                                    // collection, and the walk below follows NextNode. The range
                                    // is therefore taken among siblings, starting from the end
                                    // with the lower index.
                                    int startIndex = startNode.Index;
                                    int endIndex = endNode.Index;

                                    // Swaps the ends so the walk always runs forward. Example: an
                                    // anchor at index 5 and a press at index 2 give a walk over
                                    // indexes 2, 3, 4 and 5.
                                    if (endIndex < startIndex)
                                    {
                                        TreeNode tmpNode = startNode;
                                        startNode = endNode;
                                        endNode = tmpNode;

                                        startIndex = startNode.Index;
                                        endIndex = endNode.Index;
                                    }

                                    TreeNode curNode = startNode;

                                    // On its first pass the loop clears the flags of the previous
                                    // collection and empties it. Each pass then flags the visited
                                    // node and queues it, and the walk stops early if NextNode
                                    // runs out before endIndex.
                                    while (startIndex <= endIndex)
                                    {
                                        if (curNode == null) break;

                                        SetMultiselect_Nodes(m_CollectedNodes, false);
                                        m_CollectedNodes.Clear();

                                        if (m_CollectedNodes.Contains(curNode) == false)
                                        {
                                            
                                            SetMultiselect_Nodes(curNode, true);
                                            pushedNodes.Enqueue(curNode);
                                        }
                                        curNode = curNode.NextNode;
                                        startIndex++;
                                    }

                                    // The queued range replaces the old multi-selection in one
                                    // step.
                                    m_CollectedNodes.AddRange(pushedNodes);
                                }
                                // Shift presses return here, so they skip the SelectedNode update,
                                // the expansion and check handling, and the repaint below.
                                return;
                            }
                            else
                            {
                                // Without Ctrl or Shift, the collection becomes just the pressed
                                // node. Unlike a Ctrl-press, this accepts any node type.
                                if (null != m_CollectedNodes)
                                {
                                    if (0 < m_CollectedNodes.Count)
                                    {
                                        // 실제 트리에서 선택을 해제 한다
                                        SetMultiselect_Nodes(m_CollectedNodes, false);
                                        m_CollectedNodes.Clear();
                                    }
                                }
                                {
                                    // 선택을 해제하고 트리 내에서 선택된 상태로 바꿈                        
                                    SetMultiselect_Nodes(m_SelectedNode, true);
                                    m_CollectedNodes.Add(m_SelectedNode);
                                }
                            }
                        }
                    }
                    catch (Exception except)
                    {
                        Trace.WriteLine("[EXCEPTION] CustomTreeView.OnMouseDown() : " + except.Message);
                    }
                }

                /////////////////////////////////////
                // Set SelectedNode as the value of m_selectedNode when it has node(s).
                SelectedNode = m_SelectedNode;
            
                #region Mouse-click event-handler for Node with nodes(sub-nodes)
                //===========================
                //-- 노드의 확장 버튼을 눌렀을 때 --//
                //===========================
                if (0 < m_SelectedNode.Nodes.Count)
                {
                    // Expansion is handled for any node with children unless it is a SITE node
                    // whose status is NONEAUTHO; both conditions must hold to skip it.
                    if ((NODESTATUS.NONEAUTHO != ((NodeInfo)m_SelectedNode.Tag).NodeStatus)
                        ||
                        (NODETYPE.SITE != ((NodeInfo)m_SelectedNode.Tag).NodeType))
                    {
                        // The arrow's x start is the node's left edge plus the check box slot and
                        // then the radio slot, each a quarter of the image width plus 5 pixels, in
                        // DrawNode's order. Example: Left 40 with a 64-pixel-wide check box strip
                        // gives 40 + 16 + 5 = 61.
                        int CheckWidth = m_SelectedNode.Bounds.Left;

                        if (true == IsCheckBox && NODETYPE.FED_SM != ((NodeInfo)m_SelectedNode.Tag).NodeType)
                        {
                            // FED_SM nodes get no check box slot even when IsCheckBox is on, as in
                            // DrawNode.
                            CheckWidth += CheckBoxImageSet[0].Width / 4 + 5;
                        }
                        else if ((m_CheckBoxNodeType              != 0) &&
                                 ((m_CheckBoxNodeType & ((NodeInfo)m_SelectedNode.Tag).NodeType) > 0))
                        {
                            CheckWidth += CheckBoxImageSet[0].Width / 4 + 5;
                        }

                        if ((m_RadioBtnNodeType              != 0) &&
                            ((m_RadioBtnNodeType & ((NodeInfo)m_SelectedNode.Tag).NodeType) > 0))
                        {
                            // The radio slot comes after the check box slot, for nodes matched by
                            // m_RadioBtnNodeType.
                            CheckWidth += RadioBtnImageSet[0].Width / 4 + 5;
                        }

                        // The hit range is one arrow frame wide, inclusive at both ends. With a
                        // 48-pixel strip and a start of 61, it runs from x 61 to 73.
                        if ((CheckWidth <= e.X) && (e.X <= (CheckWidth + ExpanderImageSet[0].Width / 4)))
                        {
                            // Vertically, the press must be at or below the centered top of the
                            // arrow image and no lower than the row bottom. Example: ItemHeight 20
                            // and a 12-pixel image give Top + 4 through Top + 20.
                            if (e.Y >= (m_SelectedNode.Bounds.Top + (ItemHeight - ExpanderImageSet[0].Height) / 2) )
                            {
                                if (e.Y <= (m_SelectedNode.Bounds.Top + (ItemHeight - ExpanderImageSet[0].Height) + ExpanderImageSet[0].Height))
                                {
                                    // Toggles rather than sets, so one press on the arrow opens a
                                    // closed node and closes an open one.
                                    if (true == m_SelectedNode.IsExpanded)
                                    {
                                        m_SelectedNode.Collapse();
                                    }
                                    else
                                    {
                                        m_SelectedNode.Expand();
                                    }    
                                }
                            } 
                        }
                    }
                }
                #endregion
                #region Mouse-click event-handler for check box and radio button
                //===========================
                //-- 노드의 체크박스 클릭했을때 --//
                //===========================
                //-- 라이브메뉴 사용자권한 관련 체크박스 처리(카메라 전체보기 관련) --//
                if (true == IsCheckBox && NODETYPE.FED_SM != ((NodeInfo)m_SelectedNode.Tag).NodeType)
                {
                    int CheckWidth = m_SelectedNode.Bounds.Left;
                    // The check box toggles only for the listed statuses, or for any node when
                    // IsCheckBoxAllWays is set. The press must also fall on the first slot.
                    // Example: Left 40 and a 64-pixel strip give x 40 through 56.
                    if (((NODESTATUS.CONNECT == ((NodeInfo)m_SelectedNode.Tag).NodeStatus) ||
				         (NODESTATUS.DISCONNECT_PARENT_CONNECT== ((NodeInfo)m_SelectedNode.Tag).NodeStatus) ||
				         (NODESTATUS.DISABLE_PARENT_CONNECT== ((NodeInfo)m_SelectedNode.Tag).NodeStatus) ||
				         (NODESTATUS.CAMERA_OFF == ((NodeInfo)m_SelectedNode.Tag).NodeStatus) ||
                         IsCheckBoxAllWays) &&
                        (CheckWidth <= e.X && e.X <= (CheckWidth + CheckBoxImageSet[0].Width / 4)))
                    {
                        if (e.Y >= (m_SelectedNode.Bounds.Top + (ItemHeight - CheckBoxImageSet[0].Height) / 2) )
                        {
                            if (e.Y <= (m_SelectedNode.Bounds.Top + (ItemHeight - CheckBoxImageSet[0].Height) + CheckBoxImageSet[0].Height))
                            {
                                // Flips TreeNode.Checked, and DrawNode picks the matching check
                                // box image on the repaint at the end of this handler.
                                if (true == m_SelectedNode.Checked)
                                {
                                    m_SelectedNode.Checked = false;
                                }
                                else
                                {
                                    m_SelectedNode.Checked = true;
                                }
                            }
                        }
                    }
                }
                //-- 이벤트액션 사용자 체크박스 테이블명세 8.7.6 항목 설정권한 참조 --//
                else if ((m_CheckBoxNodeType != 0) && ((m_CheckBoxNodeType & ((NodeInfo)m_SelectedNode.Tag).NodeType) > 0))
                {
                    // When IsCheckBox is off, nodes matched by m_CheckBoxNodeType toggle only when
                    // their status is CONNECT, unless IsCheckBoxAllWays is set. The hit area is
                    // the same first slot.
                    int CheckWidth = m_SelectedNode.Bounds.Left;
                    if (((NODESTATUS.CONNECT      == ((NodeInfo)m_SelectedNode.Tag).NodeStatus) ||
                        (IsCheckBoxAllWays)) && 
                        (CheckWidth <= e.X && e.X <= (CheckWidth + CheckBoxImageSet[0].Width / 4)))
                    {
                        if (e.Y >= (m_SelectedNode.Bounds.Top + (ItemHeight - CheckBoxImageSet[0].Height) / 2) )
                        {
                            if (e.Y <= (m_SelectedNode.Bounds.Top + (ItemHeight - CheckBoxImageSet[0].Height) + CheckBoxImageSet[0].Height))
                            {
                                if (true == m_SelectedNode.Checked)
                                {
                                    m_SelectedNode.Checked = false;
                                }
                                else
                                {
                                    m_SelectedNode.Checked = true;    
                                }
                            }
                        }
                    }
                }

                // Radio buttons are tested separately from the check box branches, so a node
                // matching both masks can react to both in one press.
                if ((m_RadioBtnNodeType != 0) && ((m_RadioBtnNodeType & ((NodeInfo)m_SelectedNode.Tag).NodeType) > 0))
                {
                    int CheckWidth = m_SelectedNode.Bounds.Left;
                    // Only CONNECT nodes react. The x range is measured from the node's left edge
                    // using the check box strip width.
                    if (NODESTATUS.CONNECT == ((NodeInfo)m_SelectedNode.Tag).NodeStatus &&
                        (CheckWidth <= e.X && e.X <= (CheckWidth + CheckBoxImageSet[0].Width / 4)))
                    {
                        if (e.Y >= (m_SelectedNode.Bounds.Top + (ItemHeight - RadioBtnImageSet[0].Height) / 2))
                        {
                            // Only an unchecked radio button reacts; pressing a checked one leaves
                            // it checked.
                            if (e.Y <= (m_SelectedNode.Bounds.Top + (ItemHeight - RadioBtnImageSet[0].Height) + RadioBtnImageSet[0].Height) &&
                                m_SelectedNode.Checked == false)
                            {
                                if (m_SelectedNode.Checked)
                                {
                                    m_SelectedNode.Checked = false;
                                }
                                else
                                {
                                    // Unchecks every checked sibling with a different Name, then
                                    // checks this node. Siblings sharing this node's Name are left
                                    // as they are.
                                    for (int i = 0; i < m_SelectedNode.Parent.Nodes.Count; i++)
                                    {
                                        if (m_SelectedNode.Parent.Nodes[i].Name != m_SelectedNode.Name &&
                                            m_SelectedNode.Parent.Nodes[i].Checked == true)
                                        {
                                            m_SelectedNode.Parent.Nodes[i].Checked = false;
                                        }
                                    }
                                    m_SelectedNode.Checked = true;
                                }
                            }
                        }
                    }
                }
                #endregion Mouse-click event-handler for check box and radio button
            }

            // Repaints after any press so highlight, arrows and check images show the new state.
            Invalidate();
        }

        /// <summary>
        /// On release, flags the node under the pointer as hovered again and repaints, so the hover
        /// highlight returns after the press changed the selection.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (false == Enabled)
                return;
            
            overedNode = GetNodeAt(e.X, e.Y);

            if (null != overedNode)
            {
                NodeInfo ni = (NodeInfo)overedNode.Tag;
                ni.NodeOvered = true;
                overedNode.Tag = ni;
            }
            Invalidate();

            base.OnMouseUp(e);
        }

        /// <summary>
        /// Moves the remembered pointer off the control so OnPaint stops flagging a hovered node,
        /// then repaints without a hover highlight.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            if (false == Enabled)
                return;
                                    
            m_MouseMovePos.X = -10;
            m_MouseMovePos.Y = -10;
            NowEntered = false;

            base.OnMouseLeave(e);			
            Invalidate();
        }

		/// <summary>
		/// After the base click handling, rebuilds the clicked node's icon-and-text area with the
		/// same slot arithmetic DrawNode uses, and hands it to OnNodeClick subscribers.
		/// </summary>
		protected override void OnMouseClick(MouseEventArgs e)
		{
            if (false == Enabled)
                return;

            base.OnMouseClick(e); 

            // Works from SelectedNode, which OnMouseDown has already set to the pressed node. A
            // click on empty space leaves SelectedNode unchanged, so the previous selection is the
            // one reported.
            TreeNode CurrentNode = SelectedNode;
            if (null == CurrentNode)            
                return;

            // Refills m_SelectedNode when a press on empty space cleared it, because the slot
            // checks below read its Tag.
            if (null == m_SelectedNode)
                m_SelectedNode = CurrentNode;

            // 현재 선택된 노드의 좌표, 부모, 자식 노드의 확장 버튼, CheckBox, RadioBtn들의 ImageButton이
            // 차지하는 영역에 관한 기본 좌표 계산
            int baseLocationX = CurrentNode.Bounds.Left;

            // 체크조정
            // get node x base location of check
            if (IsCheckBox && NODETYPE.FED_SM != ((NodeInfo)m_SelectedNode.Tag).NodeType)
            {
                // 노드 앞쪽 체크에 대한 x 베이스 좌표 보정
                baseLocationX += CheckBoxImageSet[0].Width / 4 + 5;
            }
            else if ((0 != m_CheckBoxNodeType) && (((NodeInfo)m_SelectedNode.Tag).NodeType & m_CheckBoxNodeType) > 0)
            {
                // 노드 앞쪽 체크에 대한 x 베이스 좌표 보정
                baseLocationX += CheckBoxImageSet[0].Width / 4 + 5;
            }

            // 라디오 버튼
            // get node x base location of radio button
            if ((m_RadioBtnNodeType != 0) && (((NodeInfo)m_SelectedNode.Tag).NodeType & m_RadioBtnNodeType) > 0)
            {
                // 노드 앞쪽 라디오 버튼에 대한 x 베이스 좌표 보정
                baseLocationX += RadioBtnImageSet[0].Width / 4 + 5;
            }

            // ExpandImage Width(자손 확장/축소) 
            // 노드 확장 관련 x 베이스 좌표 보정
            baseLocationX += ExpanderImageSet[0].Width / 4 + 5;

            // Node Category type Image Width
            // 노드 Type(Group,DEVICE,CAMERA,...) 이미지 x 베이스 좌표 보정
            baseLocationX += TreeImageSet[0].Width / 4 + 5;

            // 현재 Node의 Boundary 계산
            NodeBound bound = GetActualNodeBound(CurrentNode, baseLocationX);

            // Example: Left 40 with a 64-pixel check strip, a 48-pixel arrow strip and an 80-pixel
            // icon strip gives 40 + 21 + 17 + 25 = 103 as the text start. GetActualNodeBound then
            // sets Left to 103 - 25 = 78. The bound is passed boxed, as the sender.
            if (null != OnNodeClick)
            {
                // 외부 핸들러 호출
                OnNodeClick(bound, e);
            }
		}
        
        #endregion

        #region PrivateImplementation
        //--------------------------------------------------------
        // PrivateImplementation
        //--------------------------------------------------------
        protected override void OnPaint(PaintEventArgs e)
        {
            // Base painting runs first, then node drawing if it is enabled. Any exception during
            // drawing, such as a node whose Tag is not a NodeInfo, is traced, and the rest of that
            // paint is skipped.
            base.OnPaint(e);
            try
            {
                // 깜빡임 방지
                if (bEnableDrawNodes)
                {
                    // This local hides the overedNode field, which stays as the mouse handlers
                    // left it. Flagging the node again from the stored pointer position keeps the
                    // hover highlight on repaints not caused by mouse movement.
                    TreeNode overedNode = GetNodeAt(m_MouseMovePos.X, m_MouseMovePos.Y);

                    if (null != overedNode)
                    {
                        NodeInfo ni = (NodeInfo)overedNode.Tag;
                        ni.NodeOvered = true;
                        overedNode.Tag = ni;
                    }

                    // Starts the recursive walk at the root collection.
                    DrawNode(Nodes, e);
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine("[EXCEPTION] DrawNode() Msg: " + exception.Message + " \n Stack: " + exception.StackTrace);	
            }
        }
        
        /// <summary>
        /// Draws each node of the collection, or only measures it when e is null, and recurses into
        /// expanded children. Per node it works out a control state, arrow state, highlight frame
        /// and text color. It then advances iWidth across the check box, radio, arrow and icon
        /// slots, draws the text and clears NodeOvered. It always returns 0.
        /// </summary>
        private int DrawNode(TreeNodeCollection NodeCollection, PaintEventArgs e)
        {
            int nNodeStatus = -1;
            int nCtrlStatus = -1;
            int nHighlightMode = 0;
            int nArrowMode = -1;
            int nTextForeColorSet = 0;
            int nImage_number = 0;

            #region Set Selected_node as Topnode
            // Tracks the selection and the top node across paints. The first call only records
            // them. After that, deleFindAutoScroll fires only when both have changed since the
            // last paint, and a single change is just recorded. Recursive calls also reach this
            // block but find nothing new.
            if ( (m_SelectedBeforeNode == null) || (m_TopBeforeNode == null) )
            {
                m_SelectedBeforeNode = SelectedNode;
                m_TopBeforeNode = TopNode;
            }
            else if ((SelectedNode != m_SelectedBeforeNode) && (TopNode != m_TopBeforeNode))
            {
                // Select 변경될 때마다 로딩됨.
                m_SelectedBeforeNode = SelectedNode;
                m_TopBeforeNode      = TopNode;

                // The callback runs after both fields were updated, so it fires at most once per
                // change.
                if (null != deleFindAutoScroll)
                    deleFindAutoScroll(TopNode);
            }
            else if (SelectedNode != m_SelectedBeforeNode)
            {
                m_SelectedBeforeNode = SelectedNode;
            }
            else if(TopNode != m_TopBeforeNode)
            {
                m_TopBeforeNode = TopNode;
            }
            #endregion

            if (null != NodeCollection)
            {
                #region 모든 노드에 대하여
                // Children are visited right after their parent, depth first.
                for(int i = 0; i < NodeCollection.Count; i++) 
                {
                    TreeNode CurrentNode = NodeCollection[i];

                    // Nodes without a Tag are neither drawn nor measured, but their expanded
                    // children are still visited below.
                    if (CurrentNode != null && (CurrentNode.Tag != null))
                    {
                        // && binds tighter than ||, so a node is handled when its top lies within
                        // the client height, or always in a measuring pass (e null). Nodes
                        // scrolled out of view are skipped but still recursed into.
                        if (CurrentNode.Bounds.Top >= 0 && CurrentNode.Bounds.Top < Height || (e == null))
                        {
                            nNodeStatus = -1;
                            // Per-node state is reset on each iteration so one node's values do
                            // not carry into the next.
                            nImage_number = GetImageNumber(CurrentNode);
                            nCtrlStatus = 0;
                            nHighlightMode = 0;
                            nArrowMode = -1;
                            nTextForeColorSet = 0;

                            // nCtrlStatus picks image 0 or 1 of the check box or radio set, 1 when
                            // the node is Checked. The radio test after it sets the same value for
                            // the same Checked state.
                            if (IsCheckBox && 
                                NODETYPE.FED_SM != ((NodeInfo)CurrentNode.Tag).NodeType)
                            {
                                if (true == CurrentNode.Checked)
                                {
                                    nCtrlStatus = 1;
                                }
                                else
                                {
                                    nCtrlStatus = 0;    
                                }
                            }
                            else if ((0 != m_CheckBoxNodeType) && ((m_CheckBoxNodeType & ((NodeInfo)CurrentNode.Tag).NodeType) > 0))
                            {
                                if (true == CurrentNode.Checked)
                                {
                                    nCtrlStatus = 1;
                                }
                                else
                                {
                                    nCtrlStatus = 0;    
                                }
                            }

                            if ((m_RadioBtnNodeType != 0) &&
                                ((m_RadioBtnNodeType & ((NodeInfo)CurrentNode.Tag).NodeType) > 0))
                            {
                                if (CurrentNode.Checked)
                                {
                                    nCtrlStatus = 1;
                                }
                                else
                                {
                                    nCtrlStatus = 0;    
                                }
                            }
                            
                            #region Check if Node is NODE_EXPANDED_CHILD
                            // nArrowMode stays -1 for leaves, so no arrow is drawn for them,
                            // though the arrow slot is still reserved below.
                            if (CurrentNode.Nodes.Count > 0) 
                            {
                                if (CurrentNode.IsExpanded)
                                {
                                    nArrowMode = 0;
                                }
                                else
                                {
                                    nArrowMode = 1;
                                }
                            }
                            #endregion

                            #region 노드의 상태에 따른 그림
                            // Reset to the control font for each node. On-tile nodes switch to the
                            // bold font and color 5. A hover or selection below can replace that
                            // color, but the bold font stays.
                            DrawFont = Font;

                            if (((NodeInfo)CurrentNode.Tag).NodeOnTile)
                            {
                                nTextForeColorSet = 5;
                                DrawFont = TileFont;
                            }
                            //-- 클릭되었을 때의 배경 색과 폰트를 선택 --//
                            if (IsMultiSelection && ((NodeInfo)CurrentNode.Tag).NodeOvered)
                            {
                                // Hover takes priority over multi-selection in multi-select mode,
                                // and over the tree's own selection otherwise. nNodeStatus 0 or 1
                                // picks the row fill, nTextForeColorSet the text color, and
                                // nHighlightMode the image frame.
                                nNodeStatus = 0;
                                nTextForeColorSet = 1;
                                nHighlightMode = 1;
                            }
                            else if (IsMultiSelection && ((NodeInfo)CurrentNode.Tag).NodeMultiSelected)
                            {
                                nNodeStatus = 1;
                                nTextForeColorSet = 2;
                                nHighlightMode = 2;
                            }
                            else if (!IsMultiSelection && ((NodeInfo)CurrentNode.Tag).NodeOvered)
                            {
                                nNodeStatus = 0;
                                nTextForeColorSet = 1;
                                nHighlightMode = 1;
                            }
                            else if (!IsMultiSelection && CurrentNode.IsSelected)
                            {
                                nNodeStatus = 1;
                                nTextForeColorSet = 2;
                                nHighlightMode = 2;
                            }
                            
                            //-- 노드의 상태에 따른 조정 --//
                            if ((NODESTATUS.NONE == ((NodeInfo)CurrentNode.Tag).NodeStatus) ||
                                (NODESTATUS.NONEAUTHO == ((NodeInfo)CurrentNode.Tag).NodeStatus) || 
                                true != Enabled)
                            {
                                // Status overrides come after the highlight choice. A no-status,
                                // no-authority, disabled or disconnected node, or any node while
                                // the control is disabled, gets dim text and frame 3 even when
                                // hovered. Its row fill, chosen by nNodeStatus, is still drawn
                                // while the control is enabled.
                                nTextForeColorSet = 4;
                                nHighlightMode = 3;
                            }
                            else if (NODESTATUS.DISABLE == ((NodeInfo)CurrentNode.Tag).NodeStatus)
                            {
                                nTextForeColorSet = 4;
                                nHighlightMode = 3;
                            }
                            else if (NODESTATUS.CAMERA_OFF == ((NodeInfo)CurrentNode.Tag).NodeStatus)
                            {
                                // CAMERA_OFF keeps the normal image frame 0 but uses text color 3,
                                // even when the node is hovered or selected.
                                nTextForeColorSet = 3;
                                nHighlightMode = 0;
                            }
                            else if (NODESTATUS.DISCONNECT == ((NodeInfo)CurrentNode.Tag).NodeStatus)
                            {
                                nTextForeColorSet = 4;
                                nHighlightMode = 3;
                            }
                            #endregion 노드의 상태에 따른 그림

                            #region 노드에 해당하는 그림 그리기
                            // iWidth starts at the node's left edge and moves right across each
                            // slot as it is drawn. Its final value is where the text begins.
                            int iWidth = CurrentNode.Bounds.Left;
                            int nFontHeight = 2;

                            // for Don't overlap text and area which vscroll covered.
                            if(IsVScroll)
                                nFontHeight += 12;

                            //-- 클릭됬을 때 배경색 그림  --//
                            if (-1 != nNodeStatus && null != e && true == Enabled)
                            {
                                // Fills the full control width from the row's top for ItemHeight
                                // pixels, so the highlight spans the whole row and not just the
                                // text.
                                using (SolidBrush aSolidBrush = new SolidBrush(BackForeColorSet[nNodeStatus]))
                                {
                                    e.Graphics.FillRectangle(aSolidBrush, new Rectangle(0, CurrentNode.Bounds.Top, Width, ItemHeight));
                                }
                            }
                            
                            // 체크 타입이 체크 박스 인지 라디오 버튼 인지 검사
                            if (((NodeInfo)CurrentNode.Tag).NodeCtrlType != NODE_CONTROL_TYPE.RADIO)
                            {
                                //-- 이미지가 라이브 사용자권한 설정, 이벤트 사용자 권한 설정의 디바이스와 카메라 체크박스에서 사용될 때 --//
                                if (true == IsCheckBox && NODETYPE.FED_SM != ((NodeInfo)CurrentNode.Tag).NodeType)
                                {
                                    if (null != e)
                                    {
                                        // Each strip holds four frames side by side. The call
                                        // draws one quarter-width frame, with a source offset of
                                        // nHighlightMode times the frame width. Example: a
                                        // 64-pixel-wide strip has 16-pixel frames, and frame 3
                                        // starts at x 48.
                                        CustomControlLib.DrawImage(
                                            e.Graphics,
                                            CheckBoxImageSet[nCtrlStatus],
                                            iWidth,
                                            CurrentNode.Bounds.Top + (ItemHeight - CheckBoxImageSet[0].Height) / 2,
                                            CheckBoxImageSet[0].Width / 4,
                                            CheckBoxImageSet[0].Height,
                                            nHighlightMode * (CheckBoxImageSet[0].Width / 4),
                                            0,
                                            CheckBoxImageSet[0].Width / 4,
                                            CheckBoxImageSet[0].Height);
                                    }
                                    // The slot is reserved in a measuring pass too, so measured
                                    // widths match the painted layout.
                                    iWidth += CheckBoxImageSet[0].Width / 4 + 5;                                
                                }
                                //-- 이미지가 이벤트액션에서만 사용된다 --//
                                else if ((0 != m_CheckBoxNodeType) && (m_CheckBoxNodeType & ((NodeInfo)CurrentNode.Tag).NodeType) > 0)
                                {
                                    if (null != e)
                                    {
                                        CustomControlLib.DrawImage(
                                            e.Graphics,
                                            CheckBoxImageSet[nCtrlStatus],
                                            iWidth,
                                            CurrentNode.Bounds.Top + (ItemHeight - CheckBoxImageSet[0].Height) / 2,
                                            CheckBoxImageSet[0].Width / 4,
                                            CheckBoxImageSet[0].Height,
                                            nHighlightMode * (CheckBoxImageSet[0].Width / 4),
                                            0,
                                            CheckBoxImageSet[0].Width / 4,
                                            CheckBoxImageSet[0].Height);
                                    }
                                    iWidth += CheckBoxImageSet[0].Width / 4 + 5;
                                }

                                // A node matched by m_RadioBtnNodeType gets a radio button after
                                // any check box, taking a second slot.
                                if ((m_RadioBtnNodeType != 0) && ((m_RadioBtnNodeType & ((NodeInfo)CurrentNode.Tag).NodeType) > 0))
                                {
                                    if (null != e)
                                    {
                                        CustomControlLib.DrawImage(
                                            e.Graphics,
                                            RadioBtnImageSet[nCtrlStatus],
                                            iWidth,
                                            CurrentNode.Bounds.Top + (ItemHeight - RadioBtnImageSet[0].Height) / 2,
                                            RadioBtnImageSet[0].Width / 4,
                                            RadioBtnImageSet[0].Height,
                                            nHighlightMode * (RadioBtnImageSet[0].Width / 4),
                                            0,
                                            RadioBtnImageSet[0].Width / 4,
                                            RadioBtnImageSet[0].Height);
                                    }

                                    iWidth += RadioBtnImageSet[0].Width / 4 + 5;
                                }
                            }
                            else if(((NodeInfo)CurrentNode.Tag).NodeCtrlType == NODE_CONTROL_TYPE.RADIO)
                            {
                                // The RADIO control type draws only a radio button in the first
                                // slot, ignoring IsCheckBox and both masks.
                                if (null != e)
                                {
                                    CustomControlLib.DrawImage(
                                        e.Graphics,
                                        RadioBtnImageSet[nCtrlStatus],
                                        iWidth,
                                        CurrentNode.Bounds.Top + (ItemHeight - RadioBtnImageSet[0].Height) / 2,
                                        RadioBtnImageSet[0].Width / 4,
                                        RadioBtnImageSet[0].Height,
                                        nHighlightMode * (RadioBtnImageSet[0].Width / 4),
                                        0,
                                        RadioBtnImageSet[0].Width / 4,
                                        RadioBtnImageSet[0].Height);
                                }

                                iWidth += RadioBtnImageSet[0].Width / 4 + 5;
                            }
                            

                            // An arrow is drawn for every node with children: index 0 when
                            // expanded, 1 when collapsed.
                            if (nArrowMode >= 0 && (null != e))                            
                            {
                                CustomControlLib.DrawImage(
                                    e.Graphics,
                                    ExpanderImageSet[nArrowMode],
                                    iWidth,
                                    CurrentNode.Bounds.Top + (ItemHeight - ExpanderImageSet[0].Height) / 2, 
                                    ExpanderImageSet[0].Width / 4,
                                    ExpanderImageSet[0].Height,
                                    nHighlightMode * (ExpanderImageSet[0].Width / 4),
                                    0,
                                    ExpanderImageSet[0].Width / 4,
                                    ExpanderImageSet[0].Height);                                
                            }                       

                            // The arrow slot is reserved for every node, leaves included, so
                            // sibling texts line up.
                            iWidth += ExpanderImageSet[0].Width / 4 + 5;

                            // With UseIcon off, neither the icon nor its slot is drawn, and the
                            // text moves left.
                            if (m_bUseIcon)
                            {
                                if (null != e)
                                {
                                    // Unlike the slot advance below, the icon is centered and
                                    // framed by the size of its own strip,
                                    // TreeImageSet[nImage_number].
                                    CustomControlLib.DrawImage(
                                        e.Graphics,
                                        TreeImageSet[nImage_number],
                                        iWidth,
                                        CurrentNode.Bounds.Top + (ItemHeight - TreeImageSet[nImage_number].Height) / 2, 
                                        TreeImageSet[nImage_number].Width / 4,
                                        TreeImageSet[nImage_number].Height,
                                        nHighlightMode * (TreeImageSet[nImage_number].Width / 4),
                                        0,
                                        TreeImageSet[nImage_number].Width / 4,
                                        TreeImageSet[nImage_number].Height);
                                }
                                // Every icon advances by a quarter of entry 0's width plus 5, the
                                // same width that GetActualNodeBound subtracts and OnMouseClick
                                // adds.
                                iWidth += TreeImageSet[0].Width / 4 + 5;
                            }
                            #endregion 노드에 해당하는 그림 그리기

                            // Calculate Max Node DrawArea Width for ParentNodeControl
                            if (null == e)
                            {
                                // Measuring pass only: the node's right edge from
                                // GetActualNodeBound raises TreeWidth when it exceeds the widest
                                // edge seen so far.
                                NodeBound temp_bound = GetActualNodeBound(CurrentNode, iWidth);

                                if (temp_bound.Right > TreeWidth)
                                {
                                    TreeWidth = temp_bound.Right;
                                }
                            }

                            #region 여기서 노드의 이름을 그린다.
                            NowShortName = false;

                            if (null != e)
                            {
                                // PC, power, optical and network device nodes ignore the color
                                // table: their text is green when CONNECT and red for any other
                                // status.
                                if (   NODETYPE.PC_DEVICE  == ((NodeInfo)CurrentNode.Tag).NodeType
                                    || NODETYPE.POW_DEVICE == ((NodeInfo)CurrentNode.Tag).NodeType
                                    || NODETYPE.OPT_DEVICE == ((NodeInfo)CurrentNode.Tag).NodeType
                                    || NODETYPE.NET_DEVICE == ((NodeInfo)CurrentNode.Tag).NodeType)
                                {
                                    if (NODESTATUS.CONNECT == ((NodeInfo)CurrentNode.Tag).NodeStatus)
                                    {
                                        using (SolidBrush aSolidBrush = new SolidBrush(Color.Green))
                                        {
                                            e.Graphics.DrawString(
                                                CurrentNode.Text, DrawFont, aSolidBrush, iWidth,
                                                CurrentNode.Bounds.Top + (ItemHeight - Font.Height) / 2);
                                        }
                                    }
                                    else
                                    {
                                        using (SolidBrush aSolidBrush = new SolidBrush(Color.Red))
                                        {
                                            e.Graphics.DrawString(
                                                CurrentNode.Text, DrawFont, aSolidBrush, iWidth,
                                                CurrentNode.Bounds.Top + (ItemHeight - Font.Height) / 2);
                                        } 
                                    }
                                }
                                else
                                {
                                    // Other nodes use the text color chosen above. The text is
                                    // centered vertically using the control Font's height, even
                                    // when DrawFont is the tile font.
                                    using(SolidBrush aSolidBrush = new SolidBrush(TextForeColorSet[nTextForeColorSet]))
                                    {
                                        e.Graphics.DrawString(
                                                CurrentNode.Text, DrawFont, aSolidBrush, iWidth,
                                                CurrentNode.Bounds.Top + (ItemHeight - Font.Height) / 2);
                                    }
                                }
                            }                   
                            #endregion Text Drawing Finished Here ^^.

                            // Clears the hover flag once the node is drawn or measured.
                            // OnMouseMove, OnMouseUp and OnPaint set it again while the pointer
                            // stays on the node.
                            NodeInfo ni = (NodeInfo)CurrentNode.Tag;
                            ni.NodeOvered = false;
                            CurrentNode.Tag = ni;
                        }
                    }

                    // Draw Node Child                    
                    if (CurrentNode != null && (CurrentNode.Nodes.Count > 0))
                    {                        
                        // Collapsed branches are never visited, so they are neither drawn nor
                        // counted by GetTreeWidth.
                        if (true == CurrentNode.IsExpanded)
                        {
                           DrawNode(CurrentNode.Nodes, e);
                        }
                    }
                }
                #endregion as all nodes finished.
            }
            return 0;
        }

        /// <summary>
        /// Maps a node's NodeType, and for some types its NodeSubType, NodeStatus and recording or
        /// alarm flag, to an index into TreeImageSet. Within a case, later tests overwrite earlier
        /// ones, so a status beats recording, and no status or no authority beats everything.
        /// Unlisted types and subtypes return 0, the same index DEVICEGROUP gets.
        /// </summary>
        private int GetImageNumber(TreeNode NowNode)
        {
            // A null node yields index 0.
            if (null == NowNode)
                return 0;

            int nImage_number = 0;

            // The Tag is unboxed for every test, so a node whose Tag is not a NodeInfo throws
            // here.
            switch (((NodeInfo)NowNode.Tag).NodeType)
            {
                //-- 장치그룹,장치,카메라,PTZ,알람출력 --//
                case NODETYPE.DEVICEGROUP:
                    nImage_number = 0;
                    break;
                    
                // DEVICE starts at 1, then takes 19 for DISABLE, 22 for DISCONNECT, or 27 for NONE
                // or NONEAUTHO. A node has only one status, so at most one of these applies.
                case NODETYPE.DEVICE:
                    nImage_number = 1;
                    if (NODESTATUS.DISABLE == ((NodeInfo)NowNode.Tag).NodeStatus)
                    {
                        nImage_number = 19;
                    }
                    if (NODESTATUS.DISCONNECT == ((NodeInfo)NowNode.Tag).NodeStatus)
                    {
                        nImage_number = 22;
                    }
                    if (NODESTATUS.NONE == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.NONEAUTHO == ((NodeInfo)NowNode.Tag).NodeStatus)
                    {
                        nImage_number = 27;
                    }
                    break;

                case NODETYPE.CAMERA:
                    // Cameras branch on subtype. Each subtype has its own base, recording,
                    // disabled, disconnected and no-authority indexes.
                    NODESUBTYPE subtype = ((NodeInfo)NowNode.Tag).NodeSubType;
                    switch (subtype)
                    {
                        case NODESUBTYPE.BOX:
                            // Example: a recording BOX camera whose status is DISCONNECT goes from
                            // 64 to 68 for recording, then to 67 for the disconnect, and returns
                            // 67. CAMERA_OFF and DISABLE_PARENT_CONNECT count as disabled, and
                            // DISCONNECT_PARENT_CONNECT counts as disconnected.
                            nImage_number = 64;
                            if (true == ((NodeInfo)NowNode.Tag).NowRecording)
                            {
                                nImage_number = 68;
                            }

                            if (NODESTATUS.DISABLE == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.DISABLE_PARENT_CONNECT == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.CAMERA_OFF == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 66;
                            }
                            if (NODESTATUS.DISCONNECT == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.DISCONNECT_PARENT_CONNECT == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 67;
                            }
                            if (NODESTATUS.NONE == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.NONEAUTHO == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 69;
                            }

                            break;

                        case NODESUBTYPE.DOME:
                            nImage_number = 70;
                            if (true == ((NodeInfo)NowNode.Tag).NowRecording)
                            {
                                nImage_number = 74;
                            }

                            if (NODESTATUS.DISABLE == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.DISABLE_PARENT_CONNECT == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.CAMERA_OFF == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 72;
                            }
                            if (NODESTATUS.DISCONNECT == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.DISCONNECT_PARENT_CONNECT == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 73;
                            }
                            if (NODESTATUS.NONE == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.NONEAUTHO == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 75;
                            }

                            break;
                        
                        case NODESUBTYPE.PT_DRIVER:
                            nImage_number = 76;
                            if (true == ((NodeInfo)NowNode.Tag).NowRecording)
                            {
                                nImage_number = 80;
                            }

                            if (NODESTATUS.DISABLE == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.DISABLE_PARENT_CONNECT == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.CAMERA_OFF == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 78;
                            }
                            if (NODESTATUS.DISCONNECT == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.DISCONNECT_PARENT_CONNECT == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 79;
                            }
                            if (NODESTATUS.NONE == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.NONEAUTHO == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 81;
                            }

                            break;

                        case NODESUBTYPE.WIDE_LENS:
                            nImage_number = 82;
                            if (true == ((NodeInfo)NowNode.Tag).NowRecording)
                            {
                                nImage_number = 86;
                            }

                            if (NODESTATUS.DISABLE == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.DISABLE_PARENT_CONNECT == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.CAMERA_OFF == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 84;
                            }
                            if (NODESTATUS.DISCONNECT == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.DISCONNECT_PARENT_CONNECT == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 85;
                            }
                            if (NODESTATUS.NONE == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.NONEAUTHO == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 87;
                            }

                            break;

                        // The NONE and PTZ subtypes of a CAMERA node share the plain camera
                        // indexes.
                        case NODESUBTYPE.NONE:
                        case NODESUBTYPE.PTZ:
                            nImage_number = 2;
                            if (true == ((NodeInfo)NowNode.Tag).NowRecording)
                            {
                                nImage_number = 26;
                            }

                            if (NODESTATUS.DISABLE == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.DISABLE_PARENT_CONNECT == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.CAMERA_OFF == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 20;
                            }
                            if (NODESTATUS.DISCONNECT == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.DISCONNECT_PARENT_CONNECT == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 23;
                            }
                            if (NODESTATUS.NONE == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.NONEAUTHO == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 28;
                            }

                            break; 
                    }
                    break;

                case NODETYPE.PTZ:
                    // PTZ nodes mirror the camera subtypes with their own base and recording
                    // indexes, but reuse the camera's disabled, disconnected and no-authority
                    // indexes.
                    NODESUBTYPE subtype_ptz = ((NodeInfo)NowNode.Tag).NodeSubType;
                    switch (subtype_ptz)
                    {   

                        case NODESUBTYPE.BOX_PTZ:
                            nImage_number = 65;
                            if (true == ((NodeInfo)NowNode.Tag).NowRecording)
                            {
                                nImage_number = 102;
                            }

                            if (NODESTATUS.DISABLE == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.DISABLE_PARENT_CONNECT == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.CAMERA_OFF == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 66;
                            }
                            if (NODESTATUS.DISCONNECT == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.DISCONNECT_PARENT_CONNECT == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 67;
                            }
                            if (NODESTATUS.NONE == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.NONEAUTHO == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 69;
                            }
                            break;

                        case NODESUBTYPE.DOME_PTZ:
                            nImage_number = 71;
                            if (true == ((NodeInfo)NowNode.Tag).NowRecording)
                            {
                                nImage_number = 103;
                            }

                            if (NODESTATUS.DISABLE == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.DISABLE_PARENT_CONNECT == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.CAMERA_OFF == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 72;
                            }
                            if (NODESTATUS.DISCONNECT == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.DISCONNECT_PARENT_CONNECT == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 73;
                            }
                            if (NODESTATUS.NONE == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.NONEAUTHO == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 75;
                            }
                            break;

                        case NODESUBTYPE.PT_DRIVER_PTZ:
                            nImage_number = 77;
                            if (true == ((NodeInfo)NowNode.Tag).NowRecording)
                            {
                                nImage_number = 104;
                            }

                            if (NODESTATUS.DISABLE == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.DISABLE_PARENT_CONNECT == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.CAMERA_OFF == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 78;
                            }
                            if (NODESTATUS.DISCONNECT == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.DISCONNECT_PARENT_CONNECT == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 79;
                            }
                            if (NODESTATUS.NONE == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.NONEAUTHO == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 81;
                            }
                            break;

                        // WIDE_LENS under PTZ starts at 83 but uses the same recording index, 86,
                        // as a non-PTZ wide-lens camera.
                        case NODESUBTYPE.WIDE_LENS:
                            nImage_number = 83;
                            if (true == ((NodeInfo)NowNode.Tag).NowRecording)
                            {
                                nImage_number = 86;
                            }

                            if (NODESTATUS.DISABLE == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.DISABLE_PARENT_CONNECT == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.CAMERA_OFF == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 84;
                            }
                            if (NODESTATUS.DISCONNECT == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.DISCONNECT_PARENT_CONNECT == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 85;
                            }
                            if (NODESTATUS.NONE == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.NONEAUTHO == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 87;
                            }
                            break;

                        case NODESUBTYPE.NONE:
                        case NODESUBTYPE.PTZ:
                            nImage_number = 3;
                            if (true == ((NodeInfo)NowNode.Tag).NowRecording)
                            {
                                nImage_number = 33;
                            }

                            if (NODESTATUS.DISABLE == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.DISABLE_PARENT_CONNECT == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.CAMERA_OFF == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 20;
                            }
                            if (NODESTATUS.DISCONNECT == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.DISCONNECT_PARENT_CONNECT == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 23;
                            }
                            if (NODESTATUS.NONE == ((NodeInfo)NowNode.Tag).NodeStatus || NODESTATUS.NONEAUTHO == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 28;
                            }
                            break;
                    }

                    break;

                case NODETYPE.ALARMOUT:
                    // Alarm outputs use NowAlarmON in place of recording; DISABLE overrides it,
                    // and DISCONNECT is checked last. No-authority statuses have no special index
                    // here.
                    NODESUBTYPE subtype_alarmout = ((NodeInfo)NowNode.Tag).NodeSubType;
                    switch (subtype_alarmout)
                    {
                        case NODESUBTYPE.LIGHT:
                            nImage_number = 88;
                            if (true == ((NodeInfo)NowNode.Tag).NowAlarmON)
                            {
                                nImage_number = 91;
                            }
                            if (NODESTATUS.DISABLE == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 89;
                            }
                            if (NODESTATUS.DISCONNECT == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 90;
                            }

                            break;

                        case NODESUBTYPE.SIREN:
                            nImage_number = 92;
                            if (true == ((NodeInfo)NowNode.Tag).NowAlarmON)
                            {
                                nImage_number = 95;
                            }
                            if (NODESTATUS.DISABLE == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 93;
                            }
                            if (NODESTATUS.DISCONNECT == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 94;
                            }

                            break;

                        case NODESUBTYPE.DOOR:
                            nImage_number = 108;
                            if (true == ((NodeInfo)NowNode.Tag).NowAlarmON)
                            {
                                nImage_number = 109;
                            }

                            if (NODESTATUS.DISABLE == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 110;
                            }

                            if (NODESTATUS.DISCONNECT == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 111;
                            }

                            break;

                        // Plain alarm outputs share the disabled and disconnected indexes 21 and
                        // 24 with ALARMBEEF and ALARMAUX.
                        case NODESUBTYPE.NONE:
                            nImage_number = 4;
                            if (true == ((NodeInfo)NowNode.Tag).NowAlarmON)
                            {
                                nImage_number = 25;
                            }
                            if (NODESTATUS.DISABLE == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 21;
                            }
                            if (NODESTATUS.DISCONNECT == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 24;
                            }

                            break;
                    }
                    break;

                case NODETYPE.ALARMBEEF:
                    // ALARMBEEF repeats ALARMOUT's LIGHT and SIREN indexes; only its NONE subtype
                    // differs.
                    NODESUBTYPE subtype_alarmbeef = ((NodeInfo)NowNode.Tag).NodeSubType;
                    switch ( subtype_alarmbeef )
                    {
                        case NODESUBTYPE.LIGHT:
                            nImage_number = 88;
                            if (true == ((NodeInfo)NowNode.Tag).NowAlarmON)
                            {
                                nImage_number = 91;
                            }
                            if (NODESTATUS.DISABLE == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 89;
                            }
                            if (NODESTATUS.DISCONNECT == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 90;
                            }

                            break;

                        case NODESUBTYPE.SIREN:
                            nImage_number = 92;
                            if (true == ((NodeInfo)NowNode.Tag).NowAlarmON)
                            {
                                nImage_number = 95;
                            }
                            if (NODESTATUS.DISABLE == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 93;
                            }
                            if (NODESTATUS.DISCONNECT == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 94;
                            }

                            break;

                        case NODESUBTYPE.NONE:
                            nImage_number = 57;
                            if (true == ((NodeInfo)NowNode.Tag).NowAlarmON)
                            {
                                nImage_number = 56;
                            }
                            if (NODESTATUS.DISABLE == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 21;
                            }
                            if (NODESTATUS.DISCONNECT == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 24;
                            }

                            break;
                    }
                    break;

                // ALARMAUX has no subtypes: it starts at 61, takes 60 when the alarm is on, then
                // the shared disabled and disconnected indexes.
                case NODETYPE.ALARMAUX:
                    nImage_number = 61;
                    if (true == ((NodeInfo)NowNode.Tag).NowAlarmON)
                    {
                        nImage_number = 60;
                    }
                    if (NODESTATUS.DISABLE == ((NodeInfo)NowNode.Tag).NodeStatus)
                    {
                        nImage_number = 21;
                    }
                    if (NODESTATUS.DISCONNECT == ((NodeInfo)NowNode.Tag).NodeStatus)
                    {
                        nImage_number = 24;
                    }
                    break;

                // Sensors have no on state; only DISABLE and DISCONNECT change the base index of
                // each subtype.
                case NODETYPE.SENSOR:
                    switch( ((NodeInfo)NowNode.Tag).NodeSubType )
                    {
                        case NODESUBTYPE.IR:
                            nImage_number = 99;
                            if (NODESTATUS.DISABLE == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 100;
                            }
                            if (NODESTATUS.DISCONNECT == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 101;
                            }

                            break;

                        case NODESUBTYPE.NONE:
                            nImage_number = 96;
                            if (NODESTATUS.DISABLE == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 97;
                            }
                            if (NODESTATUS.DISCONNECT == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 98;
                            }

                            break;

                        case NODESUBTYPE.ID:
                            nImage_number = 115;
                            if (NODESTATUS.DISABLE == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 116;
                            }
                            if (NODESTATUS.DISCONNECT == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 117;
                            }

                            break;

                        case NODESUBTYPE.ACS:
                            nImage_number = 119;
                            if (NODESTATUS.DISABLE == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 120;
                            }
                            if (NODESTATUS.DISCONNECT == ((NodeInfo)NowNode.Tag).NodeStatus)
                            {
                                nImage_number = 121;
                            }

                            break;
                    }

                    break;

                //-- 사용자 그룹,사용자,사이트,탭,미디어게이트웨이, 스케쥴 백업 --//
                case NODETYPE.USER_GROUP:
                    nImage_number = 6;
                    break;

                case NODETYPE.USER:
                    nImage_number = 7;
                    break;

                case NODETYPE.SITE:
                    nImage_number = 8;                
                    break;

                case NODETYPE.MEDIA_GATEWAY:
                    nImage_number = 9;
                    break;

                case NODETYPE.SCHEDULE_BACKUP:
                    nImage_number = 10;
                    break;

                //-- 라이브 레이아웃 --//
                case NODETYPE.LAYOUT:
                    nImage_number = 11;
                    break;

                //-- 맵 -- //
                case NODETYPE.MAP_LAYOUT:
                    nImage_number = 13;
                    break;
            
                case NODETYPE.MAP_LAYOUT_GROUP:
                    nImage_number = 12;
                    break;

                //-- 이벤트액션 --//
                case NODETYPE.EVENT_ACTION:
                    nImage_number = 14;
                    break;

                case NODETYPE.EVENT_TYPE:
                    nImage_number = 15;
                    break;

                case NODETYPE.EVENT_TYPE_PRESET:
                    nImage_number = 16;
                    break;

                case NODETYPE.EVENT_SUBTYPE_PRESET:
                    nImage_number = 17;
                    break;

                //-- 비디오분석 관련 --//   
                case NODETYPE.VAM:
                    nImage_number = 18;
                    break;

                case NODETYPE.CAMERA_DISCONNECT:
                    nImage_number = 23;
                    break;

                case NODETYPE.EVENT_TYPE_IV:
                    nImage_number = 29;
                    break;

                case NODETYPE.EVENT_SUBTYPE_IV:
                    nImage_number = 30;
                    break;

                case NODETYPE.SYSTEM:
                    nImage_number = 31;
                    break;

                case NODETYPE.VAM_CH:
                    nImage_number = 32;
                    break;

                case NODETYPE.OFS:
                    nImage_number = 34;
                    break;

                case NODETYPE.OPTICAL_ZONE:
                    nImage_number = 35;
                    break;

                case NODETYPE.POW_DEVICE:
                    nImage_number = 36;
                    break;

                case NODETYPE.NET_DEVICE:
                    nImage_number = 37;
                    break;

                case NODETYPE.PC_DEVICE:
                    nImage_number = 38;
                    break;

                case NODETYPE.OPT_DEVICE:
                    nImage_number = 34;
                    break;

                case NODETYPE.MOTION_DETECT:
                    nImage_number = 43;
                    break;

                case NODETYPE.VIDEO_LOSS:
                    nImage_number = 44;
                    break;

                case NODETYPE.VA_PASSING:
                    nImage_number = 45;
                    break;

                case NODETYPE.VA_ENTERING:
                    nImage_number = 46;
                    break;

                case NODETYPE.VA_EXITING:
                    nImage_number = 47;
                    break;

                case NODETYPE.VA_APPEARING:
                    nImage_number = 48;
                    break;

                case NODETYPE.VA_DISAPPEARING:
                    nImage_number = 49;
                    break;

                case NODETYPE.VA_SCENECHANGE:
                    nImage_number = 50;
                    break;

                case NODETYPE.VA_TRACKING:
                    nImage_number = 51;
                    break;

                case NODETYPE.VA_FACEDETECTING:
                    nImage_number = 52;
                    break;

                case NODETYPE.EVENT_TYPE_SENSOR:
                    nImage_number = 53;
                    break;

                case NODETYPE.EVENT_TYPE_ALARMOUT:
                    nImage_number = 54;
                    break;

                case NODETYPE.EVENT_TYPE_DEVICE:
                    nImage_number = 55;
                    break;
               
                case NODETYPE.TSM:
                    nImage_number = 58;
                    break;
                
                case NODETYPE.TSM_SYSTEM:
                    nImage_number = 59;
                    break;

                case NODETYPE.EVENT_ACTION_UNUSED:
                    nImage_number = 62;
                    break;

                case NODETYPE.AUDIODTECTION:
                    nImage_number = 63;
                    break;

                case NODETYPE.VOICE_BROADCAST_GROUP:
                    nImage_number = 105;
                    break;

                case NODETYPE.VOICEBROADCAST_CAMERA:
                    // AUDIO_ON selects 106; AUDIO_OFF and every other status give 107.
                    if (NODESTATUS.AUDIO_ON == ((NodeInfo)NowNode.Tag).NodeStatus)
                    {
                        nImage_number = 106;
                    }
                    else if (NODESTATUS.AUDIO_OFF == ((NodeInfo)NowNode.Tag).NodeStatus)
                    {
                        nImage_number = 107;
                    }
                    else
                    {
                        nImage_number = 107;
                    }
                    break;

		        case NODETYPE.CAMERA_SYSTEM:
			        nImage_number = 112;
			        break;

		        case NODETYPE.HIGH_AVAILABILITY:
			        nImage_number = 113;
			        break;

		        case NODETYPE.INTRUSION_DETECT:
			        nImage_number = 114;
			        break;

            
		        case NODETYPE.ACS:
			        nImage_number = 118;
			        break;

                // FED_SM is the one node type that IsCheckBox skips when drawing and hit-testing
                // check boxes.
                case NODETYPE.FED_SM:
                    nImage_number = 122;
                    break;
		        case NODETYPE.EPOS:
			        nImage_number = 123;
			        break;
                case NODETYPE.GOOGLE_SPOT:
                    nImage_number = 124;
                    break;
                case NODETYPE.GOOGLE_AREA:
                    nImage_number = 125;
                    break;
                case NODETYPE.GOOGLE_ROUTE:
                    nImage_number = 126;
                    break;
                case NODETYPE.GOOGLE_LAYER:
                    nImage_number = 127;
                    break;
                case NODETYPE.GOOGLE_BUILDING:
                    nImage_number = 128;
                    break;
                case NODETYPE.GOOGLE_FLOOR:
                    nImage_number = 129;
                    break;
                case NODETYPE.GOOGLE_ICON:
                    nImage_number = 130;
                    break;
                case NODETYPE.GOOGLE_LINE:
                    nImage_number = 131;
                    break;
                case NODETYPE.DEFOCUSED:
                    nImage_number = 132;
                    break;
                case NODETYPE.INTERCOM:
                    nImage_number = 133;
                    break;
                case NODETYPE.INTERCOM_CONNECT:
                    nImage_number = 134;
                    break;

                //disabled 135
                case NODETYPE.INTERCOM_DISABLE:
                    nImage_number = 135;
                    break;
                case NODETYPE.INTERCOM_DISCONNECT:
                    nImage_number = 136;
                    break;
                case NODETYPE.INTERCOM_NORMAL:
                    nImage_number = 137;
                    break;
                case NODETYPE.INTERCOM_BUSY:
                    nImage_number = 138;
                    break;                   
            }

            // DrawNode uses the index without a range check, so it must stay below the length of
            // TreeImageSet.
            return nImage_number;
        }

        /// <summary>
        /// Builds a node's clickable area from the x where its text starts. Left steps back one
        /// icon slot, Right adds the measured text width plus one pixel per character, and Top and
        /// Bottom copy the node's own bounds. A null node yields an all-zero bound.
        /// </summary>
        private NodeBound GetActualNodeBound(TreeNode NowNode, int TextStart_x)
        {
            NodeBound aNodeBoundid;
            aNodeBoundid.Left   = 0;
		    aNodeBoundid.Top    = 0;
            aNodeBoundid.Right  = 0;
            aNodeBoundid.Bottom = 0;

            if (null != NowNode)
            {  
                // Measures with DrawFont, the font DrawNode last set, which is not necessarily
                // this node's font.
                Size TextSize = CommonLib.CommUtil.MeasureString(NowNode.Text, DrawFont);

                // Example: a text start of 103 with an 80-pixel icon strip gives Left = 103 - 25 =
                // 78. A 4-character text measured 30 pixels wide then gives Right = 103 + 30 + 4 =
                // 137.
                aNodeBoundid.Left   = TextStart_x - (TreeImageSet[0].Width / 4 + 5);
                aNodeBoundid.Right  = TextStart_x + TextSize.Width + NowNode.Text.Length;
                aNodeBoundid.Top    = NowNode.Bounds.Top;
                aNodeBoundid.Bottom = NowNode.Bounds.Bottom;
            }

            return aNodeBoundid;
        }

        /// <summary>
        /// Returns the widest right edge of all nodes reachable through expanded branches, whether
        /// scrolled into view or not, by running DrawNode as a measuring pass with no paint
        /// arguments.
        /// </summary>
        public int GetTreeWidth()
        {
            TreeWidth = 0;
            // With e null, DrawNode draws nothing and skips the visibility test. It still clears
            // NodeOvered flags and updates the selection and top-node tracking, which can fire
            // deleFindAutoScroll.
            DrawNode(Nodes, null);
            return TreeWidth;
        }

        /// <summary>
        /// Shortens a name to fit a visible width by cutting characters in proportion to the pixel
        /// overflow, then appending five dots.
        /// </summary>
        private string MakeShortNodeName(NodeBound Nodebound, string NodeName, int VisibleWidth)
        {
            // Overflow in pixels past VisibleWidth, plus a 15-pixel margin. Example: Right 300 and
            // VisibleWidth 250 give 65.
            int OverHead = Nodebound.Right - VisibleWidth + 15;
            Size TextSize = CommonLib.CommUtil.MeasureString(NodeName, DrawFont);

            // Scales the character count by the fraction of the width that remains. Example: a
            // 20-character name 200 pixels wide with an overflow of 65 gives (200 - 65) * 20 / 200
            // = 13 in integer arithmetic. Results of 0 or less become 1.
            int NewLength = (TextSize.Width - OverHead) * NodeName.Length / TextSize.Width;
            if(NewLength <= 0)
            {
                NewLength =1;
            }

            // Keeps the leading characters and adds the dots, so the result is five characters
            // longer than NewLength.
            string ShortName = NodeName.Substring(0, NewLength);
            ShortName += ".....";

            return ShortName;
        }
        
        /// <summary>
        /// Disposal must run on the control's thread. When called from another thread, it invokes
        /// itself there and returns.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Invoke는 WinForm에서만
            if (InvokeRequired)
            {
                // Invoke blocks until the control's thread has run Dispose with the same disposing
                // flag.
                del_Dispose d = new del_Dispose(Dispose);
                Invoke(d, new object[] { disposing });
                
                return;
            }

            // Base disposal runs first. The tooltip, node references and tile font are released
            // afterwards.
            base.Dispose(disposing);

            if(TreeNodeTooltip != null)
            {
                // The tooltip is disposed and set to null, so a repeated Dispose call skips it.
                TreeNodeTooltip.Dispose();
                TreeNodeTooltip = null;
            }

            // Drops the node references this control holds, so they no longer keep those nodes
            // reachable from it.
            overedNode = null;
            m_SelectedNode = null;
            tempNode = null;
            TempNode = null;

            /* 폰트 */
            // DrawFont is either the control's own Font (shared with every control), which is
            // not this control's to dispose, or TileFont, which is.
            if (TileFont != null)
            {
                TileFont.Dispose();
                TileFont = null;
            }
        }
        #endregion
    }
}
