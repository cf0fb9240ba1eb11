/*
 * Draws one camera's recordings as coloured bars on a time scale and turns mouse input on the
 * scale into seek times, drag requests or window moves. SetRecData loads and filters the records,
 * splits any record that spans the skipped DST-start hour, and works out the repeated DST-end
 * hour. The graph box paint draws the records, the tick marks and the play marker, all placed by
 * TimeToPos over the visible window m_curStartUnitTime to m_curEndUnitTime. SetTimeScaleMode or
 * SetItemTimeScaleMode choose that window, and the window moves and playback shift it. The graph
 * box must paint before the time box, because it fills the tick positions that the labels are
 * placed on. Detail mode reports clicked times through a delegate, preview rows start playback by
 * drag and drop, and time mode shows only the scale with arrow buttons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;
using static CommonLib.Control.SearchTime;
using CommonCustomControlLib.CustomControls;
using CommonCustomControlLib.CustomControls.CustomTimeLine;


namespace CommonCustomControlLib
{
    public partial class TimeLineControl : UserControl
    {
        #region DELEGATE
        /// <summary>
        /// Invoked from TimeLineGraphBox_MouseUp in detail mode with the camera GUID parsed from
        /// Tag, the clicked time after it has been snapped to a recording, and the full recorded
        /// range from m_startRecTime to m_endRecTime.
        /// </summary>
        public delegate void AddCurTimeSelectedItemEventHander(Guid nUID, SYSTEM_TIME curTime, SYSTEM_TIME startRecTime, SYSTEM_TIME endRecTime);
        /// <summary>
        /// Called from TimeLineTimeBox_Paint in detail mode with the window start as HH:mm, or as
        /// HH:mm:ss for 5- and 10-minute windows. The start time is handed to this delegate and is
        /// not drawn on the scale.
        /// </summary>
        public delegate void SetStartTimeLabelEventHandler(string strStartTime);
        /// <summary>
        /// The end-side counterpart, given m_curEndUnitTime in the same formats. The last tick on
        /// the scale is left to whoever shows this string.
        /// </summary>
        public delegate void SetEndTimeLabelEventHandler(string strEndTime);
        /// <summary>
        /// Lets SetScreenAssignFlag call itself again through Invoke when it is reached from a
        /// thread other than the one that owns the label.
        /// </summary>
        private delegate void SetScreenAssignFlagDelegate(bool bAssign);
        #endregion

        #region ENUM_DEFINE

        /// <summary>
        /// Written by SetCurPlaySpeed, StarPlay, StopPlay and SetTimeLineConfigInfo. DrawSeekBar
        /// reads it to choose the forward or backward icon, and GetCurPlayMode returns its integer
        /// value.
        /// </summary>
        public enum PLAY_MODE
        {
            STOP = 0,
            FORWARD,
            BAKWARD,
        }

        /// <summary>
        /// The integer value of each member is used directly as the index into m_TIME_RANGE_Arry,
        /// so the members and that array must stay in the same order: 0 is 86400 s and 7 is 300 s.
        /// </summary>
        public enum TIME_RANGE_MODE
        {
            MODE_24H = 0,
            MODE_12H,
            MODE_6H,
            MODE_2H,
            MODE_1H,
            MODE_30M,
            MODE_10M,
            MODE_5M,
        }

        /// <summary>
        /// The int constructor casts its argument to this enum. The parameterless constructor keeps
        /// MODE_DETAIL.
        /// </summary>
        public enum TIME_LINE_MODE
        {
            MODE_DETAIL = 0,
            MODE_PREVIEW,
            MODE_TIME,
        }

        /// <summary>
        /// Each member is an index into m_recColorArray. The values run from 0 to 9, inside the
        /// COLOR_CNT slots of that array.
        /// </summary>
        private enum RecColor
        {
            Continue = 0,
            Manual,
            Alarm,
            Motion,
            VideoLoss,
            IV,
            AudioDetect,
            EdgeStorageBackup,
            Encrypted,
            UnKnown
        }

        #endregion
        #region Var

        /// <summary>
        /// Besides being a colour, this value is the selection marker. SetBackColor puts it on the
        /// graph box, and DrawTimeLineGraph compares the back colour against it before adding the
        /// translucent highlight on preview rows.
        /// </summary>
        private  Color SELECT_ITEM_COLOR = Color.FromArgb(0, 154, 252);

        /// <summary>
        /// Sizes m_recColorArray and also sets the number of type passes in DrawTimeLineGraph,
        /// which handles cases 0 to 10.
        /// </summary>
        private const int COLOR_CNT = 11;

        /// <summary>
        /// Seconds shown across the whole graph width for each scale mode, indexed by
        /// m_nCurTimeScaleMode. TimeToPos, PosToTime, SetTimeScaleRange and the window moves all
        /// divide or step by the selected entry.
        /// </summary>
        private int[] m_TIME_RANGE_Arry = { 
                                        86400, 
                                        43200,
                                        21600,
                                        7200,
                                        3600,
                                        1800,
                                        600,
                                        300 
                                      };
        /// <summary>
        /// One day in seconds. It counts how many windows fit in a day and shifts the window by
        /// whole days in non-detail paints. TIME_RANGE_5, one hour, drives the DST range
        /// arithmetic, and TIME_RANGE_6, half an hour, is the split point in GetTimeNearRecord.
        /// </summary>
        private const int TIME_RANGE_1 = 86400;
        private const int TIME_RANGE_2 = 43200;
        private const int TIME_RANGE_3 = 21600;
        private const int TIME_RANGE_4 = 7200;
        private const int TIME_RANGE_5 = 3600;
        private const int TIME_RANGE_6 = 1800;
        private const int TIME_RANGE_7 = 600;
        private const int TIME_RANGE_8 = 300;

        /// <summary>
        /// Twelve big tick intervals across the graph, each cut into five small ones, gives the
        /// sixty small intervals.
        /// </summary>
        private const int MAX_B_UNIT_NUM = 12;
        private const int MAX_S_UNIT_NUM = 60;

        /// <summary>
        /// Each array holds one more slot than the interval count, so that the right edge of the
        /// last interval also has a stored position.
        /// </summary>
        private float[] m_nBigUnitPos = new float[MAX_B_UNIT_NUM + 1];
        private float[] m_nSmalluintPos = new float[MAX_S_UNIT_NUM + 1];
        private const int TIMESTRING_LENGTH = 60;

        //[Data, Timeline관련]
        public  bool   m_bUsedSecond {get; set;}

        /// <summary>
        /// Assigned only in time mode by SetParentList. The arrow button handlers call it after a
        /// successful move so that the other rows follow the scale.
        /// </summary>
        private  TimeLineList     m_parentList;         //parent List
        /// <summary>
        /// Assigned only in preview mode. The double-click and release handlers use it to select
        /// this row by the control's Name.
        /// </summary>
        private  TimeLineInfoItem m_parentItem;         //parent TItem
        /// <summary>
        /// An external control. DrawSeekBar sets its Left to this.Left plus the marker x, so it is
        /// placed in the coordinates of this control's parent.
        /// </summary>
        private  SeekBar          m_PlayingSeekBar;     //parent SeekBar
        private  SeekBar          m_EventSeekBar;       //parent EventSeekBar

        /// <summary>
        /// The one list instance that the paint, snapping and DST code read. SetRecData and
        /// ClearRecData empty and refill it in place, and several methods lock on it.
        /// </summary>
        private List<CommonLib.Control.SearchTime.Record>	m_lstRecData             = new List<CommonLib.Control.SearchTime.Record>();   //녹화데이터 리스트

        /// <summary>
        /// The time of the selected event. DrawEventLoction places the event bar at it,
        /// DrawRepeatPlayRange builds the repeat band around it, and IsExistRecData checks it
        /// against the records. A year of 0 means that no event is set.
        /// </summary>
        public  SYSTEM_TIME m_EventTime                 = new SYSTEM_TIME();
        /// <summary>
        /// Set by SetRecData and returned by GetCamId. The mouse and DST code take the camera from
        /// Tag through GetUID instead.
        /// </summary>
        private Guid        m_nCamId;                                   //해당채널 아이디
        private PLAY_MODE   m_nPlayMode;                                //Play Status

        private String      m_strPlayModeIcon;

        /// <summary>
        /// Chooses the layout in the constructors and branches nearly every paint and mouse path.
        /// </summary>
        private TIME_LINE_MODE m_nTimeLineMode;                         //TimeLineMode

        private long    m_nCurTimeBarPos;                               //seekbar 의 위치 
        /// <summary>
        /// Index into m_TIME_RANGE_Arry, also compared with the TIME_RANGE_MODE values, so it must
        /// lie between 0 and 7.
        /// </summary>
        private int     m_nCurTimeScaleMode;                            //Time Range
        /// <summary>
        /// The number of time labels. SetTimeTotalNum sets 12 or 6, SetTimeLineConfigInfo can also
        /// pass 4, and the time box paint draws only for 12, 6 or 4. The value is also the divisor
        /// for the label interval, so 0 makes that paint return early.
        /// </summary>
        private int     m_nCurTimeTotalNum;                             //Time 구간에 따른 Num

        private CommonLib.DATE_FORMAT_TYPE m_nDateFormat = CommonLib.DATE_FORMAT_TYPE.DATE_GENERAL;
        private CommonLib.TIME_FORMAT_TYPE m_nTimeFormat = CommonLib.TIME_FORMAT_TYPE.TIME_GENERAL;

        /// <summary>
        /// False until the graph box has painted once. Before that m_nBigUnitPos holds only zeros,
        /// so TimeLineTimeBox_Paint skips drawing.
        /// </summary>
        private bool m_bTimeLineLoad;
        //지속시간
        private SYSTEM_TIME m_dstDuplicateRangeStartTime = new SYSTEM_TIME(1970, 1, 1, 0, 0, 0, 1);  //초기값 저장
        /// <summary>
        /// The start and end of the repeated DST-end hour. Both hold the 1970 value until
        /// SetDSTDuplicateRange runs with records. The click handler compares every clicked time
        /// against this pair.
        /// </summary>
        private SYSTEM_TIME m_dstDuplicateRangeEndTime = new SYSTEM_TIME(1970, 1, 1, 0, 0, 0, 1);    //초기값 저장      

        /// <summary>
        /// The position the marker shows. It is moved by timer1_Tick, by scrubbing and clicking in
        /// detail mode, and by SetCurTime, and DrawSeekBar converts it to x.
        /// </summary>
        public  SYSTEM_TIME m_curPlayTime   = SYSTEM_TIME.Now;          //현재 Play되는 Time

        /// <summary>
        /// The left edge of the visible window and the origin of TimeToPos and PosToTime, which use
        /// only its hour, minute and second.
        /// </summary>
        private SYSTEM_TIME m_curStartUnitTime = SYSTEM_TIME.Now;       //구간의 시작 시간
        /// <summary>
        /// The right edge of the window. Most range checks treat it as inclusive, and when a window
        /// ends at midnight it is pulled back to 23:59:59.
        /// </summary>
        private SYSTEM_TIME m_curEndUnitTime   = SYSTEM_TIME.Now;       //구간의 끝 시간

        /// <summary>
        /// Filled from the caller's record list by SetRecData through SetRecTimeRange. The preview
        /// drag starts playback at this time.
        /// </summary>
        public  SYSTEM_TIME m_startRecTime     = SYSTEM_TIME.Now;       //전체 녹화 구간의 시작 시간(리스트의 녹화 시작 시간)
        /// <summary>
        /// Passed out together with the start through the click delegate. The graph paint compares
        /// the dates of the two to detect data that spans several days.
        /// </summary>
        public  SYSTEM_TIME m_endRecTime       = SYSTEM_TIME.Now;       //전체 녹화 구간의 끝 시간(리스트의 녹화 끝 시간)

        /// <summary>
        /// The day that anchors the timeline. SetTimeScaleRange searches windows from its midnight,
        /// PosToTime builds times on its date, and MoveLeft, MoveRight and timer1_Tick stop at its
        /// day edges. SetCurTime, SetRecTimeRange and SetItemTimeScaleMode overwrite it.
        /// </summary>
        private SYSTEM_TIME m_curDate          = SYSTEM_TIME.Now;       //검색을 처음 눌렀을 때 시간

        /// <summary>
        /// Whether the marker may be shown. The window moves and SetItemTimeScaleMode set it from
        /// whether the play time lies in the window, and DrawSeekBar turns it back on once the play
        /// time returns.
        /// </summary>
        private bool    m_bDrawSeekBar;                                 //Seek Bar 유무
        /// <summary>
        /// A speed of 0 means stopped. The label shows the absolute value, prefixed by x or x/.
        /// </summary>
        private int     m_nCurPlaySpeed;                                //Play 속도
        private bool    m_bPlaying        = false;                       //재생 중인지 확인  
        /// <summary>
        /// Set through SetLocalMode. When true, the preview drag skips the recorder lookup and the
        /// DST adjustment, and marks the request for screen 1 after the drop.
        /// </summary>
        private bool    m_bSECFileMode    = false;
        /// <summary>
        /// True only when SetDSTDuplicateFlag finds records on the DST-end date that overlap the
        /// repeated hour. It turns on the black band, the split drawing of records and the choice
        /// dialog on click.
        /// </summary>
        private bool    m_bDSTDuplicateRange = false;
        /// <summary>
        /// Remembers that the user picked the DST copy of the repeated hour in the dialog. It is
        /// read through GetSelectDSTRangeInfo and cleared by UnSelectDSTRangeInfo.
        /// </summary>
        private bool    m_bUnderDSTFlag = false;

        /// <summary>
        /// Created in the Load handler with COLOR_CNT slots. SetTimeLineEventColor and GetRecColor
        /// fail on null before that.
        /// </summary>
        private Color[] m_recColorArray = null;
        /// <summary>
        /// A single shared brush whose colour is overwritten before every fill, by
        /// FillRecDataOnTimeLine and DrawDSTDuplicateBox.
        /// </summary>
        private SolidBrush m_br = null;

        /// <summary>
        /// The black 1-pixel pen for the frame and the tick marks. It is created in Load.
        /// </summary>
        private Pen m_pn = null;

        /// <summary>
        /// Set by the preview MouseDown and cleared by MouseUp or when a drag begins, so one press
        /// leads to at most one DoDragDrop.
        /// </summary>
        private bool m_bMousePressed = false;                           //drag drop 가능하게
        private string m_strSECFileName = null;

        /// <summary>
        /// Public press state for the graph. It is set on a left press and cleared on a left
        /// release over the graph or time box.
        /// </summary>
        public bool m_bMousePressedOnGraph = false;
        
        /// <summary>
        /// Changes only how the speed is printed: x/4 instead of x4. SetPlaySlowFlag and
        /// SetTimeLineConfigInfo set it, and SetCurPlaySpeed(0) clears it.
        /// </summary>
        private bool m_bSlowFlag = false;                               //slow play에 사용되는 flag
        /// <summary>
        /// Set to true by SetRecData in detail and preview modes, and cleared by ClearAll. In
        /// detail mode, DrawSeekBar draws the arrow, places the external bars and shows the label
        /// only while it is true.
        /// </summary>
        public  bool m_bAssignTileSelect = false;                      //화면에 있는 경우
        /// <summary>
        /// In preview mode, DrawSeekBar draws the red line only while this is true.
        /// SetScreenAssignFlag changes it and repaints.
        /// </summary>
        public bool m_bScreenAssign = false;
        /// <summary>
        /// True means no record is displayable. DrawSeekBar then draws nothing, and
        /// GetTimeNearRecord returns the time it was given. DrawTimeLineGraph sets it from its draw
        /// count in detail mode, and CheckNoDisplayRecType sets it from the category filter.
        /// </summary>
        private bool m_bNoDisplayRecType = false;
        private bool bSECMode = false;

        /// <summary>
        /// Serialises the body of SetScreenAssignFlag. It is separate from the lock on this used by
        /// the speed and format setters.
        /// </summary>
        private object lockobj = new object();

        private readonly int REPEAT_DURATION = 30;                      //repeat duration
        /// <summary>
        /// Seconds before m_EventTime that the repeat band covers. POST_TIME below gives the
        /// seconds after it.
        /// </summary>
        public  int PRE_TIME  = 30;

        public int POST_TIME = 30;
        /// <summary>
        /// When true, both paint handlers fill the band from DrawRepeatPlayRange in RepeatColor
        /// before drawing anything else.
        /// </summary>
        public  bool bDrawingRepeatSection { get; set; }                //repeat section을 표현할건가 

        /// <summary>
        /// Font family name for the time labels and for the play-time text drawn directly in
        /// preview mode.
        /// </summary>
        private string DefaultFont = CommonLib.CommUtil.GetDefaultFont();        

        //TimeLine Color
        public Color m_MotionColor = Color.FromArgb(220, 116, 200, 233);
        /// <summary>
        /// These public colours reach the drawing only when SetTimeLineEventColor copies them into
        /// m_recColorArray. Load does that once, so any later change must be followed by a call to
        /// SetTimeLineEventColor.
        /// </summary>
        public Color m_AudioColor = Color.FromArgb(220, 56, 225, 255);
        public Color m_LossColor = Color.FromArgb(220, 255, 166, 252);
        public Color m_IVColor = Color.FromArgb(220, 121, 131, 223);
        public Color m_AlarmColor = Color.FromArgb(220, 253, 183, 125);
        public Color m_ManualColor = Color.FromArgb(220, 232, 232, 232);
        public Color m_ContinueColor = Color.FromArgb(220, 149, 255, 128);
        public Color m_ESBColor = Color.FromArgb(255, 255, 255, 255);
        public Color m_EncColor = Color.FromArgb(255, 255, 255, 255);
        public Color m_UDEColor = Color.FromArgb(220, 165, 42, 42);                     // UDE-브라운색 갈색 A5550F
        public Color m_UnknowColor = Color.FromArgb(255, 255, 255, 255);

        /// <summary>
        /// Chooses bold time labels, and in the six-label layout a 17.5 px shift instead of 16.5
        /// px. TimeLineTextSizeChange sets it.
        /// </summary>
        private bool m_bBold = true;

        /// <summary>
        /// The time label point size, read on each time box paint. Changing it does not trigger a
        /// repaint.
        /// </summary>
        public int TIMELINE_FONT_SIZE = 8;
        private Color RepeatColor = Color.FromArgb(0, 128, 64);

        /// <summary>
        /// When true, DrawSeekBar also moves the event bar to m_EventTime each time it places the
        /// play marker.
        /// </summary>
        public bool bDrawEventLocation { get; set; }

        /// <summary>
        /// The three corners of the marker triangle, rewritten on each detail paint before
        /// FillPolygon.
        /// </summary>
        private PointF[] m_ArrowPoint = new PointF[3];

        /// <summary>
        /// Both constructors set this to true, which makes SetTimeTotalNum choose six labels
        /// whatever the scale.
        /// </summary>
        public bool bMiniMode { get; set; }
#endregion

        #region Delegate Component

        /// <summary>
        /// The three delegates below are public fields, and every call site checks them for null,
        /// so leaving one unset disables that output.
        /// </summary>
        public AddCurTimeSelectedItemEventHander DeleAddCurTimeSelectedItemEventHander = null;
        public SetStartTimeLabelEventHandler DeleSetStartTimeLabelEventHandler = null;
        public SetEndTimeLabelEventHandler DeleSetEndTimeEventHandler = null;

        #endregion


        #region INIT
        /// <summary>
        /// Builds a detail-mode timeline for the current day. Fields are set first, then the window
        /// is computed, then the children are created by InitializeComponent, then the detail
        /// colours and label are applied.
        /// </summary>
        public TimeLineControl()
        {
            this.m_nCamId               = Guid.Empty;
            this.m_parentItem           = null;
            this.m_nCurPlaySpeed        = 1;
            this.m_bSECFileMode         = false;
            this.bMiniMode              = true;

            this.m_nPlayMode            = PLAY_MODE.STOP;
            this.m_nTimeLineMode        = TIME_LINE_MODE.MODE_DETAIL;
            this.m_bTimeLineLoad        = false;
            // Scale index 0 is the 24-hour window. SetTimeScaleRange below then gives midnight to
            // 23:59:59 of today, because the single window ends at the next midnight, which is
            // pulled back one second.
            this.m_nCurTimeScaleMode    = 0;

            this.m_curPlayTime          = SYSTEM_TIME.Now;
            this.m_curStartUnitTime     = this.m_curPlayTime;
            this.m_curEndUnitTime       = this.m_curPlayTime;
            this.m_startRecTime         = this.m_curPlayTime;
            this.m_endRecTime           = this.m_curPlayTime;

            this.m_curDate              = this.m_curPlayTime;

            // The scale is set before InitializeComponent, so the null checks in SetTimeScaleMode
            // skip the invalidation.
            this.SetTimeScaleMode(this.m_nCurTimeScaleMode);

            // Creates the child controls and wires the paint and mouse handlers declared in the
            // designer part. Nothing below may touch a child before this call.
            InitializeComponent();

            // The arrow buttons belong to time mode only, so the detail layout hides them.
            this.TimeMoveRightBtn.Hide();
            this.TimeMoveLeftBtn.Hide();

            CurSeekTimeLabel.Hide();


            // The mode was set to detail a few lines above, so this branch runs on every use of
            // this constructor.
            if(TIME_LINE_MODE.MODE_DETAIL == m_nTimeLineMode)
            {
                this.TimeLineTimeBox.BackColor  = Color.FromArgb(19, 19, 19);
                this.TimeLineGraphBox.BackColor = Color.FromArgb(19, 19, 19);
                CurSeekTimeLabel.Show();
            }

            // Tag carries the camera GUID. Guid.Empty here makes GetUID return empty, and the
            // detail scrub handler then returns without moving the marker.
            this.Tag                        = Guid.Empty;
            this.m_bMousePressed            = false;
            this.m_bSlowFlag                = false;
            this.m_bDSTDuplicateRange       = false;
            this.m_bAssignTileSelect        = false;
            this.m_bUnderDSTFlag            = false;           
            this.m_bScreenAssign            = false;
            this.m_bNoDisplayRecType        = false;


            // Resets the button fonts to the same Tahoma values the designer sets.
            SetDefualtFont();
        }


        /// <summary>
        /// Assigns an 8.25 pt bold Tahoma font, newly created, to each of the four buttons.
        /// </summary>
        public void SetDefualtFont()
        {
            this.TimeMoveLeftBtn.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.TimeMoveRightBtn.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.ForwardPlayIcon.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.BackwardPlayIcon.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
        }

        /// <summary>
        /// Stores the external play seek bar. DrawSeekBar moves it to follow the marker and hides
        /// it when the marker leaves the window.
        /// </summary>
        public void SetSeekBar(SeekBar parentSeekbar)
        {
            this.m_PlayingSeekBar = parentSeekbar;
        }

        /// <summary>
        /// Stores the external event bar that DrawEventLoction places at m_EventTime and colours
        /// blue.
        /// </summary>
        public void SetEventSeekBar(SeekBar parentSeekbar)
        {
            this.m_EventSeekBar = parentSeekbar;
        }

        /// <summary>
        /// Builds a timeline in the given mode: 0 for detail, 1 for a 22 px preview row that can be
        /// dragged, 2 for the time scale with arrows. Unlike the parameterless constructor, it
        /// keeps the label hidden and leaves the shared brush and pen to Load.
        /// </summary>
        public TimeLineControl(int nMode)
        {
            this.m_nCamId            = Guid.Empty;
            // The mode comes in as an int. Values 0–2 map onto TIME_LINE_MODE.
            this.m_nTimeLineMode     = (TIME_LINE_MODE)nMode;
            this.bMiniMode           = true;
            this.m_bTimeLineLoad     = false;
            this.m_bDrawSeekBar      = true;
            this.m_bSECFileMode      = false;

            this.m_nCurTimeScaleMode = 0;

            this.m_curPlayTime       = SYSTEM_TIME.Now;
            this.m_curStartUnitTime  = this.m_curPlayTime;
            this.m_curEndUnitTime    = this.m_curPlayTime;
            this.m_startRecTime      = this.m_curPlayTime;
            this.m_endRecTime        = this.m_curPlayTime;

            this.m_curDate           = this.m_curPlayTime;

            // As in the other constructor, this runs before the children exist, so only the window
            // fields are computed here.
            this.SetTimeScaleMode(this.m_nCurTimeScaleMode);

            InitializeComponent();
            // Hidden in every mode here. In detail mode, DrawSeekBar shows the label once a tile
            // is assigned.
            CurSeekTimeLabel.Hide();

            this.m_bMousePressed = false;
            this.m_bSlowFlag = false;
            this.m_bPlaying = false;

            this.m_bNoDisplayRecType = false;

            // The control height used for the time-mode strip.
            int nHeght = 23;

            // A preview row is only the graph strip: the time box is hidden and the graph is moved
            // to y=1 in a 22 px tall control.
            if (TIME_LINE_MODE.MODE_PREVIEW == m_nTimeLineMode)
            {
                TimeLineTimeBox.Hide();

                this.Size = new Size(this.Width, 22);
                this.TimeLineGraphBox.Location = new Point(0, 1);
                this.TimeMoveRightBtn.Hide();
                this.TimeMoveLeftBtn.Hide();

                // Only preview items can be dragged out to start playback. The press, move and
                // release handlers are attached only in this mode.
                this.TimeLineGraphBox.AllowDrop = true;
                this.TimeLineGraphBox.MouseDown += new MouseEventHandler(this.TimeLineControl_MouseDown);
                this.TimeLineGraphBox.MouseUp += new MouseEventHandler(this.TimeLineControl_MouseUp);
                
                
            }
            else if (TIME_LINE_MODE.MODE_TIME == m_nTimeLineMode) //수직 Timeline
            {
                // Time mode paints the whole strip in a dark grey. DrawTimeLineGraph and
                // DrawSeekBar return early in this mode, so only the frame, the ticks and the
                // labels appear.
                this.TimeLineTimeBox.BackColor = Color.FromArgb(42, 42, 42);
                this.TimeLineGraphBox.BackColor = Color.FromArgb(42, 42, 42);
                
                this.BackColor = Color.FromArgb(42, 42, 42);
                
                this.Size = new Size(this.Width, nHeght);
                // Both boxes sit at the origin, so in time mode the labels overlay the graph box.
                this.TimeLineTimeBox.Location = new Point(0, 0);
                this.TimeLineGraphBox.Location = new Point(0, 0);
                this.TimeMoveRightBtn.Show();
                this.TimeMoveLeftBtn.Show();
            }
            this.Tag = Guid.Empty;
            this.m_bDSTDuplicateRange = false;
            this.m_bAssignTileSelect = false;
            this.m_bUnderDSTFlag = false;
            this.m_bScreenAssign = false;

            // Left null so that the Load handler creates them. DrawDSTDuplicateBox recreates the
            // brush if a paint comes first.
            this.m_br = null;
            this.m_pn = null;
        }


        /// <summary>
        /// Disposes the shared brush and pen. Dispose calls this only when disposing is true and
        /// the designer container exists.
        /// </summary>
        private void Relese()
        {

            if (this.m_br != null)
            {
                this.m_br.Dispose();
            }

            if (this.m_pn != null)
            {
                this.m_pn.Dispose();
            }
        }

        /// <summary>
        /// The press point from the preview MouseDown. Both MouseMove handlers ignore moves that
        /// share an X or a Y with it.
        /// </summary>
        private int m_nXOnMouseDown = 0;
        private int m_nYOnMouseDown = 0;

        /// <summary>
        /// Arms a drag on a left press and attaches the move handler that will start it.
        /// </summary>
        private void TimeLineControl_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.m_bMousePressed = true;

                m_nXOnMouseDown = e.X;
                m_nYOnMouseDown = e.Y;

                TimeLineGraphBox.MouseMove -= this.TimeLineControl_MouseMove;
                TimeLineGraphBox.MouseMove += new MouseEventHandler(this.TimeLineControl_MouseMove);
            }
        }

        /// <summary>
        /// Builds a request for a new recorded stream of this row's camera, starting at
        /// m_startRecTime, and hands it to DoDragDrop as a copy.
        /// </summary>
        private void TimeLineControl_MouseMove(object sender, MouseEventArgs e)
        {

            // Movement on only one axis is ignored. A drag starts only when X and Y both differ
            // from the press point.
            if (e.X == m_nXOnMouseDown || e.Y == m_nYOnMouseDown)
            {
                return;
            }

            // The handler unsubscribes itself, so one press starts at most one drag. MouseDown
            // subscribes again and removes any earlier subscription first, which avoids a double
            // subscription.
            this.TimeLineGraphBox.MouseMove -= this.TimeLineControl_MouseMove;

            if (m_bMousePressed) //drag drop 가능하게 만듬
            {
                if( MouseButtons.Left == e.Button )
                {
                    this.m_bMousePressed = false;

                    //드래그를 위한 데이타 준비
                    RequestObj       reqDragInfo = new RequestObj();
                    MediaReq         stDragData = new MediaReq();
                    // Tag must hold a GUID string, otherwise Guid.Parse throws.
                    stDragData.Uuid = Guid.Parse(this.Tag.ToString());

                    if (false == this.m_bSECFileMode)
                    {
                        // Outside local-file mode, the request names the parent channel looked up
                        // in the DataCenter singleton, and is marked as recorded.
                        stDragData.ParentUuid = DataCenter.GetInstance().GetParentUuid(stDragData.Uuid);
                        stDragData.m_nStreamType = STREAM_TYPE.DTYPE_RECORDED;

                        //시간 정보 설정
                        Recorder parentRecorder = (Recorder)DataCenter.GetInstance().GetChannel(stDragData.ParentUuid);

                        // Without a recorder for the parent, the start keeps whatever bDST it
                        // already carried, and only the end-of-DST check below can change it.
                        if (parentRecorder != null)
                        {
                            // bDST comes from the recorder's zone. If the start falls in the last
                            // hour before the DST end, it is forced to 1, so the drag asks for the
                            // first copy of the repeated hour.
                            this.m_startRecTime.bDST = parentRecorder.m_TimeZone.IsDaylightSavingTime(this.m_startRecTime.ToDateTime()) ? (byte)1 : (byte)0;

                        }

                        //UTC -> UTC+1
                        var DSTendTime = TimeLineCommonFuction.GetDaylightSavingEndTime(stDragData.Uuid, this.m_startRecTime.wYear);
                        // One hour before the DST end on the start's year, which marks the
                        // repeated hour. A start anywhere from that point up to the DST end
                        // inclusive is flagged bDST = 1.
                        var DSTRangeStartTime = DSTendTime.AddSeconds(-TIME_RANGE_5);

                        if (DSTRangeStartTime.ToDateTime() <= this.m_startRecTime.ToDateTime() && DSTendTime.ToDateTime() >= this.m_startRecTime.ToDateTime())
                        {
                            this.m_startRecTime.bDST = 1;
                        }
                    }

                    // The request carries a single time entry holding only the start time.
                    MediaReq.TimeInfo TimeInfo = new MediaReq.TimeInfo();
                    TimeInfo.m_tStart = this.m_startRecTime;
                    stDragData.m_lstTime = new List<MediaReq.TimeInfo> { TimeInfo };

                    reqDragInfo.m_lstData.Add(stDragData);
                    // REQ_STREAM_NEW aimed at the MAIN manager. The receiver of the drop acts on
                    // these values.
                    reqDragInfo.m_nCommand = REQ_TYPE.REQ_STREAM_NEW;
                    reqDragInfo.m_DestMan = MAN_TYPE.MAIN;

                    // DoDragDrop blocks until the drop finishes or is cancelled, and returns the
                    // effect the target accepted, or None.
                    DragDropEffects dEffect = this.DoDragDrop(reqDragInfo, DragDropEffects.Copy);

                    if (DragDropEffects.None != dEffect)
                    {
                        if (this.m_bSECFileMode == true)
                        {
                            // This line runs after DoDragDrop has returned, and only in local-file
                            // mode when the drop was accepted.
                            reqDragInfo.m_nScreenID = 0x00000001;
                        }
                    }
                }
            }


        }

        /// <summary>
        /// A left release disarms the drag and removes the move handler, so a press that never
        /// moved starts nothing.
        /// </summary>
        private void TimeLineControl_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.m_bMousePressed = false;
                this.TimeLineGraphBox.MouseMove -= this.TimeLineControl_MouseMove;
            }
        }

        /// <summary>
        /// Runs once when the control is first shown. It builds the colour table, applies the
        /// public colours, and creates the shared brush and pen.
        /// </summary>
        private void TimeLineControl_Load(object sender, EventArgs e)
        {
            m_recColorArray = new Color[COLOR_CNT];
            SetTimeLineEventColor();

            // The shared brush and pen exist only after Load. Paint paths that use m_pn before
            // Load would fail. DrawDSTDuplicateBox recreates the brush if it is missing.
            m_br = new SolidBrush(Color.FromArgb(220, this.m_recColorArray[(int)RecColor.UnKnown]));
            // The black pen that the graph paint uses for the frame and the tick marks.
            m_pn = new Pen(Color.FromArgb(0, 0, 0), 1);
        }

        /// <summary>
        /// Copies the public colour fields into the table by RecColor index and repaints. The table
        /// must exist, which means Load has run, or the first assignment throws.
        /// </summary>
        public void SetTimeLineEventColor()
        {
            this.m_recColorArray[(int)RecColor.Continue]         = this.m_ContinueColor;
            this.m_recColorArray[(int)RecColor.Manual]           = this.m_ManualColor;
            this.m_recColorArray[(int)RecColor.Alarm]            = this.m_AlarmColor;
            this.m_recColorArray[(int)RecColor.Motion]           = this.m_MotionColor;
            this.m_recColorArray[(int)RecColor.VideoLoss]        = this.m_LossColor;
            this.m_recColorArray[(int)RecColor.IV]               = this.m_IVColor;
            this.m_recColorArray[(int)RecColor.AudioDetect]      = this.m_AudioColor;
            this.m_recColorArray[(int)RecColor.UnKnown]          = this.m_UnknowColor;
            this.m_recColorArray[(int)RecColor.EdgeStorageBackup]= this.m_ESBColor;
            this.m_recColorArray[(int)RecColor.Encrypted]        = this.m_EncColor;

            ReDrawControl();
        }

        /// <summary>
        /// Ignored unless the control is in time mode. Only that mode shows the arrow buttons that
        /// call the parent list.
        /// </summary>
        public void SetParentList(TimeLineList tlList)
        {
            if (TIME_LINE_MODE.MODE_TIME == m_nTimeLineMode)
            {
                this.m_parentList = tlList;
            }
        }

        /// <summary>
        /// Ignored unless the control is in preview mode, where the double-click and release
        /// handlers select the row through this parent.
        /// </summary>
        public void SetParentItem(TimeLineInfoItem parentItem)
        {
            if (TIME_LINE_MODE.MODE_PREVIEW == m_nTimeLineMode)
            {
                this.m_parentItem = parentItem;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="ltRecData">TimeLine에서 그릴 타임라인 리스트</param>
        /// <param name="nCamId"></param>
        public void SetRecData(List<CommonLib.Control.SearchTime.Record> ltRecData, Guid nCamId)
        {
            // Replaces the drawn records with this camera's entries from ltRecData, splits any
            // record that spans the skipped DST-start hour, sets the recorded range and the play
            // time to the range start, and recomputes the DST-end flag and range. An empty result
            // leaves the range and the play time unchanged. Nothing is repainted here.
            this.m_nCamId = nCamId;

            // The list is cleared and refilled in place, not replaced, because callers hold it
            // from GetRecData and lock on it.
            if (m_lstRecData.Count > 0)
            {
                m_lstRecData.RemoveRange(0, m_lstRecData.Count);
            }

            //ltRecData에서 m_CamUUID가 nCamId인것들만 m_lstRecData에 대입(UDE가 같이 들어오기 때문)
            for (int nCnt = 0; nCnt < ltRecData.Count; nCnt++)
            {
                // Only this camera's records are kept, because the input can contain other records
                // as well.
                if (ltRecData[nCnt].m_CamUuid == nCamId)
                {
                    m_lstRecData.Add(ltRecData[nCnt]);
                }
            }


            // The first record's date decides the DST handling below, so the list is taken to hold
            // one day.
            if (m_lstRecData.Count > 0)
            {
                //Local의 경우 3시 구간이 중복이 되서, 따로 처리함
                var DSTStartTime = TimeLineCommonFuction.GetDaylightSavingStartTime(nCamId, m_lstRecData[0].m_tStart.wYear);       // 3시

                // On the DST start date, the hour skipped on the wall clock is cut out. Any record
                // spanning that whole hour is split into one part ending one second before the
                // start and one part starting at the hour's end.
                if (m_lstRecData[0].m_tStart.ToDateTime().Date == DSTStartTime.ToDateTime().Date)
                {
                    // Every record is moved to a temporary list, and m_lstRecData is rebuilt from
                    // it with the spanning records split.
                    var RemoveList = new List<CommonLib.Control.SearchTime.Record>();

                    for (int nCnt = 0; nCnt < m_lstRecData.Count; nCnt++)
                    {
                        RemoveList.Add(m_lstRecData[nCnt]);
                    }

                    if (m_lstRecData.Count > 0)
                    {
                        m_lstRecData.RemoveRange(0, m_lstRecData.Count);
                    }

                    // The end of the skipped hour, one hour after the DST start.
                    var DSTEndTime = DSTStartTime.AddSeconds(TIME_RANGE_5);        //4시

                    //3시 시간 구간은 별도 구간으로 나눔
                    for (int nCnt = 0; nCnt < RemoveList.Count; nCnt++)
                    {
                        // Only records that start before the gap and end after it are split. A
                        // record that touches the gap only partly is kept whole.
                        if (DSTStartTime.ToDateTime() > RemoveList[nCnt].m_tStart.ToDateTime() && DSTEndTime.ToDateTime() < RemoveList[nCnt].m_tEnd.ToDateTime())
                        {
                            CommonLib.Control.SearchTime.Record RecordData01 = new CommonLib.Control.SearchTime.Record();

                            RecordData01.m_CamUuid = RemoveList[nCnt].m_CamUuid;
                            RecordData01.m_nIVEvtType = RemoveList[nCnt].m_nIVEvtType;
                            RecordData01.m_nTrackID = RemoveList[nCnt].m_nTrackID;
                            RecordData01.m_nRecType = RemoveList[nCnt].m_nRecType;
                            RecordData01.m_tStart = RemoveList[nCnt].m_tStart;
                            // Example: with a DST start at 02:00, a record from 01:00 to 05:00
                            // becomes 01:00 to 01:59:59, and then 03:00 to 05:00 from the part
                            // below.
                            RecordData01.m_tEnd = DSTStartTime.AddSeconds(-1); 

                            RecordData01.m_tEnd.bDST = 0;

                            CommonLib.Control.SearchTime.Record RecordData02 = new CommonLib.Control.SearchTime.Record();

                            RecordData02.m_CamUuid = RemoveList[nCnt].m_CamUuid;
                            RecordData02.m_nIVEvtType = RemoveList[nCnt].m_nIVEvtType;
                            RecordData02.m_nTrackID = RemoveList[nCnt].m_nTrackID;
                            RecordData02.m_nRecType = RemoveList[nCnt].m_nRecType;

                            var ttRecTime = DSTEndTime;

                            // The second part starts exactly at the end of the gap and keeps the
                            // original end.
                            RecordData02.m_tStart = ttRecTime;
                            RecordData02.m_tEnd = RemoveList[nCnt].m_tEnd;

                            m_lstRecData.Add(RecordData01);
                            m_lstRecData.Add(RecordData02);

                        }
                        else
                        {
                            // Records that are not split are appended unchanged, so the rebuilt
                            // list keeps the input order, with each split pair in place of its
                            // record.
                            m_lstRecData.Add(RemoveList[nCnt]);
                        }
                        
                    }


                }
              


                // Placeholders that the helper overwrites through ref.
                SYSTEM_TIME startTime = SYSTEM_TIME.Now;
                SYSTEM_TIME endTime   = SYSTEM_TIME.Now;

                // The overall range is computed from the unfiltered input list for this camera,
                // not from the split list.
                TimeLineCommonFuction.GetStartOrEndTimeFromRecDataList(ltRecData, nCamId, ref startTime, ref endTime);

                // SetRecTimeRange also moves m_curDate to the start, and SetCurTime then sets the
                // play time and m_curDate to the same value.
                this.SetRecTimeRange(startTime, endTime);
                this.SetCurTime(startTime);              
            }

            // The DST flag is computed before the range because SetDSTDuplicateRange does not read
            // it. Both depend on m_lstRecData holding only this camera's records.
            if (TIME_LINE_MODE.MODE_DETAIL == m_nTimeLineMode || m_nTimeLineMode == TIME_LINE_MODE.MODE_PREVIEW)
            {
                // A loaded timeline counts as assigned, which lets DrawSeekBar show the detail
                // marker and label.
                this.m_bAssignTileSelect = true;
                this.SetDSTDuplicateFlag();
                this.SetDSTDuplicateRange();
            }

        }

        /// <summary>
        /// Sets the repeated hour to the hour that ends at the DST end of the first record's year.
        /// With no records it returns and keeps the previous range.
        /// </summary>
        private void SetDSTDuplicateRange()
        {
            // The camera comes from Tag, not from m_nCamId, so Tag must be set for the right time
            // zone to be used.
            Guid nCamID = this.GetUID ();
            lock (m_lstRecData)
            {
                if (m_lstRecData.Count > 0)
                {
                    var endtime     = TimeLineCommonFuction.GetDaylightSavingEndTime(nCamID, m_lstRecData[0].m_tStart.wYear);
                    // The duplicate range is the hour ending at the DST end. Example: an end at
                    // 03:00 gives 02:00–03:00.
                    var durationTime = endtime.AddSeconds(-3600);

                    this.m_dstDuplicateRangeStartTime   = durationTime;
                    this.m_dstDuplicateRangeEndTime     = endtime;
                }
                else
                {
                    return;
                }
            }

        }
        //DST 3,4시 구간인지 확인해서 플래그 활성화
        public void SetDSTDuplicateFlag()
        {
            // Cleared first, so each early return below leaves the flag false.
            this.m_bDSTDuplicateRange = false;

            lock (m_lstRecData)
            {
                if (m_lstRecData.Count > 0)
                {
                    // This takes the latest end and the earliest start across all records. It is
                    // O(n²), but it needs no sort order.
                    SYSTEM_TIME endEventTime = m_lstRecData.Find(r => m_lstRecData.Find(r2 => r2.m_tEnd > r.m_tEnd) == null).m_tEnd;
                    SYSTEM_TIME startEventTime = m_lstRecData.Find(r => m_lstRecData.Find(r2 => r2.m_tStart < r.m_tStart) == null).m_tStart;

                    // If the last recording already ends in DST time, the day never reaches the
                    // repeated hour, so the duplicate flag stays false.
                    if (endEventTime.bDST == 1)
                    {
                        return;
                    }

                    
                    // The DST end is taken for the camera in Tag and for the year of the first
                    // record.
                    Guid selectCamID = this.GetUID();
                    SYSTEM_TIME endTime = TimeLineCommonFuction.GetDaylightSavingEndTime(selectCamID, m_lstRecData[0].m_tStart.wYear);
                    var Date = endTime.ToDateTime();
                    // The duplicate range matters only when the DST end falls on the same date as
                    // the data shown.
                    if (Date.Date != m_lstRecData[0].m_tStart.ToDateTime().Date)
                    {
                        return;
                    }

                    // One hour before the DST end. The flag needs the recordings to end after this
                    // point and to start no later than the DST end.
                    var startTime = endTime.AddSeconds(-TIME_RANGE_5);

                    
                    // The flag is set only when the recordings overlap the hour [DST end - 3600 s,
                    // DST end].
                    if (!(startTime.ToDateTime () < endEventTime.ToDateTime()))
                    {
                        return;
                    }

                    if (endTime.ToDateTime() < startEventTime.ToDateTime())
                    {
                        return;
                    }
                    //3시 구간 별도구분 
                    this.m_bDSTDuplicateRange = true;
                }
            }
        }

        /// <summary>
        /// Tells callers whether the repeated hour is shown and asked about on click.
        /// </summary>
        public bool GetDSTFlag()
        {
            return this.m_bDSTDuplicateRange;
        }

        /// <summary>
        /// Returns the choice made in the last DST dialog: true if the DST copy was picked.
        /// </summary>
        public bool GetSelectDSTRangeInfo()
        {
            return this.m_bUnderDSTFlag;
        }

        public void UnSelectDSTRangeInfo()
        {
            this.m_bUnderDSTFlag = false;
        }

        /// <summary>
        /// In local mode the file name is stored, and outside it the name becomes an empty string.
        /// </summary>
        public void SetLocalMode(bool bFlag, string strSECFileName)
        {
            this.m_bSECFileMode = bFlag;
            if (this.m_bSECFileMode == true)
            {
                this.m_strSECFileName = strSECFileName;
            }
            else
            {
                this.m_strSECFileName = "";
            }
        }


        public string GetSECFileName()
        {
            return this.m_strSECFileName;
        }

        /// <summary>
        /// Returns the live list and not a copy. Callers see every later SetRecData or
        /// ClearRecData, and can lock on the same object.
        /// </summary>
        public List<CommonLib.Control.SearchTime.Record> GetRecData()
        {
            return m_lstRecData;
        }
        /// <summary>
        /// The camera passed to the last SetRecData, Guid.Empty before that.
        /// </summary>
        public Guid GetCamId()
        {
            return this.m_nCamId;
        }
        public int GetCurSpeed()
        {
            return this.m_nCurPlaySpeed;
        }
        /// <summary>
        /// Returns the play time as it is. It is not snapped to a recording.
        /// </summary>
        public SYSTEM_TIME GetCurTime()
        {
            return m_curPlayTime;
        }

        //Timeline모드 확인
        public void GetTimeLineConfigInfo(ref uint nScaleMode, ref SYSTEM_TIME startUnitTime, ref SYSTEM_TIME endUnitTime, ref uint nTotalNum, ref bool bPlaying, ref int nSpeed, ref int nPlaymode, ref bool bSlow)
        {
            // Exports the window, the label count and the playback state. SetTimeLineConfigInfo
            // takes the same values back in the same order.
            nScaleMode      = (uint)m_nCurTimeScaleMode;
            startUnitTime   = this.m_curStartUnitTime;
            endUnitTime     = this.m_curEndUnitTime;
            nTotalNum       = (uint)this.m_nCurTimeTotalNum;
            nSpeed          = m_nCurPlaySpeed;
            bPlaying        = m_bPlaying;
            nPlaymode       = (int)m_nPlayMode;

            bSlow = m_bSlowFlag;
        }

        /// <summary>
        /// Restores a state exported by GetTimeLineConfigInfo. The window is taken as given, not
        /// recomputed, and nothing is repainted.
        /// </summary>
        public void SetTimeLineConfigInfo(uint nScaleMode, SYSTEM_TIME startUnitTime, SYSTEM_TIME endUnitTime, uint nTotalNum, bool bPlaying, int nSpeed, int nPlaymode, bool bSlow)
        {
            // Cast without a check. The next paint indexes m_TIME_RANGE_Arry with it, so it must
            // lie between 0 and 7.
            this.m_nCurTimeScaleMode    = (int)nScaleMode;
            // Must be 12, 6 or 4 for labels to draw. A value of 0 makes the time box paint return
            // early.
            this.m_nCurTimeTotalNum     = (int)nTotalNum;
            this.m_curStartUnitTime     = startUnitTime;
            this.m_curEndUnitTime       = endUnitTime;
            this.m_nPlayMode            = (PLAY_MODE)nPlaymode;

            // Forward and backward go through SetCurPlaySpeed to keep the label in sync. Any other
            // mode stops playback. m_bPlaying is then overwritten by the caller's value.
            if (m_nPlayMode == PLAY_MODE.FORWARD)
            {
                this.SetCurPlaySpeed(nSpeed, true);
            }
            else if (m_nPlayMode == PLAY_MODE.BAKWARD)
            {
                this.SetCurPlaySpeed(nSpeed, false);
            }
            else
            {
                this.StopPlay();
                this.m_nPlayMode = PLAY_MODE.STOP;
            }
            // The caller's bPlaying wins over what SetCurPlaySpeed or StopPlay just set.
            this.m_bPlaying = bPlaying;

            m_bSlowFlag = bSlow;
        }


        /// <summary>
        /// Moves the play time and the anchor date together, without repainting. In detail mode the
        /// next graph paint refits the window if the play time lies outside it.
        /// </summary>
        public void SetCurTime(SYSTEM_TIME curTime)
        {
            this.m_curPlayTime = curTime;
            this.m_curDate = curTime;
        }

        /// <summary>
        /// Updates the speed, the direction and the playing flag, and refreshes the label's icon
        /// and speed text.
        /// </summary>
        public void SetCurPlaySpeed(int nSpeed, bool bForward)
        {
            // A speed of 0 means stop, whatever the direction.
            if (nSpeed == 0)
            {
                // The playback fields are changed under lock on this. The label calls in the stop
                // and forward branches are made after the lock is released.
                lock (this)
                {
                    m_nCurPlaySpeed = 0;
                    m_nPlayMode     = PLAY_MODE.STOP;
					m_bPlaying      = false;
                    m_bSlowFlag      = false;
                }

                CurSeekTimeLabel.SetSpeed("0");
                CurSeekTimeLabel.PlayIconShow(false);
            }
            else
            {
                if (bForward == true)
                {
                    bool bSlowFlag = false;
                    lock (this)
                    {
                        m_nCurPlaySpeed         = nSpeed;
                        m_nPlayMode             = PLAY_MODE.FORWARD;
                        m_bPlaying              = true;

                        bSlowFlag               = m_bSlowFlag;
                    }
                    CurSeekTimeLabel.SetForward();

                    // The slow flag shows the speed as a divisor, for example x/2 instead of x2.
                    if (bSlowFlag == true)
                    {
                        // Example: a speed of -4 with the slow flag set shows x/4, and without it
                        // x4.
                        CurSeekTimeLabel.SetSpeed("x/" + Math.Abs(m_nCurPlaySpeed).ToString());
                    }
                    else
                    {
                        CurSeekTimeLabel.SetSpeed("x" + Math.Abs(m_nCurPlaySpeed).ToString());
                    }

                    CurSeekTimeLabel.PlayIconShow(true);

                }
                else
                {
                    bool bSlowFlag = false;
                    lock (this)
                    {
                        m_nCurPlaySpeed = nSpeed;
                        m_nPlayMode = PLAY_MODE.BAKWARD;
                        m_bPlaying = true;
                        // In the backward branch the label direction is set inside the lock,
                        // unlike the forward branch.
                        CurSeekTimeLabel.SetBackward();

                        bSlowFlag = m_bSlowFlag;
                    }

                    if (bSlowFlag == true)
                    {
                        CurSeekTimeLabel.SetSpeed("x/" + Math.Abs(m_nCurPlaySpeed).ToString());
                    }
                    else
                    {
                        CurSeekTimeLabel.SetSpeed("x" + Math.Abs(m_nCurPlaySpeed).ToString());                        
                    }

                    CurSeekTimeLabel.PlayIconShow(true);
                }
            }
        }

        /// <summary>
        /// Stored under lock on this. It is not read in the drawing code here.
        /// </summary>
        public void SetDateFormat(DATE_FORMAT_TYPE dateFormat)
        {
            lock (this)
            {
                this.m_nDateFormat = dateFormat;
            }
        }
        public void SetTimeFormat(TIME_FORMAT_TYPE timeFormat)
        {
            lock (this)
            {
                this.m_nTimeFormat = timeFormat;
            }
        }

        public SYSTEM_TIME GetCurStartUnitTime()
        {
            return m_curStartUnitTime;
        }
        /// <summary>
        /// Only stores the value. The caller must repaint and keep the end consistent.
        /// </summary>
        public void SetCurStartUnitTime(SYSTEM_TIME startUnitTime)
        {
            this.m_curStartUnitTime = startUnitTime;
        }


        public SYSTEM_TIME GetCurEndUnitTime()
        {
            return m_curEndUnitTime;
        }
        /// <summary>
        /// Same as the start setter. MoveRight compares this value with 23:59:59 of m_curDate to
        /// detect the day end.
        /// </summary>
        public void SetCurEndUnitTime(SYSTEM_TIME endUnitTime)
        {
            this.m_curEndUnitTime = endUnitTime;
        }

        /// <summary>
        /// Sets only the mode and shows the play icon. The speed and m_bPlaying are left unchanged.
        /// </summary>
        public void StarPlay(PLAY_MODE mode)
        {
            CurSeekTimeLabel.PlayIconShow(true);
            this.m_nPlayMode = mode;
        }

        /// <summary>
        /// Unlike SetCurPlaySpeed(0), this leaves the slow flag and the speed text on the label
        /// unchanged.
        /// </summary>
        public void StopPlay()
        {
            CurSeekTimeLabel.PlayIconShow(false);
            this.m_nCurPlaySpeed = 0;
            this.m_nPlayMode = PLAY_MODE.STOP;
            this.m_bPlaying = false;
        }

        #endregion


        #region TimeLine_Graph

        /// <summary>
        /// The anchors stretch both boxes, and the next graph paint recomputes every tick position
        /// from the new width.
        /// </summary>
        private void TimeLineControl_Resize(object sender, EventArgs e)
        {
            TimeLineGraphBox.Invalidate();
            TimeLineTimeBox.Invalidate();
        }


        /// <summary>
        /// Painting order: repeat band, background strip or frame, window correction, records, DST
        /// band, ticks, then the play marker. The time box is invalidated between the last two, so
        /// its labels use the tick positions just computed.
        /// </summary>
        private void TimeLineGraphBox_Paint(object sender, PaintEventArgs e)
        {
            Graphics gc = e.Graphics;

            if (this.bDrawingRepeatSection)
            {
                var rc = this.DrawRepeatPlayRange(this.m_EventTime);
                rc.Height = this.TimeLineGraphBox.Height;
                SolidBrush fillBrush = new SolidBrush(RepeatColor);
                gc.FillRectangle(fillBrush, rc);
            }


            // Narrowed by one pixel on each side, so the frame sits inside the box.
            Rectangle rcbounds = this.TimeLineGraphBox.ClientRectangle;

            rcbounds.X += 1;            
            rcbounds.Width -= 2;            

            if (this.m_nTimeLineMode == TIME_LINE_MODE.MODE_DETAIL)
            {
                // The detail strip is 6 px tall at y=3, the same band that DrawTimeLineGraph fills
                // with records.
                rcbounds.Y = 3;
                rcbounds.Height = 6;

                SolidBrush backgroundBrush = new SolidBrush(Color.FromArgb(68, 68, 68));                
                gc.FillRectangle(backgroundBrush, rcbounds);
                backgroundBrush.Dispose();
            }
            else
            {
                // Outside detail mode the shared pen draws a frame, which requires that Load has
                // created it.
                rcbounds.Y += 1;
                rcbounds.Height -= 6;
                gc.DrawRectangle(m_pn, rcbounds);
            }


            if (this.m_nTimeLineMode == TIME_LINE_MODE.MODE_DETAIL)
            {
                // If the play time has left the visible window in detail mode, the window is
                // recomputed to contain it before drawing.
                if ((m_bDrawSeekBar == true) && ((this.m_curPlayTime.ToDateTime() < this.m_curStartUnitTime.ToDateTime()) || (this.m_curPlayTime.ToDateTime() > this.m_curEndUnitTime.ToDateTime())))
                {
                    // Recomputes the window from midnight of m_curDate so that it contains
                    // m_curPlayTime.
                    this.SetTimeScaleRange();
                }
            }
            else
            {
                // For multi-day data outside detail mode, the window shifts by a whole day toward
                // the play date, one day per paint.
                if (this.m_startRecTime.ToDateTime().Date != this.m_endRecTime.ToDateTime().Date)
                {
                    if (this.m_curStartUnitTime.ToDateTime().Date != this.m_curPlayTime.ToDateTime().Date)
                    {
                        if (this.m_curStartUnitTime.ToDateTime().Date < this.m_curPlayTime.ToDateTime().Date)
                        {
                            // TIME_RANGE_1 is 86400 s. Both edges shift one day, and a gap of
                            // several days closes over as many paints.
                            this.m_curStartUnitTime = this.m_curStartUnitTime.AddSeconds(TIME_RANGE_1);
                            this.m_curEndUnitTime = this.m_curEndUnitTime.AddSeconds(TIME_RANGE_1);

                        }
                        else if (this.m_curStartUnitTime.ToDateTime().Date > this.m_curPlayTime.ToDateTime().Date)
                        {
                            this.m_curStartUnitTime = this.m_curStartUnitTime.AddSeconds(-TIME_RANGE_1);
                            this.m_curEndUnitTime = this.m_curEndUnitTime.AddSeconds(-TIME_RANGE_1);
                        }
                    }
                }
            }


            // The records are drawn over the background strip or frame.
            DrawTimeLineGraph(gc);


            if (this.m_bDSTDuplicateRange == true)
            {
                // Drawn after the records, so the black band covers them inside the repeated hour.
                this.DrawDSTDuplicateBox(gc);          //타임라인 3시 4시 중간 검사바탕 그리기  (3~4시 사이)

                
            }

            /*** Draw Big unit 12 ***/
            float fBigUnitWidth = 0;
            fBigUnitWidth = (float)TimeLineGraphBox.Width / MAX_B_UNIT_NUM;

            // Example: a 700 px wide box gives big units of 700/12, about 58.33 px.
            float fBigUnitX = TimeLineGraphBox.Width;
            fBigUnitWidth = fBigUnitX / (float)MAX_B_UNIT_NUM;
            int byNumCount = 0;

            // m_nBigUnitPos holds the 13 big tick edges. TimeLineTimeBox_Paint reads them for
            // label placement, so the graph box must be painted first. m_bTimeLineLoad guards that
            // ordering.
            m_nBigUnitPos[byNumCount++] = 0;
            // The bottom of the big ticks: 8 px in detail mode, the full client height otherwise.
            int nHeight = 8;


            if (this.m_nTimeLineMode == TIME_LINE_MODE.MODE_DETAIL)
            {
                nHeight = 8;
            }
            else
            {
                Size b = TimeLineGraphBox.ClientSize;                
                nHeight = b.Height;
            }

            // Only the 11 inner ticks are drawn. The edges at 0 and at the full width are stored
            // but not drawn.
            for (int nUnitIndex = 1; nUnitIndex < MAX_B_UNIT_NUM; nUnitIndex++)
            {                
                m_nBigUnitPos[nUnitIndex] = m_nBigUnitPos[nUnitIndex - 1] + fBigUnitWidth;
                gc.DrawLine(m_pn, m_nBigUnitPos[nUnitIndex], 3, m_nBigUnitPos[nUnitIndex], nHeight);

            }

            // The last edge is set to the exact width, which removes any float drift from adding
            // the widths one by one.
            m_nBigUnitPos[MAX_B_UNIT_NUM] = fBigUnitX - 0;

            float nSmallUnitLow = 0;

            if (this.m_nTimeLineMode == TIME_LINE_MODE.MODE_DETAIL)
            {
                nSmallUnitLow = 7;
            }
            else
            {
                // Outside detail mode, half the client height, using integer division before the
                // float assignment.
                nSmallUnitLow = TimeLineGraphBox.ClientSize.Height / 2;                
            }

            /*** Draw Small Unit 60 ***/
            byNumCount = 0;
            for (int nBigUnitIndex = 0; nBigUnitIndex < MAX_B_UNIT_NUM; nBigUnitIndex++)
            {
                // Each big unit is split into 5 small ticks: the edge plus 4 drawn inner lines.
                // This gives 12*5 = 60 slots, with the last slot set to the right edge.
                float fSmallUnitWidth = (m_nBigUnitPos[nBigUnitIndex + 1] - m_nBigUnitPos[nBigUnitIndex]) / 5;
                float fSX = m_nBigUnitPos[nBigUnitIndex];
                m_nSmalluintPos[byNumCount++] = fSX;


                for (int nCurUnitIndex = 0; nCurUnitIndex < 4; nCurUnitIndex++)
                {
                    fSX += fSmallUnitWidth;
                    m_nSmalluintPos[byNumCount++] = fSX;

                    if (this.m_nTimeLineMode == TIME_LINE_MODE.MODE_DETAIL)
                    {
                        // Only detail mode draws the small ticks. The other modes still fill the
                        // positions.
                        gc.DrawLine(m_pn, fSX, 5, fSX, nSmallUnitLow);
                    }
                }
            }
            // Slot 60 is the right edge. The loop above filled slots 0 to 59.
            m_nSmalluintPos[byNumCount] = m_nBigUnitPos[MAX_B_UNIT_NUM];

            // From here on, the time box paint may read m_nBigUnitPos.
            m_bTimeLineLoad = true;

            //TimeLine은 그리기를 다하고 무조건 redraw를 함.
            this.TimeLineTimeBox.Invalidate();

            //내부에서 그리기 판단, 전역으로 플래그 이용
            DrawSeekBar(gc);
        }

        /// <summary>
        /// Looks up the colour for a record type in the table built by SetTimeLineEventColor. Any
        /// type not listed falls back to the unknown colour.
        /// </summary>
        private Color GetRecColor(RECORD_TYPE curType)
        {
            if (curType == RECORD_TYPE.RECORD_TYPE_MOTION)
            {
                return this.m_recColorArray[(int)RecColor.Motion];                
            }
            else if (curType == RECORD_TYPE.RECORD_TYPE_CONTINUOUS || curType == RECORD_TYPE.RECORD_TYPE_JPEG)
            {
                // JPEG recordings share the continuous colour.
                return this.m_recColorArray[(int)RecColor.Continue];
            }
            else if (curType == RECORD_TYPE.RECORD_TYPE_ALARM)
            {
                return this.m_recColorArray[(int)RecColor.Alarm];
            }
            else if ((int)curType == 65535)
            {
                // The value 65535 is treated as unknown, the same as RECORD_TYPE_NONE.
                return this.m_recColorArray[(int)RecColor.UnKnown];
            }
            else if (curType == RECORD_TYPE.RECORD_TYPE_IV)
            {
                return this.m_recColorArray[(int)RecColor.IV];
            }
            else if (curType == RECORD_TYPE.RECORD_TYPE_MANUAL)
            {
                return this.m_recColorArray[(int)RecColor.Manual];
            }
            else if (curType == RECORD_TYPE.RECORD_TYPE_NONE)
            {
                return this.m_recColorArray[(int)RecColor.UnKnown];
            }
            else if (curType == RECORD_TYPE.RECORD_TYPE_VLOSS)
            {
                return this.m_recColorArray[(int)RecColor.VideoLoss];
            }
            else if (curType == RECORD_TYPE.RECORD_TYPE_AUDIO_DETECTION)
            {
                return this.m_recColorArray[(int)RecColor.AudioDetect];
            }
            else if (curType == RECORD_TYPE.RECORD_TYPE_EDGE_STORAGE_BACKUP_USE)
            {
                return this.m_recColorArray[(int)RecColor.EdgeStorageBackup];
            }
            else if (curType == RECORD_TYPE.RECORD_TYPE_ENCRYPTED)
            {
                return this.m_recColorArray[(int)RecColor.Encrypted];
            }
            else
            {
                return this.m_recColorArray[(int)RecColor.UnKnown];
            }


        }

        /// <summary>
        /// The value from the last DrawTimeLineGraph pass in detail mode, or from
        /// CheckNoDisplayRecType.
        /// </summary>
        public bool IsNoDisplayRecType()
        {
            return this.m_bNoDisplayRecType;
        }

        /// <summary>
        /// The timeline counts as empty unless at least one record passes the category filter. SEC
        /// mode bypasses the filter.
        /// </summary>
        public void CheckNoDisplayRecType()
        {
            // Stays true for an empty list.
            this.m_bNoDisplayRecType = true;

            for (int nCnt = 0; nCnt < m_lstRecData.Count; nCnt++)
            {
                if (false == this.bSECMode)
                {
                    if (TimeLineCommonFuction.CheckCategorySearchFilter(m_lstRecData[nCnt].m_nRecType, m_lstRecData[nCnt].m_nIVEvtType) == true)
                    {
                        this.m_bNoDisplayRecType = false;
                        break;
                    }
                }
                else
                {
                    this.m_bNoDisplayRecType = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Fills the repeated DST hour with solid black, from m_dstDuplicateRangeStartTime to
        /// m_dstDuplicateRangeEndTime as placed by TimeToPos. Time mode draws nothing.
        /// </summary>
        private void DrawDSTDuplicateBox(Graphics gc)
        {
            if (TIME_LINE_MODE.MODE_TIME == this.m_nTimeLineMode)
            {
                return;
            }
            float nPosX    = 0.0f;
            float nBlock_Y = 0.0f;

            float nBlock_Width;
            float nBlock_Height;

            // The full client height is the default, and detail mode narrows it to its 6 px strip.
            var rc = this.TimeLineGraphBox.ClientRectangle;
            nBlock_Height = rc.Height;


            if (this.m_nTimeLineMode == TIME_LINE_MODE.MODE_DETAIL)
            {
                nBlock_Y = 3;
                nBlock_Height = 6;
            }
            else
            {
                // This first value is overwritten. Outside detail mode the box starts below its
                // own height.
                nBlock_Y = (this.TimeLineGraphBox.ClientRectangle.Height - 8) / 2;

                nBlock_Y = nBlock_Height + 3;
            }

            // The brush is missing when the int constructor ran and a paint came before Load. It
            // is created here so that the fill below has a brush.
            if (this.m_br == null)
            {
                this.m_br = new SolidBrush(Color.FromArgb(220, this.m_recColorArray[(int)RecColor.UnKnown]));
            }

            
            //3시~4시 특별 검은색 바탕 표현
            var BlackBoxStartTime = this.TimeToPos(this.m_dstDuplicateRangeStartTime);
            // TimeToPos uses only the hour, minute and second, so the band sits at those clock
            // positions in the current window, whatever the date.
            var BlackBoxEndTime = this.TimeToPos(this.m_dstDuplicateRangeEndTime);

            //무조건 Black으로 보여주는 것이기 때문에 검정색으로 지정해줌.
            this.m_br.Color = Color.FromArgb(0, 0, 0);

            nPosX = BlackBoxStartTime;
            nBlock_Width = BlackBoxEndTime - BlackBoxStartTime;

            //3시~4시 특별 검은색 바탕 표현
            gc.FillRectangle(this.m_br, nPosX, nBlock_Y, nBlock_Width, nBlock_Height);
        }
        //timeline 그리기
        private void DrawTimeLineGraph(Graphics gc)
        {
            // Fills one bar per record in type passes. In detail mode it records whether anything
            // was drawn, which gates the seek bar and snapping. Time mode draws nothing.
            if (TIME_LINE_MODE.MODE_TIME == this.m_nTimeLineMode)
            {
                return;
            }
            float nBlock_Height;
            float nBlock_Y;

            if (this.m_nTimeLineMode == TIME_LINE_MODE.MODE_DETAIL)
            {
                nBlock_Height = 6;
                nBlock_Y = 3;
            }
            else
            {
                // Preview bars start 4 px down and leave 11 px of the client height outside the
                // bar.
                nBlock_Height = TimeLineGraphBox.ClientRectangle.Height - 11;
                nBlock_Y = 4;
            }


            // Counts fills across every pass. A record split for DST adds two.
            ulong nDrawRecCnt = 0;
            float nPosX = 0.0f;
            float nPosEX = 0.0f;

            // Records are drawn in passes by type, so later types paint over earlier ones. Type 10
            // is drawn last and takes the raw value 8192 even though GetRecColor has no entry for
            // it.
            for (int nCurType = 0; nCurType < COLOR_CNT; nCurType++)
            {
                for (int nRecCnt = 0; nRecCnt < m_lstRecData.Count; nRecCnt++)                      //event 발생하는 개수만큼 for문
                {
                    switch (nCurType)
                    {
                        // Pass order: unknown, manual, continuous or JPEG, audio, motion, alarm,
                        // IV, video loss, edge backup, encrypted, then type 8192. For example, an
                        // alarm span over a continuous span ends up in the alarm colour.
                        case 0:
                            if (m_lstRecData[nRecCnt].m_nRecType != RECORD_TYPE.RECORD_TYPE_NONE
                                && (int)m_lstRecData[nRecCnt].m_nRecType != 65535)
                            {
                                continue;
                            }
                            break;
                        case 1:
                            if (m_lstRecData[nRecCnt].m_nRecType != RECORD_TYPE.RECORD_TYPE_MANUAL)
                            {
                                continue;
                            }
                            break;
                        case 2:
                            if (m_lstRecData[nRecCnt].m_nRecType != RECORD_TYPE.RECORD_TYPE_CONTINUOUS
                                && m_lstRecData[nRecCnt].m_nRecType != RECORD_TYPE.RECORD_TYPE_JPEG)
                            {
                                continue;
                            }
                            break;
                        case 3:
                            if (m_lstRecData[nRecCnt].m_nRecType != RECORD_TYPE.RECORD_TYPE_AUDIO_DETECTION)
                            {
                                continue;
                            }
                            break;
                        case 4:
                            if (m_lstRecData[nRecCnt].m_nRecType != RECORD_TYPE.RECORD_TYPE_MOTION)
                            {
                                continue;
                            }
                            break;
                        case 5:
                            if (m_lstRecData[nRecCnt].m_nRecType != RECORD_TYPE.RECORD_TYPE_ALARM)
                            {
                                continue;
                            }
                            break;
                        case 6:
                            if (m_lstRecData[nRecCnt].m_nRecType != RECORD_TYPE.RECORD_TYPE_IV)
                            {
                                continue;
                            }
                            break;
                        case 7:
                            if (m_lstRecData[nRecCnt].m_nRecType != RECORD_TYPE.RECORD_TYPE_VLOSS)
                            {
                                continue;
                            }
                            break;
                        case 8:
                            if (m_lstRecData[nRecCnt].m_nRecType != RECORD_TYPE.RECORD_TYPE_EDGE_STORAGE_BACKUP_USE)
                            {
                                continue;
                            }
                            break;
                        case 9:
                            if (m_lstRecData[nRecCnt].m_nRecType != RECORD_TYPE.RECORD_TYPE_ENCRYPTED)
                            {
                                continue;
                            }
                            break;
                        case 10:
                            if ((int)m_lstRecData[nRecCnt].m_nRecType != 8192)
                            {
                                continue;
                            }
                            break;
                    }

                    // A record that starts in DST and ends after the change crosses the repeated
                    // hour. It is drawn twice: from its start up to the end of the range, then
                    // from the start of the range up to its end. The two pieces overlap on the
                    // shared hour.
                    if (this.m_bDSTDuplicateRange == true && m_lstRecData[nRecCnt].m_tStart.bDST == 1 && m_lstRecData[nRecCnt].m_tEnd.bDST == 0)
                    {
                        //DST 바뀌는 구간
                        nPosX = TimeToPos(m_lstRecData[nRecCnt].m_tStart);
                        nPosEX = TimeToPos (this.m_dstDuplicateRangeEndTime);
                        this.FillRecDataOnTimeLine(gc, m_lstRecData[nRecCnt], nPosX, nBlock_Y, nPosEX - nPosX, nBlock_Height, ref nDrawRecCnt, bSECMode);

                        nPosX = TimeToPos(this.m_dstDuplicateRangeStartTime);
                        nPosEX = TimeToPos(m_lstRecData[nRecCnt].m_tEnd);
                    }
                    else if (bSECMode == true && nRecCnt == 0 && this.m_lstRecData[0].m_tStart.wDay != this.m_lstRecData[nRecCnt].m_tEnd.wDay)
                    {
                        // The first record of a local file that crosses midnight is drawn only
                        // from midnight of its end day. Example: 23:00 to 01:00 the next day is
                        // drawn from 00:00 to 01:00.
                        var endtime = this.m_lstRecData[nRecCnt].m_tEnd;
                        nPosX = TimeToPos(new SYSTEM_TIME(endtime.wYear, endtime.wMonth, endtime.wDay, 0, 0, 0, 0));
                        
                        nPosEX = TimeToPos(this.m_lstRecData[nRecCnt].m_tEnd);
                    }
                    else
                    {
                        // In the usual case the bar runs from the record's start to its end, both
                        // placed by clock time within the current window.
                        nPosX  = TimeToPos(m_lstRecData[nRecCnt].m_tStart);
                        nPosEX = TimeToPos(m_lstRecData[nRecCnt].m_tEnd);
                    }

                    // For DST-split records this second fill draws the part from the repeated
                    // hour's start to the record's end.
                    this.FillRecDataOnTimeLine(gc, m_lstRecData[nRecCnt], nPosX, nBlock_Y, nPosEX - nPosX, nBlock_Height, ref nDrawRecCnt, bSECMode);
                }
            }

            if (TIME_LINE_MODE.MODE_PREVIEW == this.m_nTimeLineMode)
            {
                // The selection highlight appears only while the graph box back colour equals
                // SELECT_ITEM_COLOR, as set through SetBackColor.
                if (this.TimeLineGraphBox.BackColor == SELECT_ITEM_COLOR)
                {
                    // Alpha 128 blends the selection colour over the bars across the whole control
                    // width.
                    SolidBrush highLightBox = new SolidBrush(Color.FromArgb(128, SELECT_ITEM_COLOR.R, SELECT_ITEM_COLOR.G, SELECT_ITEM_COLOR.B));

                    gc.FillRectangle(highLightBox, 0, 0, this.Width, this.TimeLineGraphBox.Height);

                    highLightBox.Dispose();
                }
            }

            // In detail mode, the draw count decides whether the seek bar and GetTimeNearRecord
            // treat the timeline as empty.
            if (this.m_nTimeLineMode == TIME_LINE_MODE.MODE_DETAIL)
            {
                if (nDrawRecCnt > 0)
                {
                    this.m_bNoDisplayRecType = false;
                }
                else
                {
                    this.m_bNoDisplayRecType = true;
                }
            }
        }

        /// <summary>
        /// Sets the shared brush to the record's colour and fills its bar. The draw count goes up
        /// even when an encrypted record is not drawn outside detail mode.
        /// </summary>
        private void FillRecDataOnTimeLine(Graphics gc, CommonLib.Control.SearchTime.Record recData, float gBlock_X, float gBlock_Y, float gBlock_Width, float gBlock_Height, ref ulong nDrawRecCnt, bool bSECMode)
        {
            this.m_br.Color = GetRecColor(recData.m_nRecType);
            // A zero-width record would be invisible, so it gets at least a 0.1 px sliver.
            if (gBlock_Width == 0)
            {
                // Only an exact zero is widened. A negative width from an end placed before its
                // start is passed to FillRectangle as it is.
                gBlock_Width = 0.1f;
            }

            // Encrypted records are drawn only in detail mode, as a 2 px strip above the bar, so
            // the type underneath stays visible.
            if (recData.m_nRecType == RECORD_TYPE.RECORD_TYPE_ENCRYPTED)
            {
                if (TIME_LINE_MODE.MODE_DETAIL == this.m_nTimeLineMode)
                {
                    // With the detail strip at y=3, this strip covers y=1 and y=2, just above the
                    // bar.
                    gc.FillRectangle(this.m_br, gBlock_X, gBlock_Y - 3, gBlock_Width, 2);
                }
            }
            else
            {
                gc.FillRectangle(this.m_br, gBlock_X, gBlock_Y, gBlock_Width, gBlock_Height);
            }

            nDrawRecCnt++;

        }

        //TimeLine의 seekbar
        public void DrawSeekBar(Graphics gc)
        {
            // Places the play marker and its time label. Detail mode uses an arrow, the external
            // seek bar and the label control. Preview mode uses a red line and drawn text.
            // Afterwards it moves the detail window if the play time has left it.
            if (TIME_LINE_MODE.MODE_TIME == this.m_nTimeLineMode)
            {
                return;
            }

            // A preview row shows the marker only while it is assigned to a screen.
            if (TIME_LINE_MODE.MODE_PREVIEW == this.m_nTimeLineMode)
            {
                if (this.m_bScreenAssign == false)
                {
                    return;
                }
            }


            // With nothing displayable there is no marker, and the label and external bars keep
            // their last state.
            if (this.m_bNoDisplayRecType == true)
            {
                return;
            }

            // If the marker was hidden, it is shown again only once the play time is back inside
            // the window. Otherwise the label and both external seek bars are hidden.
            if (m_bDrawSeekBar == false)
            {
                if ((this.m_curPlayTime.ToDateTime() >= this.m_curStartUnitTime.ToDateTime()) && (this.m_curPlayTime.ToDateTime() <= this.m_curEndUnitTime.ToDateTime()))
                {
                    m_bDrawSeekBar = true;
                    if (bDrawEventLocation == true)
                        DrawEventLoction(this.m_EventTime);
                }
                else
                {
                    CurSeekTimeLabel.Hide();

                    if (m_PlayingSeekBar != null)
                    {
                        m_PlayingSeekBar.Hide();
                    }

                    if (m_EventSeekBar != null)
                    {
                        m_EventSeekBar.Hide();
                    }
                    return;
                
                }
            }

			Pen pen = new Pen(Color.Red, 1);
            SolidBrush brush = new SolidBrush(Color.FromArgb(255, 0, 0));
            SolidBrush brushInnerCircle = new SolidBrush(Color.FromArgb(255, 255, 255));
            Font DefaultFont12 = new Font(DefaultFont, 9, FontStyle.Bold);


            // The marker x in graph pixels. Example: a 1-hour window starting at 10:00 and 700 px
            // wide puts 10:15:00 at 175.
            float fcurTPos = TimeToPos(this.m_curPlayTime);

            
            if (this.m_nTimeLineMode == TIME_LINE_MODE.MODE_DETAIL)
            {
                if (m_bAssignTileSelect == true)
                {
                    
                    // A triangle 8 px wide and 4 px tall, sitting on the bottom edge of the graph
                    // box and offset 0.3 px.
                    float fBPosX = fcurTPos + 0.3f;
                    this.m_ArrowPoint[0] = new PointF(fBPosX, this.TimeLineGraphBox.ClientSize.Height - 4);
                    this.m_ArrowPoint[1] = new PointF(fBPosX - 4, this.TimeLineGraphBox.ClientSize.Height);
                    this.m_ArrowPoint[2] = new PointF(fBPosX + 4, this.TimeLineGraphBox.ClientSize.Height);

                    gc.FillPolygon(brush, this.m_ArrowPoint);

                    if (m_PlayingSeekBar != null)
                    {
                        // this.Left converts the marker x into the parent's coordinates, where the
                        // external bar lives.
                        m_PlayingSeekBar.Left = this.Left + (int)fcurTPos;
                        m_PlayingSeekBar.Show();

                        if (bDrawEventLocation == true)
                            DrawEventLoction(this.m_EventTime);
                    }
                }
                else
                {
                    // Without an assigned tile, the external bars are hidden and the label is
                    // hidden further down.
                    if (m_PlayingSeekBar != null)
                    {
                        if (m_PlayingSeekBar.Visible == true)
                        {
                            m_PlayingSeekBar.Hide();
                        }
                    }

                    if (m_EventSeekBar != null)
                    {
                        if (m_EventSeekBar.Visible == true)
                        {
                            m_EventSeekBar.Hide();
                        }
                    }
                    
                }
            }
            else
            {
                // Preview rows show the marker as a 2 px red line over the full graph height.
                Pen Pen2UsedDrawLine = new Pen(Color.Red, 2);
                gc.DrawLine(Pen2UsedDrawLine, fcurTPos, 0, fcurTPos, this.TimeLineGraphBox.ClientSize.Height);

                Pen2UsedDrawLine.Dispose();
            }
            

            //CurSeekTimeLabel 그리기 영역
            /////////////////////////////////////////////////////////////////////////////////////////
            int nFixOut = (int)fcurTPos + CurSeekTimeLabel.Width;
            // Only the DrawString branch for non-detail modes below reads this y. The detail
            // branch moves the label control instead.
            int nLabelPosY = 5;
            // The label shows only the clock time. The date is not included.
            string strCurPlayTime = this.m_curPlayTime.ToDateTime().ToString("HH:mm:ss");
            /////////////////////////////////////////////////////////////////////////////////////////
            if (this.m_nTimeLineMode == TIME_LINE_MODE.MODE_DETAIL)
            {
                if (m_bAssignTileSelect == true)
                {
                    CurSeekTimeLabel.Show();
                    nLabelPosY = 8;



                    // The label flips to the left of the marker when it would overflow the right
                    // edge.
                    if (nFixOut > TimeLineGraphBox.ClientSize.Width)
                    {
                        // Example: a 700 px graph, a 118 px label and a marker at 650 give 768 >
                        // 700, so the label moves to 650 - 3 - 118 = 529.
                        CurSeekTimeLabel.Location = new Point((int)fcurTPos - 3 - CurSeekTimeLabel.Width, CurSeekTimeLabel.Location.Y);
                        CurSeekTimeLabel.SetTime(strCurPlayTime);

                        // While playing, the speed text and the direction are rewritten on every
                        // paint, so a change such as SetPlaySlowFlag appears without another
                        // SetCurPlaySpeed call.
                        if (m_nPlayMode != PLAY_MODE.STOP)
                        {
                            if (m_bSlowFlag == true)
                            {
                                CurSeekTimeLabel.SetSpeed("x/" + Math.Abs(m_nCurPlaySpeed).ToString());
                                
                                if (this.m_nPlayMode == PLAY_MODE.FORWARD)
                                {
                                    CurSeekTimeLabel.SetForward();
                                }
                                else
                                {
                                    CurSeekTimeLabel.SetBackward();
                                }

                            }
                            else
                            {
                                CurSeekTimeLabel.SetSpeed("x" + Math.Abs(m_nCurPlaySpeed).ToString());
                                if (this.m_nPlayMode == PLAY_MODE.FORWARD)
                                {
                                    CurSeekTimeLabel.SetForward();
                                }
                                else
                                {
                                    CurSeekTimeLabel.SetBackward();
                                }
                            }
                        }
                        else
                        {
                            CurSeekTimeLabel.PlayIconShow(false);
                            CurSeekTimeLabel.SetTime(strCurPlayTime);
                        }

                        
                    }
                    else             
                    {
                        // Placed 3 px right of the marker. The label keeps its designer y.
                        CurSeekTimeLabel.Location = new Point((int)fcurTPos + 3, CurSeekTimeLabel.Location.Y);                                               
                        if (m_nPlayMode != PLAY_MODE.STOP)
                        {
                            if (m_bSlowFlag == true)
                            {
                                if (this.m_nPlayMode == PLAY_MODE.FORWARD)
                                {
                                    CurSeekTimeLabel.SetForward();
                                }
                                else
                                {
                                    CurSeekTimeLabel.SetBackward();
                                }

                                CurSeekTimeLabel.SetSpeed("x/" + Math.Abs(m_nCurPlaySpeed).ToString());

                            }
                            else
                            {
                                if (this.m_nPlayMode == PLAY_MODE.FORWARD)
                                {
                                    CurSeekTimeLabel.SetForward();
                                }
                                else
                                {
                                    CurSeekTimeLabel.SetBackward();
                                }
                                CurSeekTimeLabel.SetSpeed("x" + Math.Abs(m_nCurPlaySpeed).ToString());
                            }

                            CurSeekTimeLabel.SetTime(strCurPlayTime);
                        }
                        else
                        {
                            CurSeekTimeLabel.PlayIconShow(false);
                            CurSeekTimeLabel.SetTime(strCurPlayTime);
                        }

                        
                    }
				}
                else
                {
                    // In detail mode without an assigned tile, the label is hidden even though the
                    // marker math ran.
                    CurSeekTimeLabel.Hide();

                }

            }
            else
            {   
                // The flip check uses the width of the label control, and the left position takes
                // a fixed 60 px text width plus a 6 px gap, not the measured text.
                if (nFixOut > TimeLineGraphBox.ClientSize.Width)
                {
                    gc.DrawString(strCurPlayTime, DefaultFont12, brush, fcurTPos - 6 - 60, nLabelPosY);
                }
                else
                {
                    gc.DrawString(strCurPlayTime, DefaultFont12, brush, fcurTPos + 6, nLabelPosY);
                }
            }
            /////////////////////////////////////////////////////////////////////////////////////////

            //현재 재생 표시 라인
            if (TIME_LINE_MODE.MODE_PREVIEW == m_nTimeLineMode)
            {
                // A preview marker that has left the window is turned off. SetItemTimeScaleMode or
                // SetScreenAssignFlag turns it on again.
                if (this.m_curPlayTime.ToDateTime() < this.m_curStartUnitTime.ToDateTime() || this.m_curPlayTime.ToDateTime() > this.m_curEndUnitTime.ToDateTime())
                {
                    m_bDrawSeekBar = false;
                }
            }
            else if (this.m_nTimeLineMode == TIME_LINE_MODE.MODE_DETAIL)
            {
                // During detail playback, the window moves by a full window width when the play
                // time runs past either edge. This can happen while the window is being painted.
                if (this.m_curPlayTime.ToDateTime() > this.m_curEndUnitTime.ToDateTime())
                {
                    // Steps one full window width. MoveTimeRangeRight clamps the step at 23:59:59
                    // of the window's day.
                    this.MoveTimeRangeRight(m_TIME_RANGE_Arry[m_nCurTimeScaleMode]);
                }
                else if (this.m_curPlayTime.ToDateTime() < this.m_curStartUnitTime.ToDateTime())
                {
                    this.MoveTimeRangeLeft(m_TIME_RANGE_Arry[m_nCurTimeScaleMode]);
                }
            }
            
            // The pen, brushes and font created at the top of this method are disposed here. Each
            // paint creates a new set.
            pen.Dispose();
            brush.Dispose();            
            brushInnerCircle.Dispose();
            DefaultFont12.Dispose();
        }

        /// <summary>
        /// TimeToPos depends on m_curStartUnitTime and the current scale mode, so it must run after
        /// the window is set.
        /// </summary>
        private float TimeToPos(SYSTEM_TIME curTime)
        {
            // Seconds since midnight, from hour, minute and second only. Times on other dates map
            // as if they fell on the window's day.
            long curTimeValue = (int)curTime.wHour * 60 * 60 + (int)curTime.wMinute * 60 + (int)curTime.wSecond;
            long startTimeValue = (int)m_curStartUnitTime.wHour * 60 * 60 + (int)m_curStartUnitTime.wMinute * 60 + (int)m_curStartUnitTime.wSecond;

            float fPos = 0;

            // With the positive entries of the range table this branch always runs. Without it,
            // fPos would stay 0.
            if (m_TIME_RANGE_Arry[m_nCurTimeScaleMode] > 0)
            {
                // Maps a time of day onto the graph width by its seconds since the start of the
                // visible window; the date is ignored. Example: with a 1-hour window starting
                // 10:00 and a 700 px box, 10:30:00 gives (37800-36000)*700/3600 = 350. The
                // arithmetic is integer until the final assignment, so the result is truncated to
                // whole pixels.
                fPos = (curTimeValue - startTimeValue) * this.TimeLineGraphBox.Width / m_TIME_RANGE_Arry[m_nCurTimeScaleMode];
            }

            return fPos;
        }

        //Pos에 해당하는 Time을 찾아줌.
        private SYSTEM_TIME PosToTime(float curPos)
        {
            // This value is returned only when the guard below fails.
            SYSTEM_TIME convertTime = SYSTEM_TIME.Now;
            int nTickCurTime = 0;
            int nTickStartTime = ((int)m_curStartUnitTime.wHour * 60 * 60) + ((int)m_curStartUnitTime.wMinute * 60) + (int)m_curStartUnitTime.wSecond;

            // This guard only fails when width plus start seconds is not positive, so in practice
            // it keeps the division below from running against a zero or negative width.
            if ((this.TimeLineGraphBox.Width + nTickStartTime) > 0)
            {
                // Inverse of TimeToPos, anchored to midnight of m_curDate plus the window start.
                // Example: a 700 px box, 1-hour window starting 10:00 and a click at x=350 gives
                // 350*3600/700 + 36000 = 37800 s, which is 10:30:00.
                nTickCurTime = (int)(curPos * m_TIME_RANGE_Arry[m_nCurTimeScaleMode]) / this.TimeLineGraphBox.Width + (int)nTickStartTime;
                // The result's date comes from m_curDate, not from the window start, and the
                // seconds are added from that midnight.
                convertTime = new SYSTEM_TIME(m_curDate.wYear, m_curDate.wMonth, m_curDate.wDay, 0, 0, 0, 0);
                convertTime = convertTime.AddSeconds(nTickCurTime);
            }
            return convertTime;
 
        }

        /// <summary>
        /// Stores the label font size and weight. The labels change only on the next time box
        /// paint.
        /// </summary>
        public void TimeLineTextSizeChange(int nSize, bool bBold)
        {
            this.TIMELINE_FONT_SIZE = nSize;
            this.m_bBold            = bBold;

        }
#endregion


        #region TimeLine_Time

        // Time 그리기
        private void TimeLineTimeBox_Paint(object sender, PaintEventArgs e)
        {

            // Draws the time labels over the big ticks that the graph paint just placed, and
            // passes the window start and end strings out through the two delegates in detail
            // mode.
            if (this.m_bTimeLineLoad == false)
            {
                return;
            }

            // Also protects the division below from a zero label count.
            if (this.m_nCurTimeTotalNum == 0)
            {
                return;
            }

            Graphics gc = e.Graphics;

            if ( this.bDrawingRepeatSection )
            {
                var rc = this.DrawRepeatPlayRange (this.m_EventTime);
                rc.Height = this.TimeLineTimeBox.Height;
                SolidBrush fillBrush = new SolidBrush (RepeatColor);
                gc.FillRectangle (fillBrush, rc);
            }
            Pen pnLineLen = new Pen(Color.FromArgb(127, 127, 127));

            Font DefaultFont6;

            if (m_bBold)
            {
                DefaultFont6 = new Font(DefaultFont, this.TIMELINE_FONT_SIZE, FontStyle.Bold);
            }
            else
            {
                DefaultFont6 = new Font(DefaultFont, this.TIMELINE_FONT_SIZE);
            }

            SolidBrush brushTimeText;
            // Time mode uses lighter grey text on its darker background.
            if (TIME_LINE_MODE.MODE_TIME == this.m_nTimeLineMode)
            {
                brushTimeText = new SolidBrush(Color.FromArgb(202, 202, 202));
            }
            else
            {
                brushTimeText = new SolidBrush(Color.FromArgb(127, 127, 127));
            }


            // The seconds between labels. Example: MODE_24H with 12 labels gives 86400/12 = 7200
            // s, one label every 2 hours.
            int nInteval = m_TIME_RANGE_Arry[m_nCurTimeScaleMode] / this.m_nCurTimeTotalNum;

            // The label time starts at the window start and advances by one interval before each
            // label is drawn.
            SYSTEM_TIME curTime = this.m_curStartUnitTime;


            float x = 0;
            int byNumCount = 0;
            // Labels sit 14 px above the bottom of the box. With the designer's 16 px height they
            // are drawn at y = 2.
            float timeLabelBy = TimeLineTimeBox.ClientSize.Height - 14;
            int nUnitIndex = 1;

            if (this.m_nCurTimeTotalNum == MAX_B_UNIT_NUM)
            {
                if (TIME_LINE_MODE.MODE_DETAIL == this.m_nTimeLineMode)
                {
                    // For 5- and 10-minute windows the start label includes seconds only when
                    // m_bUsedSecond is set. Other windows use HH:mm.
                    if (((int)TIME_RANGE_MODE.MODE_5M == m_nCurTimeScaleMode || (int)TIME_RANGE_MODE.MODE_10M == m_nCurTimeScaleMode))
                    {
                        if (this.DeleSetStartTimeLabelEventHandler != null)
                        {
                            if (m_bUsedSecond)
                                this.DeleSetStartTimeLabelEventHandler(this.m_curStartUnitTime.ToDateTime().ToString("HH:mm:ss"));
                            else
                                this.DeleSetStartTimeLabelEventHandler(this.m_curStartUnitTime.ToDateTime().ToString("HH:mm"));
                        }
                    }
                    else
                    {
                        if (this.DeleSetStartTimeLabelEventHandler != null)
                        {
                            this.DeleSetStartTimeLabelEventHandler(this.m_curStartUnitTime.ToDateTime().ToString("HH:mm"));
                        }
                    }
                }



                // The first label starts at index 1. The start and end times go through the
                // delegates for the outer labels instead of being drawn.
                for (int bCurUnitIndex = nUnitIndex; bCurUnitIndex < this.m_nCurTimeTotalNum; bCurUnitIndex++)
                {                    
                    // Label i sits on big tick i. Example: MODE_1H gives 300 s per label, so
                    // labels 1 to 11 show the window start plus 5, 10 and so on up to 55 minutes.
                    x = m_nBigUnitPos[bCurUnitIndex];
                    curTime = curTime.AddSeconds(nInteval);

                    // A 17.5 px shift to the left puts the text roughly around the tick.
                    x -= 17.5f;

                    if (this.m_bUsedSecond)
                    {
                        if ((int)TIME_RANGE_MODE.MODE_5M == m_nCurTimeScaleMode || (int)TIME_RANGE_MODE.MODE_10M == m_nCurTimeScaleMode)
                        {
                            gc.DrawString(curTime.ToDateTime().ToString("HH:mm:ss"), DefaultFont6, brushTimeText, x, timeLabelBy);
                        }
                        else
                        {
                            if (TIME_LINE_MODE.MODE_TIME == this.m_nTimeLineMode)
                            {
                                if ((int)TIME_RANGE_MODE.MODE_24H == m_nCurTimeScaleMode || (int)TIME_RANGE_MODE.MODE_12H == m_nCurTimeScaleMode)
                                {
                                    // In time mode, the 24-hour and 12-hour scales show hours
                                    // only, placed 9 px further right than the HH:mm labels.
                                    gc.DrawString(curTime.ToDateTime().ToString("HH"), DefaultFont6, brushTimeText, x + 9, timeLabelBy);
                                    continue;
                                }
                            }
                            gc.DrawString(curTime.ToDateTime().ToString("HH:mm"), DefaultFont6, brushTimeText, x, timeLabelBy);
                        }
                    }
                    else
                    {
                        if ((int)TIME_RANGE_MODE.MODE_5M == m_nCurTimeScaleMode || (int)TIME_RANGE_MODE.MODE_10M == m_nCurTimeScaleMode)
                        {
                            gc.DrawString(curTime.ToDateTime().ToString("HH:mm"), DefaultFont6, brushTimeText, x, timeLabelBy);
                        }
                        else
                        {
                            if (TIME_LINE_MODE.MODE_TIME == this.m_nTimeLineMode)
                            {
                                if ((int)TIME_RANGE_MODE.MODE_24H == m_nCurTimeScaleMode || (int)TIME_RANGE_MODE.MODE_12H == m_nCurTimeScaleMode)
                                {
                                    gc.DrawString(curTime.ToDateTime().ToString("HH"), DefaultFont6, brushTimeText, x + 9, timeLabelBy);
                                    continue;
                                }
                            }
                            gc.DrawString(curTime.ToDateTime().ToString("HH:mm"), DefaultFont6, brushTimeText, x, timeLabelBy);
                        }
                    }
                }

                curTime = curTime.AddSeconds(nInteval);

                if (TIME_LINE_MODE.MODE_DETAIL == this.m_nTimeLineMode)
                {
                    if (((int)TIME_RANGE_MODE.MODE_5M == m_nCurTimeScaleMode || (int)TIME_RANGE_MODE.MODE_10M == m_nCurTimeScaleMode))
                    {
                        if (this.DeleSetEndTimeEventHandler != null)
                        {
                            this.DeleSetEndTimeEventHandler(this.m_curEndUnitTime.ToDateTime().ToString("HH:mm:ss"));
                        }
                    }
                    else
                    {
                        if (this.DeleSetEndTimeEventHandler != null)
                        {
                            this.DeleSetEndTimeEventHandler(this.m_curEndUnitTime.ToDateTime().ToString("HH:mm"));
                        }
                    }
                }
            }       
            else if (this.m_nCurTimeTotalNum == 6)
            {
                
                if (TIME_LINE_MODE.MODE_DETAIL == this.m_nTimeLineMode)
                {
                    if (((int)TIME_RANGE_MODE.MODE_5M == m_nCurTimeScaleMode || (int)TIME_RANGE_MODE.MODE_10M == m_nCurTimeScaleMode))
                    {
                        if (this.DeleSetStartTimeLabelEventHandler != null)
                        {
                            this.DeleSetStartTimeLabelEventHandler(this.m_curStartUnitTime.ToDateTime().ToString("HH:mm:ss"));
                        }
                    }
                    else
                    {
                        if(this.DeleSetStartTimeLabelEventHandler != null)
                        {
                            this.DeleSetStartTimeLabelEventHandler(this.m_curStartUnitTime.ToDateTime().ToString("HH:mm"));
                        }
                    }
                }
                

                // With 6 labels, they sit on every second big tick. With 4 labels, they sit on
                // every third big tick. The 17.5 or 16.5 px shift roughly centres the text.
                byNumCount = 2;
                // Six labels use the even ticks 2, 4, 6, 8 and 10. After the fifth label the index
                // reaches 12, the right edge, which exists because the array has 13 slots.
                x = m_nBigUnitPos[byNumCount];
                for (int bCurUnitIndex = nUnitIndex; bCurUnitIndex < this.m_nCurTimeTotalNum; bCurUnitIndex++)
                {
                    curTime = curTime.AddSeconds(nInteval);
                    
                    if (this.m_bBold)
                    {
                        x -= 17.5f;
                    }
                    else
                    {
                        x -= 16.5f;
                    }


                    if (this.m_bUsedSecond)
                    {
                        // With m_bUsedSecond every six-label scale shows seconds. Without it, only
                        // the 5- and 10-minute windows do.
                        gc.DrawString(curTime.ToDateTime().ToString("HH:mm:ss"), DefaultFont6, brushTimeText, x, timeLabelBy);
                    }
                    else
                    {
                        if ((int)TIME_RANGE_MODE.MODE_5M == m_nCurTimeScaleMode || (int)TIME_RANGE_MODE.MODE_10M == m_nCurTimeScaleMode)
                        {
                            gc.DrawString(curTime.ToDateTime().ToString("HH:mm:ss"), DefaultFont6, brushTimeText, x, timeLabelBy);
                        }
                        else
                        {
                            gc.DrawString(curTime.ToDateTime().ToString("HH:mm"), DefaultFont6, brushTimeText, x, timeLabelBy);
                        }
                    }

                    byNumCount += 2;
                    x = m_nBigUnitPos[byNumCount];
                }
                curTime = curTime.AddSeconds(nInteval);

                if (TIME_LINE_MODE.MODE_DETAIL == this.m_nTimeLineMode)
                {
                    if (((int)TIME_RANGE_MODE.MODE_5M == m_nCurTimeScaleMode || (int)TIME_RANGE_MODE.MODE_10M == m_nCurTimeScaleMode))
                    {
                        if (this.DeleSetEndTimeEventHandler != null)
                        {
                            this.DeleSetEndTimeEventHandler(this.m_curEndUnitTime.ToDateTime().ToString("HH:mm:ss"));
                        }
                    }
                    else
                    {
                        if (this.DeleSetEndTimeEventHandler != null)
                        {
                            this.DeleSetEndTimeEventHandler(this.m_curEndUnitTime.ToDateTime().ToString("HH:mm"));
                        }
                    }
                }
                
            }
            else if (this.m_nCurTimeTotalNum == 4)
            {
                // Four labels are set only through SetTimeLineConfigInfo. The start and end
                // strings follow the same rules as for twelve labels.
                if (TIME_LINE_MODE.MODE_DETAIL == this.m_nTimeLineMode)
                {
                    if (((int)TIME_RANGE_MODE.MODE_5M == m_nCurTimeScaleMode || (int)TIME_RANGE_MODE.MODE_10M == m_nCurTimeScaleMode))
                    {
                        if (this.DeleSetStartTimeLabelEventHandler != null)
                        {
                            if (m_bUsedSecond)
                                this.DeleSetStartTimeLabelEventHandler(this.m_curStartUnitTime.ToDateTime().ToString("HH:mm:ss"));
                            else
                                this.DeleSetStartTimeLabelEventHandler(this.m_curStartUnitTime.ToDateTime().ToString("HH:mm"));
                        }
                    }
                    else
                    {
                        if (this.DeleSetStartTimeLabelEventHandler != null)
                        {
                            this.DeleSetStartTimeLabelEventHandler(this.m_curStartUnitTime.ToDateTime().ToString("HH:mm"));
                        }
                    }
                }

                // Four labels use ticks 3, 6 and 9. Example: MODE_2H gives 7200/4 = 1800 s, so a
                // window starting at 12:00 shows 12:30, 13:00 and 13:30.
                byNumCount = 3;
                x = m_nBigUnitPos[byNumCount];
                for (int bCurUnitIndex = nUnitIndex; bCurUnitIndex < this.m_nCurTimeTotalNum; bCurUnitIndex++)
                {
                    curTime = curTime.AddSeconds(nInteval);

                    x -= 17.5f;
                    
                    if (this.m_bUsedSecond)
                    {
                        gc.DrawString(curTime.ToDateTime().ToString("HH:mm:ss"), DefaultFont6, brushTimeText, x, timeLabelBy);
                    }
                    else
                    {
                        gc.DrawString(curTime.ToDateTime().ToString("HH:mm"), DefaultFont6, brushTimeText, x, timeLabelBy);
                    }

                    byNumCount += 3;
                    x = m_nBigUnitPos[byNumCount];
                }
                curTime = curTime.AddSeconds(nInteval);

                if (TIME_LINE_MODE.MODE_DETAIL == this.m_nTimeLineMode)
                {
                    if (((int)TIME_RANGE_MODE.MODE_5M == m_nCurTimeScaleMode || (int)TIME_RANGE_MODE.MODE_10M == m_nCurTimeScaleMode))
                    {
                        if (this.DeleSetEndTimeEventHandler != null)
                        {
                            if (m_bUsedSecond)
                                this.DeleSetEndTimeEventHandler(this.m_curEndUnitTime.ToDateTime().ToString("HH:mm:ss"));
                            else
                                this.DeleSetEndTimeEventHandler(this.m_curEndUnitTime.ToDateTime().ToString("HH:mm"));
                        }
                    }
                    else
                    {
                        if (this.DeleSetEndTimeEventHandler != null)
                        {
                            this.DeleSetEndTimeEventHandler(this.m_curEndUnitTime.ToDateTime().ToString("HH:mm"));
                        }
                    }
                }
            }
            // Disposes the drawing objects created by this paint.
            pnLineLen.Dispose();
            brushTimeText.Dispose();
            DefaultFont6.Dispose();
        }

        /// <summary>
        /// Sets the recorded range and moves the anchor date to the start's day. The window and the
        /// play time are left unchanged.
        /// </summary>
        public void SetRecTimeRange(SYSTEM_TIME startRecTime, SYSTEM_TIME endRecTime)
        {
            this.m_curDate = startRecTime;
            this.m_startRecTime = startRecTime;
            this.m_endRecTime = endRecTime;
        }

        /// <summary>
        /// Returns the range last set by SetRecData or SetRecTimeRange.
        /// </summary>
        public void GetRecTimeRange(ref SYSTEM_TIME startRecTime, ref SYSTEM_TIME endRecTime)
        {
            startRecTime = this.m_startRecTime;
            endRecTime = this.m_endRecTime;
        }

        /// <summary>
        /// Backward seeking finds the last record starting before the seek time, or the first
        /// record if none does. Forward seeking finds the first record starting after the seek
        /// time. If there is none, it goes to the latest end. An empty list leaves the seek time
        /// unchanged.
        /// </summary>
        public void GetRecTimeForStartEndRecording(ref SYSTEM_TIME seekTime, bool bBackword)
        {
            if (bBackword == true)
            {
                if (m_lstRecData.Count > 0)
                {
                    CommonLib.Control.SearchTime.Record Rec = null;
                    // The first hit scanning from the end is kept. It is the latest start before
                    // seekTime only when the list is ordered by start.
                    for (int i = m_lstRecData.Count - 1; i >= 0; i--)
                    {
                        var tRec = m_lstRecData[i];
                        if (tRec.m_tStart < seekTime)
                        {
                            Rec = tRec;
                            break;
                        }
                    }

                    if (Rec == null)
                    {
                        seekTime = m_lstRecData[0].m_tStart;
                    }
                    else
                    {
                        seekTime = Rec.m_tStart;
                    }
                }
            }
            else
            {
                if (m_lstRecData.Count > 0)
                {
                    // Copy is taken to return an independent value, so the lambda below captures a
                    // local and not the ref parameter.
                    var copyOfSeekTime = seekTime.Copy();
                    // A copy is captured so the lambda does not read the ref parameter, which C#
                    // forbids.
                    var dataRec = m_lstRecData.Find(r => r.m_tStart > copyOfSeekTime);
                    if (dataRec == null)
                    {
                        // With no later start, the seek goes to the greatest end in the list,
                        // found by checking each record against all the others.
                        dataRec = m_lstRecData.Find (r => m_lstRecData.Exists (r2 => r2.m_tEnd > r.m_tEnd) == false);
                        if (dataRec != null)
                        {
                            seekTime = dataRec.m_tEnd;        
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                        seekTime = dataRec.m_tStart;
                }
            }
        }

        //Zoom 관련 Range를 설정함
        public void SetTimeScaleRange()
        {
            // Finds the window of the current scale that contains m_curPlayTime, searching from
            // midnight of m_curDate, and stores it in the start and end fields.
            int nTotalCnt = 1;

            // The number of whole windows in a day. Example: MODE_2H gives 86400/7200 = 12
            // windows.
            nTotalCnt = TIME_RANGE_1 / this.m_TIME_RANGE_Arry[this.m_nCurTimeScaleMode];


            // Example: MODE_2H with the play time at 13:30 gives 12 windows. Starting at 00:00,
            // the search stops at 12:00 to 14:00.
            m_curStartUnitTime = new SYSTEM_TIME(m_curDate.wYear, m_curDate.wMonth, m_curDate.wDay, 0, 0, 0, 0);
            SYSTEM_TIME tmpTime =m_curStartUnitTime;
            // Walks forward one window at a time from midnight until the window holding the play
            // time is found. If none matches, the start is left on the last window and the end
            // falls on the next midnight.
            for (int nCnt = 0; nCnt < nTotalCnt; nCnt++)
            {                
                tmpTime = tmpTime.AddSeconds(this.m_TIME_RANGE_Arry[this.m_nCurTimeScaleMode]);

                if (m_curStartUnitTime.ToDateTime() <= m_curPlayTime.ToDateTime() && m_curPlayTime.ToDateTime() < tmpTime.ToDateTime())
                {
                    break;
                }
                m_curStartUnitTime = tmpTime;
            }
            m_curEndUnitTime = tmpTime;

            // An end that lands exactly on midnight belongs to the next day, so it is pulled back
            // to 23:59:59 of the same date. MoveRight compares against that value to detect the
            // right edge.
            if ((m_curEndUnitTime.wHour == 0) && (m_curEndUnitTime.wMinute == 0) && (m_curEndUnitTime.wSecond == 0))
            {
                // Example: MODE_24H from 00:00 ends at the next midnight, which becomes 23:59:59
                // of m_curDate.
                m_curEndUnitTime = new SYSTEM_TIME(m_curDate.wYear, m_curDate.wMonth, m_curDate.wDay, 23, 59, 59, 0);
            }
        }



        //Drag&Drop, Assign 관련 Range를 설정함
        public void SetTimeScaleRange(SYSTEM_TIME curClickPosTime)
        {
            // Used for drops and assignments, where the window must contain the chosen time and
            // not the current play time.
            int nTotalCnt = 1;

            // Same window search as the parameterless overload, but it centres on the clicked or
            // assigned time instead of the play time.
            nTotalCnt = TIME_RANGE_1 / this.m_TIME_RANGE_Arry[this.m_nCurTimeScaleMode];

            // The search starts from midnight of m_curDate, so the clicked time must fall on that
            // date to be found.
            m_curStartUnitTime = new SYSTEM_TIME(m_curDate.wYear, m_curDate.wMonth, m_curDate.wDay, 0, 0, 0, 0);
            SYSTEM_TIME tmpTime = m_curStartUnitTime;
            for (int nCnt = 0; nCnt < nTotalCnt; nCnt++)
            {
                
                tmpTime = tmpTime.AddSeconds(this.m_TIME_RANGE_Arry[this.m_nCurTimeScaleMode]);

                if (m_curStartUnitTime.ToDateTime() <= curClickPosTime.ToDateTime() && curClickPosTime.ToDateTime() < tmpTime.ToDateTime())
                {
                    break;
                }
                m_curStartUnitTime = tmpTime;
            }
            m_curEndUnitTime = tmpTime;

            if ((m_curEndUnitTime.wHour == 0) && (m_curEndUnitTime.wMinute == 0) && (m_curEndUnitTime.wSecond == 0))
            {
                m_curEndUnitTime = new SYSTEM_TIME(m_curDate.wYear, m_curDate.wMonth, m_curDate.wDay, 23, 59, 59, 0);
            }
        }


        /// <summary>
        /// Sets the label count: 6 for mini mode or any window up to 30 minutes, 12 for one hour
        /// and above. An index outside the enum leaves the count unchanged.
        /// </summary>
        private void SetTimeTotalNum(int nMode)
        {


            // Mini mode always uses 6 labels, whatever the zoom.
            if (this.bMiniMode == true)
            {
                this.m_nCurTimeTotalNum = 6;
                return;
            }

            TIME_RANGE_MODE curMode = (TIME_RANGE_MODE)nMode;
                        
            switch (curMode)
            {
                case TIME_RANGE_MODE.MODE_5M:               //5분
                case TIME_RANGE_MODE.MODE_10M:              //10분
                case TIME_RANGE_MODE.MODE_30M:              //30분
                    this.m_nCurTimeTotalNum = 6;
                    break;
                case TIME_RANGE_MODE.MODE_1H:               //1시간
                case TIME_RANGE_MODE.MODE_2H:               //2시간
                case TIME_RANGE_MODE.MODE_6H:               //6시간
                case TIME_RANGE_MODE.MODE_12H:              //12시간
                case TIME_RANGE_MODE.MODE_24H:              //24시간
                    this.m_nCurTimeTotalNum = MAX_B_UNIT_NUM;
                    break;
                default:
                    break;
            }
        }

        //Zoom 관련 함수임 이 함수 호출 후 반드시 Rect 와 thumb 의 위치를 설정해 줌.
        //TIMELINE상에서 스케일 조정
        public void SetTimeScaleMode(int nMode)
        {
            // Changes the zoom. The scale index is stored, the label count and the window are
            // recomputed around the play time, both boxes are repainted, and the marker is
            // re-enabled.
            this.m_nCurTimeScaleMode = nMode;

            //TIMELINE 좌측 시간범위 조절
            this.SetTimeTotalNum(nMode);

            //TIMELINE 상의 검색 기준 시간 보내주기
            this.SetTimeScaleRange();

            //TIMELINE을 남김없이 모두 그림
            if (this.TimeLineGraphBox != null)
            {
                // Null while the constructors run, since this is called before
                // InitializeComponent.
                this.TimeLineGraphBox.Invalidate();
            }

            if (this.TimeLineTimeBox != null)
            {
                this.TimeLineTimeBox.Invalidate();
            }
            
            // Set after the invalidations, which only queue paints, so the next paint already sees
            // it.
            m_bDrawSeekBar = true;
        }
        public int GetTimeScaleMode()
        {
            return this.m_nCurTimeScaleMode;
        }

        /// <summary>
        /// Moves the anchor date to curTime and fits a window of the given scale around curTime
        /// instead of around the play time. It then decides whether the marker is visible and
        /// repaints.
        /// </summary>
        public void SetItemTimeScaleMode(int nMode, SYSTEM_TIME curTime)
        {
            this.m_curDate = curTime;
            this.m_nCurTimeScaleMode = nMode;

            this.SetTimeTotalNum(nMode);
            this.SetTimeScaleRange(curTime);

            // The end is exclusive here but inclusive elsewhere, so a play time exactly at the
            // window end hides the marker.
            if ((this.m_curPlayTime.ToDateTime() < this.m_curStartUnitTime.ToDateTime()) || (this.m_curPlayTime.ToDateTime() >= this.m_curEndUnitTime.ToDateTime()))
            {
                m_bDrawSeekBar = false;
            }
            else
            {
                m_bDrawSeekBar = true;
            }

            if (this.TimeLineGraphBox != null)
            {
                this.TimeLineGraphBox.Invalidate();
            }

            if (this.TimeLineTimeBox != null)
            {
                this.TimeLineTimeBox.Invalidate();
            }
        }


        /// <summary>
        /// Only the mode field changes and the graph is repainted. The sizes, colours and handlers
        /// set in the int constructor are not changed.
        /// </summary>
        public void SetTimeLineMode(int nCurMode)
        {
            this.m_nTimeLineMode = (TIME_LINE_MODE)nCurMode;
            this.TimeLineGraphBox.Invalidate();
        }

        //Time11 지점을 왼쪽으로 이동 시킴
        public bool MoveLeft()
        {
            // Moving left stops at midnight of the current date. Moving right stops at 23:59:59.
            // Each step is half a window.
            if (m_curStartUnitTime.ToDateTime() == new SYSTEM_TIME(m_curDate.wYear, m_curDate.wMonth, m_curDate.wDay, 0, 0, 0, 0).ToDateTime())
            {
                // When false is returned, the button handler does not ask the parent list to move
                // its rows.
                return false;
            }

            // Half a window. Example: MODE_1H moves by 1800 s.
            this.MoveTimeRangeLeft(this.m_TIME_RANGE_Arry[this.m_nCurTimeScaleMode] / 2);

            this.TimeLineTimeBox.Invalidate();
            this.TimeLineGraphBox.Invalidate();
            
            return true;
        }


        //Move Left by Seconds units
        private void MoveTimeRangeLeft(int nMoveTotalSec)
        {
            // Shifts the window left by the given seconds within the window's day, then recomputes
            // whether the marker is visible.
            int nUnitTimeToMoveInSec = 0;
            nUnitTimeToMoveInSec = nMoveTotalSec;


            // Example: MODE_1H at 00:30 to 01:30 stepping 1800 s gives 00:00, which is on the same
            // date, so the window becomes 00:00 to 01:00.
            SYSTEM_TIME subUnitTime = this.m_curStartUnitTime.AddSeconds(-nUnitTimeToMoveInSec);

            // A left move is applied in full only while the new start stays on the same date as
            // the end. Otherwise the start is clamped one second later than the computed start,
            // which stops the window from crossing into the previous day.
            if (this.m_curEndUnitTime.ToDateTime().Date == subUnitTime.ToDateTime().Date)
            {
                m_curStartUnitTime = m_curStartUnitTime.AddSeconds(-nUnitTimeToMoveInSec);
                m_curEndUnitTime = m_curEndUnitTime.AddSeconds(-nUnitTimeToMoveInSec);
            }
            else
            {
                // AddSeconds(1) takes a start of 23:59:59 of the previous day back to 00:00:00 of
                // the current one. If the step overshoots further, neither branch runs and the
                // window is left where it was.
                SYSTEM_TIME tempTime = subUnitTime.AddSeconds(1);
                if (this.m_curEndUnitTime.ToDateTime().Date == tempTime.ToDateTime().Date)
                {
                    m_curStartUnitTime = tempTime;
                    m_curEndUnitTime = m_curEndUnitTime.AddSeconds(-nUnitTimeToMoveInSec);
                }
            }
           
            
            // Seek-bar visibility has to be recomputed after every window move. Paint relies on
            // m_bDrawSeekBar to decide whether the play marker is shown or hidden.
            if (m_curPlayTime.ToDateTime() > m_curEndUnitTime.ToDateTime() || m_curPlayTime.ToDateTime() < m_curStartUnitTime.ToDateTime())
            {
                m_bDrawSeekBar = false;
            }
            else
            {
                m_bDrawSeekBar = true;
            }
        }

        //Time11 지점을 오른쪽으로 이동 시킴
        public bool MoveRight()
        {
            // 23:59:59 is the right-edge value that SetTimeScaleRange and the clamp below produce,
            // so this equality detects the day end.
            if (m_curEndUnitTime.ToDateTime() == new SYSTEM_TIME(m_curDate.wYear, m_curDate.wMonth, m_curDate.wDay, 23, 59, 59, 0).ToDateTime())
            {
                return false;
            }

            // Half a window, as in MoveLeft.
            this.MoveTimeRangeRight(this.m_TIME_RANGE_Arry[this.m_nCurTimeScaleMode] / 2);

            this.TimeLineTimeBox.Invalidate();
            this.TimeLineGraphBox.Invalidate();

            return true;
        }


        //Move Right by Seconds units
        private void MoveTimeRangeRight(int nMoveTotalSec)
        {
            // Shifts the window right within its day and recomputes whether the marker is visible.
            int nUnitTimeToMoveInSec = 0;
            nUnitTimeToMoveInSec = nMoveTotalSec;

            // Example: MODE_1H at 22:30 to 23:30 stepping 1800 s gives 00:00 the next day. The
            // clamp then sets the end to 23:59:59 and the start to 23:00.
            SYSTEM_TIME addUnitTime = this.m_curEndUnitTime.AddSeconds(nUnitTimeToMoveInSec);

            // The mirror of the left move. A step that would cross into the next day clamps the
            // end one second earlier, so 00:00:00 becomes 23:59:59.
            if (this.m_curStartUnitTime.ToDateTime().Date == addUnitTime.ToDateTime().Date)
            {
                m_curStartUnitTime = m_curStartUnitTime.AddSeconds(nUnitTimeToMoveInSec);
                m_curEndUnitTime = m_curEndUnitTime.AddSeconds(nUnitTimeToMoveInSec);
            }
            else
            {
                SYSTEM_TIME tempTime = addUnitTime.AddSeconds(-1);
                if (this.m_curStartUnitTime.ToDateTime().Date == tempTime.ToDateTime().Date)
                {
                    m_curStartUnitTime = m_curStartUnitTime.AddSeconds(nUnitTimeToMoveInSec);
                    m_curEndUnitTime = tempTime;
                }
            }


            if (m_curPlayTime.ToDateTime() > m_curEndUnitTime.ToDateTime() || m_curPlayTime.ToDateTime() < m_curStartUnitTime.ToDateTime())
            {
                m_bDrawSeekBar = false;
            }
            else
            {
                m_bDrawSeekBar = true;
            }
        }
        #endregion

        #region MouseClickEvent
        /// <summary>
        /// Plays forward one second per tick and repaints the graph.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            // Playback on the timer stops at either end of m_curDate. The match must be exact, so
            // a play time that steps over 23:59:59 keeps running.
            if (m_curPlayTime.ToDateTime() == DateTime.Parse(string.Format("{0}-{1}-{2} {3}:{4}:{5}", m_curDate.wYear, m_curDate.wMonth, m_curDate.wDay, 23, 59, 59)) ||
                m_curPlayTime.ToDateTime() == DateTime.Parse(string.Format("{0}-{1}-{2} {3}:{4}:{5}", m_curDate.wYear, m_curDate.wMonth, m_curDate.wDay, 0, 0, 0)))
            {   
                StopPlay();
                return;
            }

            // Only the graph box is repainted. DrawSeekBar moves the window when the play time
            // passes its edge.
            m_curPlayTime = m_curPlayTime.AddSeconds(1);

            this.TimeLineGraphBox.Invalidate();
        }


        /// <summary>
        /// 타임라인 double 클릭 이벤트
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimeLineGraphBox_DMouseClick(object sender, MouseEventArgs e)
        {
            // In preview mode a left double-click selects this row through the parent item, by the
            // control's Name.
            if (e.Button == MouseButtons.Left)
            {
                if (TIME_LINE_MODE.MODE_PREVIEW == this.m_nTimeLineMode)
                {
                    if (this.m_parentItem != null)
                    {
                        this.m_parentItem.SelectItemRow(this.Name);
                    }
                }
            }
        }

        // 디테일 모드인 경우에 드래그로 현재 재생중인 위치를 설정가능
        private void TimeLineGraphBox_MouseDown(object sender, MouseEventArgs e)
        {
            // Marks a left press on the graph. TimeLineGraphBox_MouseUp clears it.
            if (e.Button == MouseButtons.Left)
            {
                this.m_bMousePressedOnGraph = true;
            }
        }

        /// <summary>
        /// Also attached to the time box in the designer, so a release over the labels is handled
        /// like one over the graph.
        /// </summary>
        private void TimeLineGraphBox_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.m_bMousePressedOnGraph = false;

                if (TIME_LINE_MODE.MODE_PREVIEW == this.m_nTimeLineMode)
                {
                    if (this.m_parentItem != null)
                    {
                        // In preview mode a release only recolours the row through the parent. It
                        // reports no time.
                        this.m_parentItem.SelectItemOnlyChangColor(this.Name);
                    }
                }
                else if (TIME_LINE_MODE.MODE_DETAIL == this.m_nTimeLineMode)       // 디테일 모드
                {
                    // Bounds are checked against the control's client width, which matches the
                    // graph box as long as the anchors keep them equal.
                    if (e.X < 0 || e.X > this.ClientRectangle.Width)
                    {
                        return;
                    }

                    SYSTEM_TIME dtCurPlaytime = this.m_curPlayTime;

                    // A click on the far right edge maps to the window end. A :00 end is moved
                    // back one second so it stays inside the day's window.
                    if (e.X == this.ClientRectangle.Width)
                    {
                        // Example: a window ending at 14:00:00 maps a click on the right edge to
                        // 13:59:59, while an end of 23:59:59 is used as it is.
                        if (this.m_curEndUnitTime.wSecond == 0)
                        {
                            dtCurPlaytime = this.m_curEndUnitTime.AddSeconds(-1);
                        }
                        else
                        {
                            dtCurPlaytime = this.m_curEndUnitTime;
                        }
                    }
                    else
                    {
                        // PosToTime inverts the pixel position into a time on m_curDate within the
                        // current window.
                        dtCurPlaytime = this.PosToTime(e.X);    // 클릭한 위치 시간 가져옴
                    }

                    if (bSECMode == false)
                    {

                        // Outside local-file mode the DST flag comes from the recorder's zone,
                        // found through the parent channel of the camera in Tag.
                        Recorder parentRecorder = DataCenter.GetInstance().GetParentChannel(this.GetUID()) as Recorder;
                        if (parentRecorder != null)
                        {
                            dtCurPlaytime.bDST = parentRecorder.m_TimeZone.IsDaylightSavingTime(dtCurPlaytime.ToDateTime()) ? (byte)1 : (byte)0;
                        }
                    }


                    // A click inside the repeated DST hour is ambiguous. With the flag set, the
                    // user picks the occurrence in a dialog, where index 0 is the DST copy.
                    // Otherwise bDST is taken from the record that covers the time.
                    if (this.m_dstDuplicateRangeStartTime.ToDateTime() <= dtCurPlaytime.ToDateTime() && dtCurPlaytime.ToDateTime() <= this.m_dstDuplicateRangeEndTime.ToDateTime())
                    {
                        if (true == this.m_bDSTDuplicateRange)
                        {
                            // A modal choice between the two copies of the repeated hour. If it is
                            // cancelled, bDST keeps the value from the zone lookup above.
                            var dlg = new TimeDuplicateBox();

                            dlg.SetDSTTimeList();
                            if (DialogResult.OK == dlg.ShowDialog(this))
                            {
                                var nIndex = dlg.GetDSTIndex();

                                if (nIndex == 0)
                                {
                                    this.m_bUnderDSTFlag = true;
                                    dtCurPlaytime.bDST = 1;
                                }
                                else
                                {
                                    this.m_bUnderDSTFlag = false;
                                    dtCurPlaytime.bDST = 0;
                                }
                            }
                            dlg.Dispose();
                        }
                        else
                        {
                            // Without the flag, the first record covering the time decides. Its
                            // start or end, whichever lies in the repeated hour, supplies bDST.
                            CommonLib.Control.SearchTime.Record dataRec = this.m_lstRecData.Find(r => r.m_tStart.ToDateTime() <= dtCurPlaytime.ToDateTime() && dtCurPlaytime.ToDateTime() <= r.m_tEnd.ToDateTime());

                            if (dataRec != null)
                            {
                                if (this.m_dstDuplicateRangeStartTime.ToDateTime() <= dataRec.m_tStart.ToDateTime() && dataRec.m_tStart.ToDateTime() <= this.m_dstDuplicateRangeEndTime.ToDateTime())
                                {
                                    dtCurPlaytime.bDST = dataRec.m_tStart.bDST;
                                }
                                else if (this.m_dstDuplicateRangeStartTime.ToDateTime() <= dataRec.m_tEnd.ToDateTime() && dataRec.m_tEnd.ToDateTime() <= this.m_dstDuplicateRangeEndTime.ToDateTime())
                                {
                                    dtCurPlaytime.bDST = dataRec.m_tEnd.bDST;
                                }                            
                            }
                            
                        }
                    }

                    // A click always snaps to recorded video before being reported, so a seek
                    // never lands in a gap.
                    dtCurPlaytime = this.GetTimeNearRecord(dtCurPlaytime);

                    if (this.DeleAddCurTimeSelectedItemEventHander != null)
                    {
                        Guid camUid = Guid.Empty;
                        // A Tag that is not a GUID sends Guid.Empty through the delegate.
                        Guid.TryParse(this.Tag.ToString(), out camUid);

                        this.DeleAddCurTimeSelectedItemEventHander(camUid, dtCurPlaytime, this.m_startRecTime, this.m_endRecTime);
                    }
                }


            }
        }

        //이미지 할당 x , 일반 녹화의 경우는 이미지 할당 o 일경우까지 체크
       
        private void TimeLineGraphBox_MouseMove(object sender, MouseEventArgs e)
        {

            // Scrubs the detail marker while the left button is held: it follows the pointer and
            // is snapped to a recording only when it goes outside. The press point is set only by
            // the preview handler, so in detail mode it stays at 0 and moves exactly at x=0 or y=0
            // are ignored.
            if (e.X == m_nXOnMouseDown || e.Y == m_nYOnMouseDown)
            {
                return;
            }

            if (MouseButtons.Left == e.Button)
            {                
                if (TIME_LINE_MODE.MODE_DETAIL == this.m_nTimeLineMode)
                {
                    if (this.bSECMode == false)
                    {
                        // Without a camera in Tag, scrubbing does nothing.
                        if (this.GetUID() == Guid.Empty)
                        {
                            return;
                        }
                    }

                    if (e.X < 0 || e.X > this.ClientRectangle.Width)
                    {
                        // Outside the control the marker stays where it was, snapped onto the
                        // nearest recording.
                        m_curPlayTime = this.GetTimeNearRecord(this.m_curPlayTime);
                    }
                    else if (e.X == this.ClientRectangle.Width)
                    {
                        if (this.m_curEndUnitTime.wSecond == 0)
                        {
                            this.m_curPlayTime = this.m_curEndUnitTime.AddSeconds(-1);
                        }
                        else
                        {
                            this.m_curPlayTime = this.m_curEndUnitTime;
                        }
                    }
                    else
                    {
                        // Inside the control the marker follows the pointer, including over gaps.
                        // Snapping happens on release, in TimeLineGraphBox_MouseUp.
                        m_curPlayTime = this.PosToTime(e.X);    // 클릭한 위치 시간 가져옴
                        if (bSECMode == false)
                        {

                            Recorder parentRecorder = DataCenter.GetInstance().GetParentChannel(this.GetUID()) as Recorder;
                            if (parentRecorder != null)
                            {
                                m_curPlayTime.bDST = parentRecorder.m_TimeZone.IsDaylightSavingTime(this.m_curPlayTime.ToDateTime()) ? (byte)1 : (byte)0;

                            }
                        }
                    }

                    // Only the marker moves while dragging. No delegate is called until the
                    // release.
                    this.TimeLineGraphBox.Invalidate();                    
                }
            }
        }
        #endregion

        #region Item Button Event

        /// <summary>
        /// The parent list is set only in time mode, which is also the only mode that shows these
        /// buttons.
        /// </summary>
        private void TitleItemTimeMoveLeftBtn_Click(object sender, EventArgs e)
        {
            if (MoveLeft())
            {
                // The other rows move only when this row's window actually moved.
                m_parentList.ContentItemTimeMoveLeft();
            }
        }

        private void TitleItemTimeMoveRightBtn_Click(object sender, EventArgs e)
        {
            if (MoveRight())
            {
                m_parentList.ContentItemTimeMoveRight();
            }
        }
#endregion


#region Control Refresh Function

        /// <summary>
        /// Queues repaints of both boxes. The graph is invalidated first, so its tick positions
        /// exist when the labels draw.
        /// </summary>
        public void ReDrawControl()
        {
            this.TimeLineGraphBox.Invalidate();
            this.TimeLineTimeBox.Invalidate();
        }


        //UID clear

        public void ClearRecData()
        {
            // The list is emptied in place and Tag is reset, so GetUID returns Guid.Empty
            // afterwards.
            if (m_lstRecData.Count > 0)
            {
                m_lstRecData.RemoveRange(0, m_lstRecData.Count);
            }
            this.Tag = Guid.Empty;
        }

        public void SetBackColor(Color backColor)
        {
            // Setting SELECT_ITEM_COLOR here is what turns on the preview highlight in
            // DrawTimeLineGraph.
            this.TimeLineGraphBox.BackColor = backColor;
        }

        //for slow play
        public void SetPlaySlowFlag(bool bFlag)
        {
            // Only the flag changes. During playback the label shows the new prefix on the next
            // detail paint.
            this.m_bSlowFlag = bFlag;
        }
        #endregion


        /// <summary>
        /// A Tag that is not a GUID yields Guid.Empty.
        /// </summary>
        public Guid GetUID()
        {
            // Tag must not be null, since ToString is called on it.
            Guid camUid = Guid.Empty;
            Guid.TryParse(this.Tag.ToString(), out camUid);
            return camUid;
        }

        // 시간에 맞는 recording이 있으면 time return, 없으면 앞 or 뒤 recording time으로 return
        public SYSTEM_TIME GetTimeNearRecord(SYSTEM_TIME curTime)
        {

            // Returns curTime itself when a record covers it and passes the category filter.
            // Otherwise it returns the start or end of the record nearest to it. Times inside the
            // skipped DST-start hour are first moved to an edge of that hour.
            if (IsNoDisplayRecType() == true)
            {
                return curTime;

            }
            SYSTEM_TIME tmpTime = curTime;

            bool bExistTime = false;

            long gapStart = 0;
            long gapEnd = 0;
            long gap = 0;
            long gapMinute = 0;

            int index = 0;

            bool bExceptionFilter = false;

            // This reads m_lstRecData[0] with no count check. Callers reach it only after
            // IsNoDisplayRecType returns false, which in practice means records exist.
            var DSTRangeStartTime       = TimeLineCommonFuction.GetDaylightSavingStartTime(GetUID(), this.m_lstRecData[0].m_tStart.wYear);
            // The end of the skipped hour, one hour after the DST start.
            var DSTRangeEndTime = DSTRangeStartTime.AddSeconds(TIME_RANGE_5);

            if (tmpTime.ToDateTime().Date == DSTRangeStartTime.ToDateTime().Date)
            {
                if (DSTRangeStartTime.ToDateTime() <= tmpTime.ToDateTime() && tmpTime.ToDateTime() <= DSTRangeEndTime.ToDateTime())
                {
                    // Inside the DST start hour, a time in the second half snaps forward to the
                    // hour's end. A time in the first half snaps to one second before the hour's
                    // start, with bDST cleared, because the DST start hour does not exist on the
                    // wall clock. TIME_RANGE_6/60 is 30 minutes.
                    if (DSTRangeStartTime.ToDateTime().AddMinutes(TIME_RANGE_6 / 60) <= tmpTime.ToDateTime())
                    {
                        tmpTime = DSTRangeEndTime;
                    }
                    else
                    {
                        // Example: with the hour from 02:00 to 03:00, 02:40 moves to 03:00 and
                        // 02:10 moves to 01:59:59.
                        tmpTime = DSTRangeStartTime;

                        tmpTime.bDST = 0;

                        tmpTime = tmpTime.AddSeconds(-1);

                    }
                    
                }
            }


            lock (m_lstRecData)
            {
                for (int i = 0; i < m_lstRecData.Count; i++)
                {       //lstRecData : 녹화가 되는 시간 객체 리스트
                    // In local-file mode every record passes, and the category filter is not
                    // consulted.
                    if (bSECMode == true)
                    {
                        bExceptionFilter = true;
                    }
                    else
                    {
                        bExceptionFilter = TimeLineCommonFuction.CheckCategorySearchFilter(this.m_lstRecData[i].m_nRecType, this.m_lstRecData[i].m_nIVEvtType);
                    }

                    if (m_lstRecData[i].m_tStart <= tmpTime && (m_lstRecData[i].m_tEnd) >= tmpTime)     //시간 비교 이벤트 시간 사이에 현재 시간이 > cur playtime
                    {        

                        // A covering record that fails the filter does not end the search. It
                        // still takes part in the distance comparison below, like any other
                        // record.
                        if (bExceptionFilter == true)
                        {
                            bExistTime = true;
                            break;
                        }
                    }

                    // Times flagged bDST=1 are shifted back one hour before the distances are
                    // taken. This lets the two copies of the repeated hour compare on one
                    // timeline.
                    var curTimeBDST = tmpTime.bDST == 1 ? tmpTime.ToDateTime().AddHours(-1) : tmpTime.ToDateTime();
                    var curRecordEndBDST = m_lstRecData[i].m_tEnd.bDST == 1 ? m_lstRecData[i].m_tEnd.ToDateTime().AddHours(-1) : m_lstRecData[i].m_tEnd.ToDateTime();

                    // Ticks are 100 ns units, so the gaps are compared at that resolution.
                    gapStart = Math.Abs(curTimeBDST.Ticks - curRecordEndBDST.Ticks);

                    var curRecordStartBDST = m_lstRecData[i].m_tStart.bDST == 1 ? m_lstRecData[i].m_tStart.ToDateTime().AddHours(-1) : m_lstRecData[i].m_tStart.ToDateTime();
                    var curTimeBDST2 = tmpTime.bDST == 1 ? tmpTime.ToDateTime().AddHours(-1) : tmpTime.ToDateTime();

                    gapEnd = Math.Abs(curRecordStartBDST.Ticks - curTimeBDST2.Ticks);

                    // The record's distance is the smaller of the gaps to its end and to its
                    // start.
                    if (gapStart > gapEnd)
                    {
                        gap = gapEnd;
                    }
                    else
                    {
                        gap = gapStart;
                    }


                    // Keeps the record with the smallest gap. The check gapMinute==0 also accepts
                    // the first record, but it means a later record can replace an earlier exact
                    // zero gap.
                    if ((gapMinute - gap > 0) || (gapMinute == 0))
                    {
                        gapMinute = gap;
                        index = i;
                    }
                }

                // Reached when no covering record passed the filter, which includes a covering
                // record that was filtered out.
                if (bExistTime == false)
                {
                    if (m_lstRecData.Count > 0)
                    {
                        var tmpgapEnd = tmpTime.bDST == 1 ? tmpTime.ToDateTime().AddHours(-1) : tmpTime.ToDateTime();
                        var recordEndBDST = m_lstRecData[index].m_tEnd.bDST == 1 ? m_lstRecData[index].m_tEnd.ToDateTime().AddHours(-1) : m_lstRecData[index].m_tEnd.ToDateTime();
                        gapStart = Math.Abs(tmpgapEnd.Ticks - recordEndBDST.Ticks);

                        var tmpgapEnd2 = tmpTime.bDST == 1 ? tmpTime.ToDateTime().AddHours(-1) : tmpTime.ToDateTime();
                        var recordStartBDST = m_lstRecData[index].m_tStart.bDST == 1 ? m_lstRecData[index].m_tStart.ToDateTime().AddHours(-1) : m_lstRecData[index].m_tStart.ToDateTime();

                        gapEnd = Math.Abs(tmpgapEnd2.Ticks - recordStartBDST.Ticks);

                        // With no record covering the time, the result snaps to whichever edge of
                        // the nearest record is closer: its start or its end.
                        if (gapStart > gapEnd)
                        {
                            // Example: 10:20 with the nearest record from 10:30 to 11:00 is 10
                            // minutes from its start and 40 from its end, so it snaps to 10:30.
                            tmpTime = m_lstRecData[index].m_tStart;

                            
                        }
                        else
                        {
                            tmpTime = m_lstRecData[index].m_tEnd;

                
                        }
                    }
                }
            }
            return tmpTime;

        }

        // 시간에 맞는 recording 정보가 있으면 true, 없으면 false
        public bool IsExistRecData()
        {
            // Checks m_EventTime, not the play time, against each record, with both ends
            // inclusive.
            lock (m_lstRecData)
            {
                for (int i = 0; i < m_lstRecData.Count; i++)
                {
                    CommonLib.Control.SearchTime.Record tempRec = m_lstRecData[i];
                    if ((tempRec.m_tStart) <= m_EventTime && m_EventTime <= (tempRec.m_tEnd))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //해당 타임라인 지점의 녹화 데이터 리스트의 시간을 가져옴
        public SYSTEM_TIME GetAvaliableEndRepeatTime(SYSTEM_TIME endtime)
        {
            // If no record contains the end time, the result is one second before the last
            // record's end. With no records, it is a default SYSTEM_TIME.
            SYSTEM_TIME retTime = new SYSTEM_TIME();

            lock (m_lstRecData)
            {
                for (int i = 0; i < m_lstRecData.Count; i++)
                {
                    var rec = m_lstRecData[i];
                    // Example: with records 10:00–11:00 and 12:00–13:00, 10:30 is returned as it
                    // is, and 14:00 becomes 12:59:59 from the last record.
                    retTime = rec.m_tEnd.AddSeconds(-1);
                    if ((rec.m_tStart) <= (endtime) && (endtime) <= (rec.m_tEnd))
                    {
                        retTime = endtime;
                        break;
                    }
                }
            }

            return retTime;
        }

		#region ETC Function For Local
        /// <summary>
        /// Resets a detail timeline to an empty 24-hour view of today: it hides the play icons,
        /// clears the records and Tag, clears the DST flag and repaints. Other modes are left as
        /// they are.
        /// </summary>
        public void ClearAll()
        {
            if (this.m_nTimeLineMode == TIME_LINE_MODE.MODE_DETAIL)
            {
                lock (this)
                {
                    this.m_bAssignTileSelect = false;
                    ForwardPlayIcon.Hide();
                    BackwardPlayIcon.Hide();
                    this.ClearRecData();
                    this.m_bDSTDuplicateRange = false;
                    // Now moves the anchor date to today, and the window to midnight through
                    // 23:59:59.
                    this.SetItemTimeScaleMode((int)TIME_RANGE_MODE.MODE_24H, SYSTEM_TIME.Now);
                    this.ReDrawControl();
                }
            }
        }

        public SYSTEM_TIME GetDstDuplicateRangeStartTime()
        {
            return this.m_dstDuplicateRangeStartTime;
        }

        public SYSTEM_TIME GetDstDuplicateRangeEndTime()
        {
            return this.m_dstDuplicateRangeEndTime;
        }
#endregion

        /// <summary>
        /// The PLAY_MODE value as an unsigned number: 0 for stop, 1 for forward, 2 for backward.
        /// </summary>
        public uint GetCurPlayMode()
        {
            return (uint)this.m_nPlayMode;
        }

        /// <summary>
        /// In preview mode this decides whether the marker is drawn.
        /// </summary>
        public bool GetScreenAssignFlag()
        {
            return m_bScreenAssign;
        }


        /// <summary>
        /// In preview mode, changing the assignment shows or hides the label and the marker and
        /// repaints. In detail mode, an unassigned state puts the external bar and the label back
        /// to the left edge with a stopped display.
        /// </summary>
        public void SetScreenAssignFlag(bool bAssign)
        {
            // Calls from other threads are marshalled onto the UI thread before any label is
            // touched.
            if (this.CurSeekTimeLabel.InvokeRequired)
            {
                var delegateVariable = new SetScreenAssignFlagDelegate(SetScreenAssignFlag);
                this.Invoke(delegateVariable, new object[] { bAssign });
                return;
            }

            if (this.m_nTimeLineMode == TIME_LINE_MODE.MODE_PREVIEW)
            {
                lock (lockobj)
                {
                    // In preview mode, the seek label and marker change only when the assignment
                    // actually changes, which avoids needless redraws.
                    if (this.m_bScreenAssign != bAssign)
                    {
                        this.m_bScreenAssign = bAssign;

                        if (this.m_bScreenAssign == false)
                        {
                            CurSeekTimeLabel.Hide();
                            m_bDrawSeekBar = false;
                        }
                        else
                        {
                            CurSeekTimeLabel.Show();
                            m_bDrawSeekBar = true;
                        }
                        this.ReDrawControl();
                    }
                }
            }
            else if (this.m_nTimeLineMode == TIME_LINE_MODE.MODE_DETAIL)
            {
                lock (lockobj)
                {
                    // In detail mode the bAssign argument is not stored. Only the current
                    // m_bScreenAssign decides whether the reset runs.
                    if (this.m_bScreenAssign == false)
                    {
                        if (this.m_PlayingSeekBar != null)
                        {
                            this.m_PlayingSeekBar.Location = new Point(0, m_PlayingSeekBar.Location.Y);
                        }
                        CurSeekTimeLabel.SetSpeed("0");
                        CurSeekTimeLabel.PlayIconShow(false);

                        this.CurSeekTimeLabel.Location = new Point(1, 26);
                        // The Date of m_curDate is midnight, so the label reads 00:00:00.
                        this.CurSeekTimeLabel.SetTime(this.m_curDate.ToDateTime().Date.ToString("HH:mm:ss"));
                    }
                }
            }
        }

        /// <summary>
        /// Moves the external event bar to m_EventTime, or any other time passed in, colours it
        /// blue and shows it. Nothing happens while no event bar is set.
        /// </summary>
        public void DrawEventLoction(SYSTEM_TIME EventTime)
        {
            if (this.m_EventSeekBar != null)
            {
                this.m_EventSeekBar.Location = new Point(0, this.m_EventSeekBar.Location.Y);
                float fcurTPos = TimeToPos(EventTime);
                this.m_EventSeekBar.SetSeekBarColor(Color.Blue);
                // As with the play bar, this.Left puts the x into the parent's coordinates.
                this.m_EventSeekBar.Left = this.Left + (int)fcurTPos;

                if (this.m_EventSeekBar.Visible == false)
                    this.m_EventSeekBar.Visible = true;

                this.m_EventSeekBar.Show();
            }
        }

        /// <summary>
        /// Builds the repeat band around the event time in graph pixels. Both callers overwrite its
        /// height with their own box height.
        /// </summary>
        public Rectangle DrawRepeatPlayRange(SYSTEM_TIME EventTime)
        {
            // A year of 0 marks an unset event time, so an empty rectangle is returned.
            if (EventTime.wYear == 0)
            {
                return new Rectangle();
            }

            // The repeat range covers PRE_TIME seconds before the event through POST_TIME seconds
            // after it. Example: the defaults of 30 and 30 give a 60 s band.
            var ts = EventTime.AddSeconds(-this.PRE_TIME);

            var pos = TimeToPos(ts);

            SYSTEM_TIME te = EventTime.AddSeconds(this.POST_TIME);

            var pose = TimeToPos(te);

            // Example: a 700 px window for one hour starting at 10:00, with an event at 10:30:00,
            // gives pos 344 and pose 355, so the band is 11 px wide at x=344.
            return new Rectangle((int)pos, 1, (int)( pose - pos ), this.Height - 2);
        }

        /// <summary>
        /// Enabled uses the dark detail colours and shows the label and the event bar. Disabled
        /// greys both boxes and the label and hides the label and the event bar.
        /// </summary>
        public void SetColor(bool bEnabled)
        {
            if (bEnabled)
            {
                this.TimeLineTimeBox.BackColor  = Color.FromArgb(19, 19, 19);
                this.TimeLineGraphBox.BackColor = Color.FromArgb(19, 19, 19);

                CurSeekTimeLabel.Show();

                if (this.m_EventSeekBar != null)
                {
                    m_EventSeekBar.Show();
                }
            }
            else
            {
                this.TimeLineTimeBox.BackColor = Color.FromArgb(77, 77, 77);
                this.TimeLineGraphBox.BackColor = Color.FromArgb(77, 77, 77);
                this.CurSeekTimeLabel.BackColor = Color.FromArgb(77, 77, 77);

                CurSeekTimeLabel.Hide();

                if (this.m_EventSeekBar != null)
                    this.m_EventSeekBar.Hide();
            }
        }

        //SearchButton 을 눌렀을경우
        public void ResetUI()
        {
            // Reached without a null check, so SetEventSeekBar must have been called before this.
            this.m_EventSeekBar.Visible = false;

            if (m_PlayingSeekBar != null)
            {
                this.m_PlayingSeekBar.Location = new Point(0, m_PlayingSeekBar.Location.Y);
            }
            CurSeekTimeLabel.SetSpeed("0");
            CurSeekTimeLabel.PlayIconShow(false);

            this.CurSeekTimeLabel.Location = new Point(1, 26);
            // As in SetScreenAssignFlag, the label shows midnight, 00:00:00, with the speed at 0
            // and no play icon.
            this.CurSeekTimeLabel.SetTime(this.m_curDate.ToDateTime().Date.ToString("HH:mm:ss"));
        }

    }
}
