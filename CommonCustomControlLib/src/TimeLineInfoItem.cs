/*
 * Shows one block of rows in a timeline list. The block is either a header row with sortable
 * column labels and a scale timeline, or content rows where each row has a name label, start and
 * end time labels and a timeline control for one camera or recording file. The owning
 * TimeLineList, set through SetParentList, receives header sort clicks, splitter moves, selections
 * and drop results. SetContentLayOut turns a SearchTime into rows kept in four parallel
 * ArrayLists; index i in each list is the same row, and all four cells share one Name (a running
 * row number) and one Tag (the Guid text). Sorting and removal rebuild those lists and pass them
 * to SetSortItemResult, which restacks the rows and adds them back to the panels. Column widths
 * recorded by the header layout, or pushed in through SetCurContentboxSize, size each new cell, so
 * they must be set before rows are built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;

namespace CommonCustomControlLib
{
    /// <summary>
    /// One instance is used either as the header item or as a content item. Which one depends on
    /// whether SetTitleLayOut or SetContentLayOut is called on it. Both kinds share the same three
    /// nested split containers, so header and content columns can be kept at equal widths by
    /// copying splitter distances between them.
    /// </summary>
    public class TimeLineInfoItem : UserControl
    {
        /// <summary>
        /// Holds the localized header texts that Init_Language reads. The field m_strings is
        /// public, so callers can read the same texts the header labels show.
        /// </summary>
        public struct TimeLineInfoItemStrings
        {
            public string strDEVICE;
            public string strSTART_TIME;
            public string strEND_TIME;
        }

        /// <summary>
        /// TITLE_MODE is entered only through SetTitleMode. In that mode GetTimeLineControl returns
        /// the header timeline for any index, so the per-row time and zoom methods act on the
        /// header instead of a content row.
        /// </summary>
        private enum ITEM_MODE : int
        {
            TITLE_MODE = 0,
            CONTENT_MODE = 1,
        }

        /// <summary>
        /// Sizes m_bCategorySearchFilter, which SetCategorySearchInfo fills by copying one element
        /// at a time.
        /// </summary>
        private const int CATEGORYSEARCH_CNT = 16;

        #region Instance Field

        /// <summary>
        /// Font family name used at size 8 for the three header labels built in SetTitleLayOut.
        /// </summary>
        private string DefualtFont = CommonLib.CommUtil.GetDefaultFont();

        /// <summary>
        /// Background colours used by the selection methods: the blue one marks the selected row,
        /// and the grey one matches the background MakeControlBox gives every new cell, so
        /// un-highlighting puts a row back to its built look.
        /// </summary>
        private Color SELECT_ITEM_COLOR = Color.FromArgb(0, 154, 252);
        private Color UNSELECT_ITEM_COLOR = Color.FromArgb(68, 68, 68);
        private ITEM_MODE m_curMode;
        private CustomForm m_parentPanel;
        /// <summary>
        /// Owning list. SetContentLayOut, the header clicks, the box clicks and SetSortItemResult
        /// dereference it without a null check, so SetParentList must run before any of them.
        /// </summary>
        private TimeLineList m_parentList;

        #endregion Instance Field

        #region UI Field

        /// <summary>
        /// Header cells. They stay null until SetTitleLayOut runs, which is why Init_Language and
        /// Dispose check them for null while IntiTitleTime and GetTitleSplitterWidth expect them to
        /// exist.
        /// </summary>
        private Label m_camNameBoxTitle;
        private Label m_recStartTimeBoxTitle;
        private Label m_recEndTimeBoxTitle;
        private TimeLineControl m_timeLineControlTitle;

        /// <summary>
        /// Parallel row lists. Every add, remove, clear and reorder touches all four together,
        /// because code throughout the class reads index i from each list and expects the same row.
        /// </summary>
        private ArrayList m_camNameBoxArrayList;
        private ArrayList m_recStartTimeBoxArrayList;
        private ArrayList m_recEndTimeBoxArrayList;
        private ArrayList m_timeLineControlArrayList;

        #endregion UI Field

        #region InstanceValue

        /// <summary>
        /// Passed to ApplyLayOutResize so the list can tell whether a splitter moved on the header
        /// item or on a content item.
        /// </summary>
        private bool m_bTitleRow;
        /// <summary>
        /// Stays false until the Load event, so splitter moves made while the control is first
        /// built are not sent to the list.
        /// </summary>
        private bool m_bLoaded;
        /// <summary>
        /// Gate for forwarding splitter moves. Resize sets it, Layout clears it, and the list can
        /// set it directly through setSplitterMoveFlag.
        /// </summary>
        private bool m_bSplitterMoveFlag;

        /// <summary>
        /// Row count used as the loop bound by sorting, removal, Play, zoom and the move methods.
        /// It grows by camCnt on each SetContentLayOut call, and RemoveContentLayOut sets it to the
        /// number of surviving rows.
        /// </summary>
        private int m_nCamCnt;
        /// <summary>
        /// Index into the row lists of the highlighted row, or -1 when none. SetTitleMode sets it
        /// to 0 so that header calls resolve to the header timeline.
        /// </summary>
        private int m_nCurSelItemRow;
        /// <summary>
        /// Serves two roles: it is the next row Name handed out by SetContentLayOut, and it is the
        /// row count reported by GetCurTotalContentItemCnt and used by
        /// GetCurSelContentItemRowIndex.
        /// </summary>
        private int m_nCurTotalItemCnt;

        /// <summary>
        /// Widths given to content cells when they are created. They start at 0 and are filled from
        /// the panels by SetTitleLayOut or IntiTitleTime, or from outside by SetCurContentboxSize.
        /// </summary>
        private int m_nCamNameBoxWidth;
        private int m_nRecStartTimeBoxWidth;
        private int m_nRecEndTimeBoxWidth;
        private int m_nTimeLineControlBoxWidth;

        /// <summary>
        /// One direction flag per header column. Each click flips only its own column's flag, so
        /// switching columns keeps the direction each column had last.
        /// </summary>
        private bool m_bReverseFlagSortCamname;
        private bool m_bReverseFlagSortStartTime;
        private bool m_bReverseFlagSortEndTime;

        /// <summary>
        /// Name of the row currently highlighted. An empty string means no row has ever been
        /// selected, and the selection methods then skip the un-highlight step.
        /// </summary>
        private string m_strSelName;

        /// <summary>
        /// Set on a left press and cleared by a click, a double click, a release or the end of
        /// Item_MouseMove. Item_MouseMove starts a drag only while it is set.
        /// </summary>
        private bool m_bMousePressed;

        /// <summary>
        /// The date format is copied into each timeline control when its row is created, so a later
        /// SetDateFormat call reaches only rows built after it.
        /// </summary>
        private CommonLib.DATE_FORMAT_TYPE m_nDateFormat;
        private CommonLib.TIME_FORMAT_TYPE m_nTimeFormat;
        private bool[] m_bCategorySearchFilter = new bool[CATEGORYSEARCH_CNT];

        /// <summary>
        /// Set by whichever SetContentLayOut overload ran last. Item_MouseMove reads it to choose
        /// between a recorder playback request and a file request.
        /// </summary>
        private bool m_bSECFileMode;

        #endregion InstanceValue

        #region String
        public TimeLineInfoItemStrings m_strings;
        private CommonLib.Language m_timeLineInfoItemLanguage;
        #endregion
        private string m_strSECFileName;

        /// <summary>
        /// Press position recorded by Item_MouseDown. Item_MouseMove compares against it so that a
        /// move event at the exact press point does not start a drag.
        /// </summary>
        int m_nXOnMouseDown = 0;
        int m_nYOnMouseDown = 0;

        #region Constructor
        /// <summary>
        /// Fields are set before InitializeComponent creates the split containers. Init_Language
        /// runs last; at that point the header labels are still null, so it only fills m_strings.
        /// </summary>
        public TimeLineInfoItem()
        {
            m_parentPanel = null;

            m_bTitleRow = false;
            m_bLoaded = false;
            m_bSplitterMoveFlag = true;

            m_nCurSelItemRow = -1;

            m_camNameBoxArrayList = new ArrayList();
            m_recStartTimeBoxArrayList = new ArrayList();
            m_recEndTimeBoxArrayList = new ArrayList();
            m_timeLineControlArrayList = new ArrayList();

            m_curMode = ITEM_MODE.CONTENT_MODE;

            m_nCamNameBoxWidth = 0;
            m_nRecStartTimeBoxWidth = 0;
            m_nRecEndTimeBoxWidth = 0;
            m_nTimeLineControlBoxWidth = 0;

            m_bReverseFlagSortCamname = false;
            m_bReverseFlagSortStartTime = false;
            m_bReverseFlagSortEndTime = false;

            m_strSelName = "";

            m_bMousePressed = false;

            m_nDateFormat = DATE_FORMAT_TYPE.DATE_FORMAT_DD_MM_YY;
            m_nTimeFormat = TIME_FORMAT_TYPE.TIME_FORMAT_24_HOURS;

            m_bSECFileMode = false;

            InitializeComponent();

            Init_Language();
        }
        #endregion

        #region Language
        /// <summary>
        /// Can be called again after the language changes: it reloads the three texts from the
        /// Language singleton and pushes them into any header labels that already exist.
        /// </summary>
        public void Init_Language()
        {
            m_timeLineInfoItemLanguage = Language.GetInstance();

            m_strings.strDEVICE = m_timeLineInfoItemLanguage.GetText("IDS_CMS_DEVICE");
            m_strings.strSTART_TIME = m_timeLineInfoItemLanguage.GetText("IDS_CMS_START_TIME");
            m_strings.strEND_TIME = m_timeLineInfoItemLanguage.GetText("IDS_CMS_END_TIME");

            if (m_camNameBoxTitle != null)
            {
                m_camNameBoxTitle.Text = m_strings.strDEVICE;
            }

            if (m_recStartTimeBoxTitle != null)
            {
                m_recStartTimeBoxTitle.Text = m_strings.strSTART_TIME;
            }

            if (m_recEndTimeBoxTitle != null)
            {
                m_recEndTimeBoxTitle.Text = m_strings.strEND_TIME;
            }
        }
        #endregion

        #region PreLayOut
        /// <summary>
        /// Takes the header cells out of their panels without disposing them. The fields still
        /// refer to them, so a later SetTitleLayOut disposes them before building new ones.
        /// </summary>
        public void ClearTitelItem()
        {
            spCamInfo.Panel1.Controls.Remove(m_camNameBoxTitle);
            spRecTimeInfo.Panel1.Controls.Remove(m_recStartTimeBoxTitle);
            spRecTimeInfo.Panel2.Controls.Remove(m_recEndTimeBoxTitle);
            spCamRecInfo.Panel2.Controls.Remove(m_timeLineControlTitle);
        }

        /// <summary>
        /// Sets the row index to 0 and switches to title mode. After this, calls such as
        /// SetCurTime, SetTitleItemRecTimeRange and ZoomInGraphItem resolve to the header timeline.
        /// </summary>
        public void SetTitleMode()
        {
            m_nCurSelItemRow = 0;
            m_curMode = ITEM_MODE.TITLE_MODE;

            //COLOR_SET
            BackColor = Color.FromArgb(68, 68, 68);
            spCamInfo.Panel1.BackColor = Color.FromArgb(68, 68, 68);
            spCamInfo.Panel2.BackColor = Color.FromArgb(68, 68, 68);
            spRecTimeInfo.Panel1.BackColor = Color.FromArgb(68, 68, 68);
            spRecTimeInfo.Panel2.BackColor = Color.FromArgb(68, 68, 68);
            spCamRecInfo.Panel1.BackColor = Color.FromArgb(68, 68, 68);
            spCamRecInfo.Panel2.BackColor = Color.FromArgb(68, 68, 68);
        }

        /// <summary>
        /// Builds the four header cells at the current panel widths and nTitleBoxHeight, wires each
        /// label's click to a sort, and then records the panel widths as the column widths for
        /// content cells. nHeight is 0, so labels and timeline get the same height.
        /// </summary>
        public void SetTitleLayOut(int nTitleBoxHeight)
        {
            m_bTitleRow = true;

            int nHeight = 0;

            // A header built earlier is disposed before it is replaced, so calling this method
            // again does not pile up old labels.
            if (m_camNameBoxTitle != null)
            {
                Controls.Remove(m_camNameBoxTitle);
                m_camNameBoxTitle.Dispose();
            }
            m_camNameBoxTitle = new Label();
            // Anchoring left and right lets the label stretch with its panel when a splitter
            // moves.
            m_camNameBoxTitle.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
            m_camNameBoxTitle.Location = new Point(0, 0);
            m_camNameBoxTitle.Size = new Size(spCamInfo.Panel1.Width, nTitleBoxHeight + nHeight);
            m_camNameBoxTitle.Margin = new Padding(0);
            m_camNameBoxTitle.Text = m_strings.strDEVICE; 
            m_camNameBoxTitle.Name = "Device";

            //COLOR_SET
            m_camNameBoxTitle.BackColor = Color.FromArgb(42, 42, 42);
            m_camNameBoxTitle.Font = new Font(DefualtFont, 8);
            m_camNameBoxTitle.ForeColor = Color.FromArgb(202, 202, 202);

            // Clicking the Device header toggles its direction flag and asks the list to sort by
            // name; Dispose removes this handler again.
            m_camNameBoxTitle.Click += new EventHandler(CamNameTitle_Click);

            m_camNameBoxTitle.TextAlign = ContentAlignment.MiddleCenter;

            spCamInfo.Panel1.Controls.Add(m_camNameBoxTitle);

            if (m_recStartTimeBoxTitle != null)
            {
                Controls.Remove(m_recStartTimeBoxTitle);
                m_recStartTimeBoxTitle.Dispose();
            }
            m_recStartTimeBoxTitle = new Label();
            m_recStartTimeBoxTitle.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
            m_recStartTimeBoxTitle.Location = new Point(0, 0);
            m_recStartTimeBoxTitle.Size = new Size(spRecTimeInfo.Panel1.Width, nTitleBoxHeight + nHeight);
            m_recStartTimeBoxTitle.Margin = new Padding(0);
            m_recStartTimeBoxTitle.Text = m_strings.strSTART_TIME;
            m_recStartTimeBoxTitle.Name = "StartTime";

            m_recStartTimeBoxTitle.BackColor = Color.FromArgb(42, 42, 42);
            m_recStartTimeBoxTitle.Font = new Font(DefualtFont, 8);
            m_recStartTimeBoxTitle.ForeColor = Color.FromArgb(202, 202, 202);

            m_recStartTimeBoxTitle.Click += new EventHandler(StartTimeTitle_Click);

            m_recStartTimeBoxTitle.TextAlign = ContentAlignment.MiddleCenter;

            spRecTimeInfo.Panel1.Controls.Add(m_recStartTimeBoxTitle);

            if (m_recEndTimeBoxTitle != null)
            {
                Controls.Remove(m_recEndTimeBoxTitle);
                m_recEndTimeBoxTitle.Dispose();
            }
            m_recEndTimeBoxTitle = new Label();
            m_recEndTimeBoxTitle.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
            m_recEndTimeBoxTitle.Location = new Point(0, 0);
            m_recEndTimeBoxTitle.Size = new Size(spRecTimeInfo.Panel2.Width, nTitleBoxHeight + nHeight);
            m_recEndTimeBoxTitle.Margin = new Padding(0);
            m_recEndTimeBoxTitle.Text = m_strings.strEND_TIME;
            m_recEndTimeBoxTitle.Name = "EndTime";

            //COLOR_SET
            m_recEndTimeBoxTitle.BackColor = Color.FromArgb(42, 42, 42);
            m_recEndTimeBoxTitle.Font = new Font(DefualtFont, 8);
            m_recEndTimeBoxTitle.ForeColor = Color.FromArgb(202, 202, 202);

            m_recEndTimeBoxTitle.Click += new EventHandler(EndTimeTitle_Click);

            m_recEndTimeBoxTitle.TextAlign = ContentAlignment.MiddleCenter;

            spRecTimeInfo.Panel2.Controls.Add(m_recEndTimeBoxTitle);

            if (m_timeLineControlTitle != null)
            {
                Controls.Remove(m_timeLineControlTitle);
                m_timeLineControlTitle.Dispose();
            }
            // The header timeline is built with argument 2, while content rows use 1. It gets the
            // parent list directly because it has no parent item.
            m_timeLineControlTitle = new TimeLineControl(2);
            m_timeLineControlTitle.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
            m_timeLineControlTitle.Location = new Point(0, 0);
            m_timeLineControlTitle.Size = new Size(spCamRecInfo.Panel2.Width, nTitleBoxHeight);
            m_timeLineControlTitle.Margin = new Padding(0);
            m_timeLineControlTitle.SetParentList(m_parentList);
            spCamRecInfo.Panel2.Controls.Add(m_timeLineControlTitle);

            // These widths size every content cell created later, so the header layout fixes the
            // column widths that content rows start with.
            m_nCamNameBoxWidth = spCamInfo.Panel1.Width;
            m_nRecStartTimeBoxWidth = spRecTimeInfo.Panel1.Width;
            m_nRecEndTimeBoxWidth = spRecTimeInfo.Panel2.Width;
            m_nTimeLineControlBoxWidth = spCamRecInfo.Panel2.Width;
        }
        #endregion

        #region Init Function
        /// <summary>
        /// Resizes header cells that SetTitleLayOut has already built, so it must not run before
        /// that method. It also sets scale mode 0 and a darker background of 42, 42, 42 over the
        /// 68, 68, 68 that SetTitleMode used.
        /// </summary>
        public void IntiTitleTime(int nTitleBoxHeight)
        {
            m_bTitleRow = true;

            int nHeight = 0;

            m_camNameBoxTitle.Size = new Size(spCamInfo.Panel1.Width, nTitleBoxHeight + nHeight);
            m_recStartTimeBoxTitle.Size = new Size(spRecTimeInfo.Panel1.Width, nTitleBoxHeight + nHeight);
            m_recEndTimeBoxTitle.Size = new Size(spRecTimeInfo.Panel2.Width, nTitleBoxHeight + nHeight);
            m_timeLineControlTitle.Size = new Size(spCamRecInfo.Panel2.Width, nTitleBoxHeight);

            // Scale mode 0 is the same value each content row gets after SetRecData, so header and
            // rows start on the same scale.
            m_timeLineControlTitle.SetTimeScaleMode(0);

            //COLOR_SET
            BackColor = Color.FromArgb(42, 42, 42);
            spCamInfo.Panel1.BackColor = Color.FromArgb(42, 42, 42);
            spCamInfo.Panel2.BackColor = Color.FromArgb(42, 42, 42);
            spRecTimeInfo.Panel1.BackColor = Color.FromArgb(42, 42, 42);
            spRecTimeInfo.Panel2.BackColor = Color.FromArgb(42, 42, 42);
            spCamRecInfo.Panel1.BackColor = Color.FromArgb(42, 42, 42);
            spCamRecInfo.Panel2.BackColor = Color.FromArgb(42, 42, 42);

            // The column widths are re-read here because the panels may have been resized since
            // SetTitleLayOut.
            m_nCamNameBoxWidth = spCamInfo.Panel1.Width;
            m_nRecStartTimeBoxWidth = spRecTimeInfo.Panel1.Width;
            m_nRecEndTimeBoxWidth = spRecTimeInfo.Panel2.Width;
            m_nTimeLineControlBoxWidth = spCamRecInfo.Panel2.Width;
        }
        #endregion

        #region Layout Function
        //LayOut Content Item
        public void ClearContentItem()
        {
            // The panels are emptied first so the cells are no longer children of any panel when
            // they are disposed below.
            ClearContentControl();

            // The loop runs backwards so that RemoveAt does not shift indexes that have not been
            // visited yet. It relies on all four lists having the same count.
            for (int i = m_camNameBoxArrayList.Count - 1; i >= 0; --i)
            {
                ((TimeLineLabel)m_camNameBoxArrayList[i]).Dispose();
                ((TimeLineLabel)m_recStartTimeBoxArrayList[i]).Dispose();
                ((TimeLineLabel)m_recEndTimeBoxArrayList[i]).Dispose();
                ((TimeLineControl)m_timeLineControlArrayList[i]).Dispose();

                m_camNameBoxArrayList.RemoveAt(i);
                m_recStartTimeBoxArrayList.RemoveAt(i);
                m_recEndTimeBoxArrayList.RemoveAt(i);
                m_timeLineControlArrayList.RemoveAt(i);
            }

            // After the reset, the next SetContentLayOut starts row Names at "0" and places the
            // first row at the top.
            m_nCamCnt = 0;
            m_nCurTotalItemCnt = 0;
            m_nCurSelItemRow = -1;
        }

        /// <summary>
        /// While m_nCamCnt is 0, as on an item that never got content rows, nothing is cleared, so
        /// header cells placed by SetTitleLayOut are left alone. Controls.Clear only detaches
        /// cells; they stay in the row lists so the sort methods can add them back.
        /// </summary>
        public void ClearContentControl()
        {
            if (m_nCamCnt > 0)
            {
                spCamInfo.Panel1.Controls.Clear();
                spRecTimeInfo.Panel1.Controls.Clear();
                spRecTimeInfo.Panel2.Controls.Clear();
                spCamRecInfo.Panel2.Controls.Clear();
            }
        }

        /// <summary>
        /// Collects, in the order of m_lstCamUuid, the cameras that appear at least once in
        /// m_lstRecData. nCamIdArray must be large enough for all matches; unused slots keep their
        /// previous value.
        /// </summary>
        public void FindRecCamId(SearchTime searchTimeInfo, Guid[] nCamIdArray)
        {
            if (searchTimeInfo == null)
            {
                return;
            }

            bool bFindFlag = false;
            int nIndex = 0;

            // For each camera in the search list, the recording list is scanned until one record
            // with that Guid is found. The cost is cameras times records.
            for (int i = 0; i < searchTimeInfo.m_lstCamUuid.Count; ++i)
            {
                bFindFlag = false;
                for (int j = 0; j < searchTimeInfo.m_lstRecData.Count; j++)
                {
                    if (searchTimeInfo.m_lstCamUuid[i] == searchTimeInfo.m_lstRecData[j].m_CamUuid)
                    {
                        bFindFlag = true;
                        break;
                    }
                }

                if (bFindFlag == true)
                {
                    // With cameras A, B, C where only A and C have records, the array becomes A,
                    // C, and the third slot keeps its old value.
                    nCamIdArray[nIndex++] = searchTimeInfo.m_lstCamUuid[i];
                }
            }
        }

        /// <summary>
        /// Fills start and end times for each entry of nCamIdArray; every slot starts at the
        /// current time before the lookup fills it.
        /// </summary>
        public void FindRecTimeRange(SearchTime searchTimeInfo,SYSTEM_TIME[] startTimeArray, SYSTEM_TIME[] endTimeArray, Guid[] nCamIdArray)
        {
            if (searchTimeInfo == null)
            {
                return;
            }

            // Loops over nCamIdArray.Length, so both time arrays must be at least that long;
            // SetContentLayOut gives all three arrays camCnt slots.
            for (int i = 0; i < nCamIdArray.Length; ++i)
            {
                SYSTEM_TIME startTime = SYSTEM_TIME.Now;
                SYSTEM_TIME endTime = SYSTEM_TIME.Now;

                // Each slot starts at the current time before the lookup. If the lookup changes
                // neither value, the row shows the time of the search.
                TimeLineCommonFuction.GetStartOrEndTimeFromRecDataList(searchTimeInfo.m_lstRecData, nCamIdArray[i], ref startTime, ref endTime);

                startTimeArray[i] = startTime;
                endTimeArray[i] = endTime;
            }
        }

        /// <summary>
        /// Gives every content label the same colours and anchoring and passes this item to it
        /// through SetEvt. It returns the same instance, so creation and styling fit on one line.
        /// </summary>
        private TimeLineLabel MakeControlBox(TimeLineLabel box)
        {
            //COLOR_SET
            box.BgColor = Color.FromArgb(68, 68, 68);
            box.ForeColor = Color.FromArgb(202, 202, 202);
            // Top, left and right anchoring keeps the cell's height fixed while its width follows
            // the panel.
            box.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            box.SetEvt(this);

            return box;
        }

        /// <summary>
        /// Appends camCnt rows under the existing ones. Example: item height 20 with two rows
        /// already, the last at Y 20 and 20 high, gives nTopLocation 40. Two new rows then go to Y
        /// 40 and 60, and Height becomes 20 × (2 + 2) = 80.
        /// </summary>
        public void SetContentLayOut(SearchTime searchTimeInfo, int camCnt, int panelWidth, int nItemBoxHeight)
        {
            m_bSECFileMode = false;

            int nMarginHeight = 0;

            // Height is grown before the duplicate check below, so a rejected call still leaves
            // the item taller by camCnt rows.
            Height = nItemBoxHeight * (m_nCamCnt + camCnt) + nMarginHeight;
            // Only this overload sets Width; the file overload leaves the width as it was.
            Width = panelWidth;

            TimeLineLabel camNameBox = null;
            TimeLineLabel recStartTimeBox = null;
            TimeLineLabel recEndTimeBox = null;
            TimeLineControl timeLineControlBox = null;

            int nTopLocation = 0;
            // New rows are appended under the last existing row; with no rows yet they start at
            // the top (0).
            if (m_camNameBoxArrayList.Count > 0)
            {
                TimeLineLabel box = (TimeLineLabel)m_camNameBoxArrayList[m_camNameBoxArrayList.Count - 1];
                nTopLocation = box.Height + box.Location.Y;
            }

            // camUid holds camCnt slots, but FindRecCamId fills only cameras that have recording
            // data; slots beyond that stay Guid.Empty.
            Guid[] camUid = new Guid[camCnt];
            // Start and end times are indexed like camUid, so slot k of each array belongs to the
            // same camera.
            SYSTEM_TIME[] startTime = new SYSTEM_TIME[camCnt];
            SYSTEM_TIME[] endTime = new SYSTEM_TIME[camCnt];

            //Find Cam UID
            FindRecCamId(searchTimeInfo, camUid);

            // Only the first found camera is compared against rows already shown; if it is already
            // listed, the whole batch is skipped.
            if (camUid.Length > 0)
            {
                // camUid has camCnt slots, so the else branch below returns only when camCnt is 0.
                Guid pushGuid = camUid[0];

                for (int i = 0; i < m_camNameBoxArrayList.Count; ++i)
                {
                    TimeLineLabel tlli = (TimeLineLabel)m_camNameBoxArrayList[i];

                    // Rows are matched by the Guid string kept in Tag, which every row label
                    // carries.
                    if (pushGuid == Guid.Parse(tlli.Tag.ToString()))
                    {
                        return;
                    }
                }
            }
            else
            {
                return;
            }

            //Find Start End Time
            FindRecTimeRange(searchTimeInfo, startTime, endTime, camUid);

            //Set Cam Name
            for (int i = 0; ++i <= camCnt; )
            {
                camNameBox = MakeControlBox(new TimeLineLabel());
                // Rows are stacked by item height from nTopLocation; with height 20 and top 40,
                // slot 1 lands at Y 60.
                camNameBox.Location = new Point(0, (i - 1) * nItemBoxHeight + nTopLocation);
                camNameBox.Size = new Size(m_nCamNameBoxWidth, nItemBoxHeight - nMarginHeight);
                camNameBox.TextAlign = ContentAlignment.MiddleLeft;

                //get camera name
                if (searchTimeInfo != null)
                {
                    // The name is looked up by the Guid text. If the lookup returns null, the
                    // label keeps its initial text.
                    string strRecorderName = m_parentList.GetCameraName(camUid[i - 1].ToString());

                    if (strRecorderName != null)
                    {
                        camNameBox.Text = strRecorderName;
                    }
                }

                // Name is a running row number shared by the four cells of a row; selection and
                // the sort matching find rows by it.
                camNameBox.Name = string.Format("{0}", m_nCurTotalItemCnt);
                // All four cells of a row carry the same Tag. Dragging, SetCurTime(Guid),
                // UpdateCameraName and GetItemInfo read it back with Guid.Parse, so it must stay
                // valid Guid text.
                camNameBox.Tag = camUid[i - 1].ToString();
                m_camNameBoxArrayList.Add(camNameBox);

                recStartTimeBox = MakeControlBox(new TimeLineLabel());
                recStartTimeBox.Location = new Point(0, (i - 1) * nItemBoxHeight + nTopLocation);
                recStartTimeBox.Size = new Size(m_nRecStartTimeBoxWidth, nItemBoxHeight - nMarginHeight);

                if (searchTimeInfo != null)
                {
                    // Only the time of day is shown; the date stays in the recording data that the
                    // timeline control holds.
                    recStartTimeBox.Text = startTime[i - 1].ToDateTime().ToString("HH:mm:ss");
                }

                recStartTimeBox.Name = string.Format("{0}", m_nCurTotalItemCnt);
                recStartTimeBox.Tag = camUid[i - 1].ToString();
                m_recStartTimeBoxArrayList.Add(recStartTimeBox);

                recEndTimeBox = MakeControlBox(new TimeLineLabel());
                recEndTimeBox.Location = new Point(0, (i - 1) * nItemBoxHeight + nTopLocation);
                recEndTimeBox.Size = new Size(m_nRecEndTimeBoxWidth, nItemBoxHeight - nMarginHeight);

                if (searchTimeInfo != null)
                {
                    recEndTimeBox.Text = endTime[i - 1].ToDateTime().ToString("HH:mm:ss");
                }

                recEndTimeBox.Name = string.Format("{0}", m_nCurTotalItemCnt);
                recEndTimeBox.Tag = camUid[i - 1].ToString();
                m_recEndTimeBoxArrayList.Add(recEndTimeBox);

                timeLineControlBox = new TimeLineControl(1);
                timeLineControlBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
                timeLineControlBox.Location = new Point(0, (i - 1) * nItemBoxHeight + nTopLocation);
                timeLineControlBox.Margin = new Padding(0);
                timeLineControlBox.Size = new Size(m_nTimeLineControlBoxWidth, nItemBoxHeight - nMarginHeight);
                timeLineControlBox.Name = string.Format("{0}", m_nCurTotalItemCnt);

                // The timeline gets a link back to this item, runs in non-local mode for recorder
                // data and copies the current date format.
                timeLineControlBox.SetParentItem(this);
                timeLineControlBox.SetLocalMode(false, null);
                timeLineControlBox.SetDateFormat(m_nDateFormat);

                timeLineControlBox.Tag = camUid[i - 1].ToString();

                if (searchTimeInfo != null)
                {
                    // The control receives the whole recording list with this row's Guid, and is
                    // then set to scale mode 0 like the header.
                    timeLineControlBox.SetRecData(searchTimeInfo.m_lstRecData, (camUid[i - 1]));
                    timeLineControlBox.SetTimeScaleMode(0);
                }

                m_timeLineControlArrayList.Add(timeLineControlBox);

                // The counter keeps rising across calls, so row Names stay distinct between
                // batches added by separate calls.
                m_nCurTotalItemCnt++;
            }

            // Only the last created cell of each column is added to the panels here; the other new
            // cells are still in the lists.
            m_nCamCnt += camCnt;

            // If camCnt is 0 the loop never runs and the variables stay null, so nothing is added.
            if (camNameBox != null)
            {
                spCamInfo.Panel1.Controls.Add(camNameBox);
            }

            if (recStartTimeBox != null)
            {
                spRecTimeInfo.Panel1.Controls.Add(recStartTimeBox);
            }

            if (recEndTimeBox != null)
            {
                spRecTimeInfo.Panel2.Controls.Add(recEndTimeBox);
            }

            if (timeLineControlBox != null)
            {
                spCamRecInfo.Panel2.Controls.Add(timeLineControlBox);
            }
        }

        /// <summary>
        /// Has the same signature as RemoveContentLayOut, so the method can pass itself to Invoke.
        /// </summary>
        private delegate void RemoveContentLayOutDelegate(List<Guid> RemoveCamUIDList, int panelWidth, int nItemBoxHeight);

        /// <summary>
        /// May be called off the UI thread; the call is re-run on the UI thread through Invoke.
        /// </summary>
        public void RemoveContentLayOut(List<Guid> RemoveCamUIDList, int panelWidth, int nItemBoxHeight)
        {
            // The check is made on a child panel. Invoke runs the call synchronously on the UI
            // thread, so the calling thread waits until removal has finished.
            if (spCamInfo.Panel1.InvokeRequired)
            {
                RemoveContentLayOutDelegate d = new RemoveContentLayOutDelegate(RemoveContentLayOut);
                Invoke(d, new object[] { RemoveCamUIDList, panelWidth, nItemBoxHeight });
                return;
            }

            TimeLineLabel camNameBox = null;

            int nItemIndex = 0;
            int nOpt = 0;
            // A null list or an item with no rows ends the call before any row is touched.
            if (RemoveCamUIDList == null)
            {
                return;
            }
            if (m_camNameBoxArrayList == null)
            {
                return;
            }
            if (m_camNameBoxArrayList.Count == 0)
            {
                return;
            }

            //Mask tag of item array List
            for (nItemIndex = 0; nItemIndex < m_nCurTotalItemCnt; nItemIndex++)
            {
                camNameBox = (TimeLineLabel)m_camNameBoxArrayList[nItemIndex];
                Guid itemUID = Guid.Parse(camNameBox.Tag.ToString());

                // A row that is already marked is skipped, so a duplicate Guid in the removal list
                // does no harm.
                if (itemUID != Guid.Empty)
                {
                    for (nOpt = 0; nOpt < RemoveCamUIDList.Count; nOpt++)
                    {
                        Guid removeUID = RemoveCamUIDList[nOpt];

                        if (removeUID == itemUID)
                        {
                            // The Tag becomes Guid.Empty. The rebuild loop below reads it back
                            // through Guid.Parse to tell removed rows from kept ones.
                            camNameBox.Tag = Guid.Empty;
                        }
                    }
                }
            }

            //ClearContentItem Control
            ClearContentControl();

            //Remove Select UI Array List
            ArrayList camNameBoxArrayList = new ArrayList();
            ArrayList recStartTimeBoxArrayList = new ArrayList();
            ArrayList recEndTimeBoxArrayList = new ArrayList();
            ArrayList timeLineControlArrayList = new ArrayList();

            ArrayList itemBoxName = new ArrayList();
            List<object> removeItemBoxList = new List<object> { };

            Guid camUID = Guid.Empty;

            // From here on m_nCurTotalItemCnt counts only the rows that survive.
            m_nCurTotalItemCnt = 0;

            //Sort
            for (nItemIndex = 0; nItemIndex < m_nCamCnt; nItemIndex++)
            {
                TimeLineLabel camNameBoxTemp = (TimeLineLabel)m_camNameBoxArrayList[nItemIndex];
                itemBoxName.Add(camNameBoxTemp.Text);
            }


            SortReverserClass reverser = new SortReverserClass();
            // Survivors are always rebuilt in ascending name order, whatever order the rows were
            // shown in before removal.
            itemBoxName.Sort();

            int arrIndex = 0;
            m_nCurTotalItemCnt = 0;

            // Example: rows named B, A and C with C's Guid in the removal list. The sorted names
            // are A, B, C; rows A and B are kept in that order, C goes to removeItemBoxList, and
            // the count becomes 2.
            for (nItemIndex = 0; nItemIndex < m_nCamCnt; nItemIndex++)
            {
                // arrIndex falls back to 0 when no row matches the name.
                arrIndex = 0;
                camUID = Guid.Empty;
                for (nOpt = 0; nOpt < m_nCamCnt; nOpt++)
                {
                    camNameBox = (TimeLineLabel)m_camNameBoxArrayList[nOpt];
                    camUID = Guid.Parse(camNameBox.Tag.ToString());

                    // When names repeat, the row Name picks the first row with that name that is
                    // not yet taken, so each row is used once.
                    if (camNameBox.Text.Equals(itemBoxName[nItemIndex]))
                    {
                        bool isExist = false;
                        for (int i = 0; i < camNameBoxArrayList.Count; i++)
                        {
                            // Cells of one row share the same Name, so checking the name label
                            // against the rebuilt list is enough to know the whole row is already
                            // placed.
                            if (camNameBox.Name == ((TimeLineLabel)camNameBoxArrayList[i]).Name)
                            {
                                isExist = true;
                            }
                        }

                        if (false == isExist)
                        {
                            arrIndex = nOpt;
                            break;
                        }
                    }
                }

                // camUID holds the Tag of the last row visited by the inner loop, which is the
                // matched row only when the loop broke on a match.
                if (camUID != Guid.Empty)
                {
                    camNameBoxArrayList.Add(m_camNameBoxArrayList[arrIndex]);
                    recStartTimeBoxArrayList.Add(m_recStartTimeBoxArrayList[arrIndex]);
                    recEndTimeBoxArrayList.Add(m_recEndTimeBoxArrayList[arrIndex]);
                    timeLineControlArrayList.Add(m_timeLineControlArrayList[arrIndex]);
                    
                    m_nCurTotalItemCnt++;
                }
                else
                {
                    // A removed row is collected as four cells; it is not put back into the new
                    // lists, so SetSortItemResult does not add it to any panel.
                    removeItemBoxList.Add(m_camNameBoxArrayList[arrIndex]);
                    removeItemBoxList.Add(m_recStartTimeBoxArrayList[arrIndex]);
                    removeItemBoxList.Add(m_recEndTimeBoxArrayList[arrIndex]);
                    removeItemBoxList.Add(m_timeLineControlArrayList[arrIndex]);
                }
            }

            // Must be set before SetSortItemResult, which loops m_nCamCnt times over the new
            // lists.
            m_nCamCnt = m_nCurTotalItemCnt;

            SetSortItemResult(camNameBoxArrayList, recStartTimeBoxArrayList, recEndTimeBoxArrayList, timeLineControlArrayList);

            // Height uses nItemBoxHeight, while SetSortItemResult places rows by the parent's item
            // height. When the two values are equal, the item fits its rows exactly.
            Height = m_nCamCnt * nItemBoxHeight;
        }
        
        /// <summary>
        /// Returns the text after the last backslash; a path with no backslash comes back whole.
        /// </summary>
        protected string GetPathName(string stringPath)
        {
            // Example: a path ending in clips\a.sec gives "a.sec". An empty string splits into one
            // empty piece and comes back empty.
            string[] sub = stringPath.Split(new char[] { '\\' });
            int cnt = sub.Length;
            return sub[cnt - 1];
        }

        /// <summary>
        /// Same layout as the other overload, but each row is named after the recording file and
        /// its timeline runs in local mode on that file. This overload has no duplicate-row check.
        /// </summary>
        public void SetContentLayOut(SearchTime searchTimeInfo, int camCnt, int panelWidth, int nItemBoxHeight, string secFileName)
        {
            // Sets file mode for the whole item, which changes what a later drag from any row
            // sends.
            m_bSECFileMode = true;

            int nMarginHeight = 0;

            Height = nItemBoxHeight * (m_nCamCnt + camCnt) + nMarginHeight;

            TimeLineLabel camNameBox = null;
            TimeLineLabel recStartTimeBox = null;
            TimeLineLabel recEndTimeBox = null;
            TimeLineControl timeLineControlBox = null;

            int nTopLocation = 0;
            if (m_camNameBoxArrayList.Count > 0)
            {
                TimeLineLabel box = (TimeLineLabel)m_camNameBoxArrayList[m_camNameBoxArrayList.Count - 1];
                nTopLocation = box.Height + box.Location.Y;
            }

            // Camera Guids are found from the search data as in the other overload, so each row's
            // Tag is still a camera Guid even though its label shows a file name.
            Guid[] camUid = new Guid[camCnt];
            SYSTEM_TIME[] startTime = new SYSTEM_TIME[camCnt];
            SYSTEM_TIME[] endTime = new SYSTEM_TIME[camCnt];

            //Find Cam UID
            FindRecCamId(searchTimeInfo, camUid);

            //Find Start End Time
            FindRecTimeRange(searchTimeInfo, startTime, endTime, camUid);

            //Set Cam Name
            for (int i = 0; ++i <= camCnt; )
            {
                camNameBox = MakeControlBox(new TimeLineLabel());
                camNameBox.Location = new Point(0, (i - 1) * nItemBoxHeight + nTopLocation);
                camNameBox.Size = new Size(m_nCamNameBoxWidth, nItemBoxHeight - nMarginHeight);

                //get file name
                if (searchTimeInfo != null)
                {
                    // Every row created in one call shows the same name, because all of them are
                    // taken from secFileName.
                    string fileName = GetPathName(secFileName);

                    // Only a lowercase ".sec" is stripped; "Clip.sec" gives "Clip", while
                    // "Clip.SEC" keeps its extension.
                    int extenTionPos = fileName.LastIndexOf(".sec");
                    string onlyFileName = "";

                    onlyFileName = extenTionPos >= 0 ? fileName.Substring(0, extenTionPos) : fileName;

                    camNameBox.Text = onlyFileName.Trim();
                }

                camNameBox.Name = string.Format("{0}", m_nCurTotalItemCnt);
                camNameBox.Tag = camUid[i - 1].ToString();
                m_camNameBoxArrayList.Add(camNameBox);

                recStartTimeBox = MakeControlBox(new TimeLineLabel());
                recStartTimeBox.Location = new Point(0, (i - 1) * nItemBoxHeight + nTopLocation);
                recStartTimeBox.Size = new Size(m_nRecStartTimeBoxWidth, nItemBoxHeight - nMarginHeight);

                if (searchTimeInfo != null)
                {
                    recStartTimeBox.Text = startTime[i - 1].ToDateTime().ToString("HH:mm:ss");
                }

                recStartTimeBox.Name = string.Format("{0}", m_nCurTotalItemCnt);
                recStartTimeBox.Tag = camUid[i - 1].ToString();
                m_recStartTimeBoxArrayList.Add(recStartTimeBox);

                recEndTimeBox = MakeControlBox(new TimeLineLabel());
                recEndTimeBox.Location = new Point(0, (i - 1) * nItemBoxHeight + nTopLocation);
                recEndTimeBox.Size = new Size(m_nRecEndTimeBoxWidth, nItemBoxHeight - nMarginHeight);

                if (searchTimeInfo != null)
                {
                    recEndTimeBox.Text = endTime[i - 1].ToDateTime().ToString("HH:mm:ss");
                }

                recEndTimeBox.Name = string.Format("{0}", m_nCurTotalItemCnt);
                recEndTimeBox.Tag = camUid[i - 1].ToString();
                m_recEndTimeBoxArrayList.Add(recEndTimeBox);

                timeLineControlBox = new TimeLineControl(1);
                timeLineControlBox.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
                timeLineControlBox.Location = new Point(0, (i - 1) * nItemBoxHeight + nTopLocation);
                timeLineControlBox.Margin = new Padding(0);
                timeLineControlBox.Size = new Size(m_nTimeLineControlBoxWidth, nItemBoxHeight - nMarginHeight);
                timeLineControlBox.Name = string.Format("{0}", m_nCurTotalItemCnt);

                timeLineControlBox.SetParentItem(this);
                // Local mode with the file path makes the timeline work on that recording file
                // rather than on recorder data.
                timeLineControlBox.SetLocalMode(true, secFileName);
                timeLineControlBox.SetDateFormat(m_nDateFormat);

                timeLineControlBox.Tag = camUid[i - 1].ToString();

                if (searchTimeInfo != null)
                {
                    timeLineControlBox.SetRecData(searchTimeInfo.m_lstRecData, (camUid[i - 1]));
                    timeLineControlBox.SetTimeScaleMode(0);
                }

                m_timeLineControlArrayList.Add(timeLineControlBox);

                m_nCurTotalItemCnt++;
            }

            m_nCamCnt += camCnt;

            if (camNameBox != null)
            {
                spCamInfo.Panel1.Controls.Add(camNameBox);
            }

            if (recStartTimeBox != null)
            {
                spRecTimeInfo.Panel1.Controls.Add(recStartTimeBox);
            }

            if (recEndTimeBox != null)
            {
                spRecTimeInfo.Panel2.Controls.Add(recEndTimeBox);
            }

            if (timeLineControlBox != null)
            {
                spCamRecInfo.Panel2.Controls.Add(timeLineControlBox);
            }
        }

        /// <summary>
        /// Must run before SetTitleLayOut, which hands this list to the header timeline, and before
        /// content layout, sorting or clicks, which call the list.
        /// </summary>
        public void SetParentList(TimeLineList tlList)
        {
            m_parentList = tlList;
        }

        /// <summary>
        /// Splitter moves are passed to the list only after Load and outside a layout pass, so
        /// changes made by code are not echoed back as user drags. The number says which splitter
        /// moved: 1 for name, 2 for times, 3 for timeline.
        /// </summary>
        private void spCamInfo_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (m_bLoaded == true && m_bSplitterMoveFlag == true)
            {
                m_parentList.ApplyLayOutResize(1, m_bTitleRow);
            }
        }

        /// <summary>
        /// Reports splitter 2 under the same load and flag conditions as the name splitter.
        /// </summary>
        private void spRecTimeInfo_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (m_bLoaded == true && m_bSplitterMoveFlag == true)
            {
                m_parentList.ApplyLayOutResize(2, m_bTitleRow);
            }
        }

        /// <summary>
        /// Reports splitter 3, the split between the text columns and the timeline, under the same
        /// conditions.
        /// </summary>
        private void spCamRecInfo_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (m_bLoaded == true && m_bSplitterMoveFlag == true)
            {
                m_parentList.ApplyLayOutResize(3, m_bTitleRow);
            }
        }

        /// <summary>
        /// Any change in the timeline panel's size repaints the list's content panel. m_parentList
        /// is null until SetParentList, so resizes before then are ignored.
        /// </summary>
        private void spCamRecInfo_Panel2_Resize(object sender, EventArgs e)
        {
            if (m_parentList != null)
            {
                m_parentList.ContentPanel.Invalidate();
            }
        }

        #endregion

        #region LayoutSplitter
        /// <summary>
        /// Lets the list switch splitter forwarding off while it pushes distances into items, so
        /// those changes are not reported back as user moves.
        /// </summary>
        public void setSplitterMoveFlag(bool bFlag)
        {
            m_bSplitterMoveFlag = bFlag;
        }

        /// <summary>
        /// Returns the three splitter distances and the four header cell widths, in the same order
        /// that the Set…SplitterWidth methods take them. The header cells must exist.
        /// </summary>
        public void GetTitleSplitterWidth(out int nSp1, out int nSp2, out int nSp3, out int nCw1, out int nCw2, out int nCw3, out int nCw4)
        {
            nSp1 = spCamInfo.SplitterDistance;
            nSp2 = spRecTimeInfo.SplitterDistance;
            nSp3 = spCamRecInfo.SplitterDistance;
            nCw1 = m_camNameBoxTitle.Width;
            nCw2 = m_recStartTimeBoxTitle.Width;
            nCw3 = m_recEndTimeBoxTitle.Width;
            nCw4 = m_timeLineControlTitle.Width;
        }

        /// <summary>
        /// Order matters: the outer splitter is set first so the nested containers have their new
        /// width before their own distances are applied. The nCw* widths are unused.
        /// </summary>
        public void SetContentSplitterWidth(int nCellColIndex, int nSp1, int nSp2, int nSp3, int nCw1, int nCw2, int nCw3, int nCw4)
        {
            spCamRecInfo.SplitterDistance = nSp3;
            spCamInfo.SplitterDistance = nSp1;
            spRecTimeInfo.SplitterDistance = nSp2;
        }

        /// <summary>
        /// Cell widths are taken from the first row; with no rows all four come back 0 while the
        /// distances are still read.
        /// </summary>
        public void GetContentSplitterWidth(out int nSp1, out int nSp2, out int nSp3, out int nCw1, out int nCw2, out int nCw3, out int nCw4)
        {
            nSp1 = spCamInfo.SplitterDistance;
            nSp2 = spRecTimeInfo.SplitterDistance;
            nSp3 = spCamRecInfo.SplitterDistance;
            nCw1 = 0;
            nCw2 = 0;
            nCw3 = 0;
            nCw4 = 0;

            if (m_camNameBoxArrayList.Count > 0)
            {
                nCw1 = ((TimeLineLabel)m_camNameBoxArrayList[0]).Width;
                nCw2 = ((TimeLineLabel)m_recStartTimeBoxArrayList[0]).Width;
                nCw3 = ((TimeLineLabel)m_recEndTimeBoxArrayList[0]).Width;
                nCw4 = ((TimeLineControl)m_timeLineControlArrayList[0]).Width;
            }
        }

        /// <summary>
        /// Uses the same outer-first order as SetContentSplitterWidth, and it also ignores the cell
        /// widths.
        /// </summary>
        public void SetTitleSplitterWidth(int nCellColIndex, int nSp1, int nSp2, int nSp3, int nCw1, int nCw2, int nCw3, int nCw4)
        {
            spCamRecInfo.SplitterDistance = nSp3;
            spCamInfo.SplitterDistance = nSp1;
            spRecTimeInfo.SplitterDistance = nSp2;
        }
        #endregion

        #region EVENT
        /// <summary>
        /// From here on, splitter moves can reach the list, provided the move flag is set.
        /// </summary>
        private void TimeLineInfoItem_Load(object sender, EventArgs e)
        {
            m_bLoaded = true;
        }

        /// <summary>
        /// Resize re-enables splitter notifications, and Layout turns them off again; together
        /// these decide whether a SplitterMoved reaches the list.
        /// </summary>
        private void TimeLineInfoItem_Resize(object sender, EventArgs e)
        {
            m_bSplitterMoveFlag = true;
        }

        private void TimeLineInfoItem_Layout(object sender, LayoutEventArgs e)
        {
            m_bSplitterMoveFlag = false;
        }

        /// <summary>
        /// Lets SetSortItemResult send itself to the UI thread with the same four lists.
        /// </summary>
        private delegate void SetSortItemResultDelegate(ArrayList camNameBoxArrayList, ArrayList recStartTimeBoxArrayList, ArrayList recEndTimeBoxArrayList, ArrayList timeLineControlArrayList);

        /// <summary>
        /// Replaces the four lists with the given order and restacks rows at camIndex * item
        /// height. The given lists must hold at least m_nCamCnt entries.
        /// </summary>
        private void SetSortItemResult(ArrayList camNameBoxArrayList, ArrayList recStartTimeBoxArrayList, ArrayList recEndTimeBoxArrayList, ArrayList timeLineControlArrayList)
        {
            if (spCamInfo.Panel1.InvokeRequired)
            {
                SetSortItemResultDelegate d = new SetSortItemResultDelegate(SetSortItemResult);
                this.Invoke(d, new object[] { camNameBoxArrayList, recStartTimeBoxArrayList, recEndTimeBoxArrayList, timeLineControlArrayList });
                return;
            }

            int camIndex = 0;

            // The arguments must be different ArrayList objects from the fields, or clearing the
            // fields here would also empty the lists about to be copied.
            if (m_camNameBoxArrayList.Count > 0)
            {
                m_camNameBoxArrayList.Clear();
                m_recStartTimeBoxArrayList.Clear();
                m_recEndTimeBoxArrayList.Clear();
                m_timeLineControlArrayList.Clear();
            }

            TimeLineLabel box;
            TimeLineControl controlBox;

            // The row height comes from the parent list, not from the height passed when the rows
            // were built.
            int itemH = (int)m_parentList.GetContentItemHeight();

            // Each row keeps its X and gets Y = index × item height; with a height of 24, row 3
            // goes to Y 72. The cells are then appended to the fields in the given order.
            for (camIndex = 0; camIndex < m_nCamCnt; camIndex++)
            {
                box = (TimeLineLabel)camNameBoxArrayList[camIndex];
                box.Location = new Point(box.Location.X, camIndex * itemH);

                box = (TimeLineLabel)recStartTimeBoxArrayList[camIndex];
                box.Location = new Point(box.Location.X, camIndex * itemH);
                box = (TimeLineLabel)recEndTimeBoxArrayList[camIndex];
                box.Location = new Point(box.Location.X, camIndex * itemH);
                controlBox = (TimeLineControl)timeLineControlArrayList[camIndex];
                controlBox.Location = new Point(controlBox.Location.X, camIndex * itemH);

                m_camNameBoxArrayList.Add(camNameBoxArrayList[camIndex]);
                m_recStartTimeBoxArrayList.Add(recStartTimeBoxArrayList[camIndex]);
                m_recEndTimeBoxArrayList.Add(recEndTimeBoxArrayList[camIndex]);
                m_timeLineControlArrayList.Add(timeLineControlArrayList[camIndex]);
            }

            // Every row's cells are added to their panels in list order. The callers emptied the
            // panels through ClearContentControl first, so each cell is added once.
            for (camIndex = 0; camIndex < m_nCamCnt; camIndex++)
            {
                spCamInfo.Panel1.Controls.Add((TimeLineLabel)m_camNameBoxArrayList[camIndex]);
                spRecTimeInfo.Panel1.Controls.Add((TimeLineLabel)m_recStartTimeBoxArrayList[camIndex]);
                spRecTimeInfo.Panel2.Controls.Add((TimeLineLabel)m_recEndTimeBoxArrayList[camIndex]);
                spCamRecInfo.Panel2.Controls.Add((TimeLineControl)m_timeLineControlArrayList[camIndex]);
            }
        }

        /// <summary>
        /// Sorts rows by the displayed name text. bReverse uses SortReverserClass; otherwise the
        /// default ArrayList order is used.
        /// </summary>
        public void Sort_CamName(bool bReverse)
        {
            int nCamIndex = 0;
            int nIndex = 0;

            ClearContentControl();

            TimeLineLabel tmpBox;

            ArrayList itemBoxName = new ArrayList();
            ArrayList camNameBoxArrayList = new ArrayList();
            ArrayList recStartTimeBoxArrayList = new ArrayList();
            ArrayList recEndTimeBoxArrayList = new ArrayList();
            ArrayList timeLineControlArrayList = new ArrayList();

            // The displayed texts are collected as strings, then sorted; the rows are then matched
            // back to the sorted texts.
            for (nCamIndex = 0; nCamIndex < m_nCamCnt; nCamIndex++)
            {
                tmpBox = (TimeLineLabel)m_camNameBoxArrayList[nCamIndex];
                itemBoxName.Add(tmpBox.Text);
            }

            IComparer boxNameComparer = new SortReverserClass();

            if (bReverse == true)
            {
                itemBoxName.Sort(boxNameComparer);
            }
            else
            {
                itemBoxName.Sort();
            }

            int arrIndex = 0;

            // Example with two rows both showing "Cam", Names "0" and "1": the first pass picks
            // index 0; the second pass finds that Name "0" is already placed and picks index 1.
            // The cost grows with the cube of the row count.
            for (nCamIndex = 0; nCamIndex < m_nCamCnt; nCamIndex++)
            {
                arrIndex = 0;
                for (nIndex = 0; nIndex < m_nCamCnt; nIndex++)
                {
                    tmpBox = (TimeLineLabel)m_camNameBoxArrayList[nIndex];

                    if (tmpBox.Text.Equals(itemBoxName[nCamIndex]))
                    {
                        bool isExist = false;
                        for (int i = 0; i < camNameBoxArrayList.Count; i++)
                        {
                            if (tmpBox.Name == ((TimeLineLabel)camNameBoxArrayList[i]).Name)
                            {
                                isExist = true;
                            }
                        }

                        if (false == isExist)
                        {
                            arrIndex = nIndex;
                            break;
                        }
                    }
                }

                // All four cells of the chosen row move together, so a row never gets split across
                // positions.
                camNameBoxArrayList.Add(m_camNameBoxArrayList[arrIndex]);
                recStartTimeBoxArrayList.Add(m_recStartTimeBoxArrayList[arrIndex]);
                recEndTimeBoxArrayList.Add(m_recEndTimeBoxArrayList[arrIndex]);
                timeLineControlArrayList.Add(m_timeLineControlArrayList[arrIndex]);
            }

            SetSortItemResult(camNameBoxArrayList, recStartTimeBoxArrayList, recEndTimeBoxArrayList, timeLineControlArrayList);
        }

        /// <summary>
        /// Sorts by the start time text. It is "HH:mm:ss", so the order is by time of day and
        /// ignores the date.
        /// </summary>
        public void Sort_StartTime(bool bReverse)
        {
            int nCamIndex = 0;
            int nIndex = 0;

            ClearContentControl();

            TimeLineLabel tmpBox;

            ArrayList itemBoxName = new ArrayList();
            ArrayList camNameBoxArrayList = new ArrayList();
            ArrayList recStartTimeBoxArrayList = new ArrayList();
            ArrayList recEndTimeBoxArrayList = new ArrayList();
            ArrayList timeLineControlArrayList = new ArrayList();

            for (nCamIndex = 0; nCamIndex < m_nCamCnt; nCamIndex++)
            {
                // Same matching as Sort_CamName, but keyed on the start-time text; the Name check
                // against the start-time list works because a row's cells share one Name.
                tmpBox = (TimeLineLabel)m_recStartTimeBoxArrayList[nCamIndex];
                itemBoxName.Add(tmpBox.Text);
            }

            IComparer boxNameComparer = new SortReverserClass();

            if (bReverse == true)
            {
                itemBoxName.Sort(boxNameComparer);
            }
            else
            {
                itemBoxName.Sort();
            }

            int arrIndex = 0;

            for (nCamIndex = 0; nCamIndex < m_nCamCnt; nCamIndex++)
            {
                arrIndex = 0;
                for (nIndex = 0; nIndex < m_nCamCnt; nIndex++)
                {
                    tmpBox = (TimeLineLabel)m_recStartTimeBoxArrayList[nIndex];

                    if (tmpBox.Text.Equals(itemBoxName[nCamIndex]))
                    {
                        bool isExist = false;
                        for (int i = 0; i < recStartTimeBoxArrayList.Count; i++)
                        {
                            if (tmpBox.Name == ((TimeLineLabel)recStartTimeBoxArrayList[i]).Name)
                            {
                                isExist = true;
                            }
                        }

                        if (false == isExist)
                        {
                            arrIndex = nIndex;
                            break;
                        }
                    }
                }

                camNameBoxArrayList.Add(m_camNameBoxArrayList[arrIndex]);
                recStartTimeBoxArrayList.Add(m_recStartTimeBoxArrayList[arrIndex]);
                recEndTimeBoxArrayList.Add(m_recEndTimeBoxArrayList[arrIndex]);
                timeLineControlArrayList.Add(m_timeLineControlArrayList[arrIndex]);
            }

            SetSortItemResult(camNameBoxArrayList, recStartTimeBoxArrayList, recEndTimeBoxArrayList, timeLineControlArrayList);
        }

        /// <summary>
        /// Sorts by the end time text, like Sort_StartTime; rows with equal text keep their match
        /// order through the row Name check.
        /// </summary>
        public void Sort_EndTime(bool bReverse)
        {
            int nCamIndex = 0;
            int nIndex = 0;

            ClearContentControl();

            TimeLineLabel tmpBox;

            ArrayList itemBoxName = new ArrayList();
            ArrayList camNameBoxArrayList = new ArrayList();
            ArrayList recStartTimeBoxArrayList = new ArrayList();
            ArrayList recEndTimeBoxArrayList = new ArrayList();
            ArrayList timeLineControlArrayList = new ArrayList();

            for (nCamIndex = 0; nCamIndex < m_nCamCnt; nCamIndex++)
            {
                // Keyed on the end-time text; the rest follows Sort_StartTime.
                tmpBox = (TimeLineLabel)m_recEndTimeBoxArrayList[nCamIndex];
                itemBoxName.Add(tmpBox.Text);
            }

            IComparer boxNameComparer = new SortReverserClass();

            if (bReverse == true)
            {
                itemBoxName.Sort(boxNameComparer);
            }
            else
            {
                itemBoxName.Sort();
            }

            int arrIndex = 0;

            for (nCamIndex = 0; nCamIndex < m_nCamCnt; nCamIndex++)
            {
                arrIndex = 0;
                for (nIndex = 0; nIndex < m_nCamCnt; nIndex++)
                {
                    tmpBox = (TimeLineLabel)m_recEndTimeBoxArrayList[nIndex];

                    if (tmpBox.Text.Equals(itemBoxName[nCamIndex]))
                    {
                        bool isExist = false;
                        for (int i = 0; i < recEndTimeBoxArrayList.Count; i++)
                        {
                            if (tmpBox.Name == ((TimeLineLabel)recEndTimeBoxArrayList[i]).Name)
                            {
                                isExist = true;
                            }
                        }

                        if (false == isExist)
                        {
                            arrIndex = nIndex;
                            break;
                        }
                    }
                }

                camNameBoxArrayList.Add(m_camNameBoxArrayList[arrIndex]);
                recStartTimeBoxArrayList.Add(m_recStartTimeBoxArrayList[arrIndex]);
                recEndTimeBoxArrayList.Add(m_recEndTimeBoxArrayList[arrIndex]);
                timeLineControlArrayList.Add(m_timeLineControlArrayList[arrIndex]);
            }

            SetSortItemResult(camNameBoxArrayList, recStartTimeBoxArrayList, recEndTimeBoxArrayList, timeLineControlArrayList);

        }

        /// <summary>
        /// Each click flips the direction, so the first click sorts in the reverse-comparer order.
        /// </summary>
        private void CamNameTitle_Click(object sender, EventArgs e)
        {
            m_bReverseFlagSortCamname = !m_bReverseFlagSortCamname;

            m_parentList.Sort_CamName(m_bReverseFlagSortCamname);

            // Focus goes to the list's scroll bar after a click, so keyboard scrolling keeps
            // working.
            m_parentList.TimeLineList_vScrollBar.Focus();
        }

        private void StartTimeTitle_Click(object sender, EventArgs e)
        {
            // Toggles only the start-time flag, then asks the list to sort by start time and puts
            // focus back on the scroll bar.
            m_bReverseFlagSortStartTime = !m_bReverseFlagSortStartTime;

            m_parentList.Sort_StartTime(m_bReverseFlagSortStartTime);

            m_parentList.TimeLineList_vScrollBar.Focus();
        }

        private void EndTimeTitle_Click(object sender, EventArgs e)
        {
            // Toggles only the end-time flag and asks the list to sort by end time.
            m_bReverseFlagSortEndTime = !m_bReverseFlagSortEndTime;

            m_parentList.Sort_EndTime(m_bReverseFlagSortEndTime);

            m_parentList.TimeLineList_vScrollBar.Focus();
        }

        /// <summary>
        /// Clearing the press flag stops a later MouseMove from starting a drag. The label's Name
        /// gives the row, and only the highlight changes.
        /// </summary>
        public void Box_Click(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                m_bMousePressed = false;
                Label tmpLabel = (Label) sender;
                SelectItemOnlyChangColor(tmpLabel.Name);

                m_parentList.TimeLineList_vScrollBar.Focus();
            }
        }

        /// <summary>
        /// Same as Box_Click, but goes through SelectItemRow, which reports the choice to the list
        /// with SelectListItem.
        /// </summary>
        public void Box_DClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                m_bMousePressed = false;
                Label tmpLabel = (Label) sender;

                SelectItemRow(tmpLabel.Name);

                m_parentList.TimeLineList_vScrollBar.Focus();
            }
        }
        #endregion

        #region TimeLine control
        /// <summary>
        /// In title mode any index returns the title timeline; in content mode an index out of
        /// range returns null.
        /// </summary>
        public TimeLineControl GetTimeLineControl(int nIndex)
        {
            if (m_curMode == ITEM_MODE.TITLE_MODE)
            {
                return m_timeLineControlTitle;
            }
            else
            {
                if (nIndex >= 0 && nIndex < m_timeLineControlArrayList.Count)
                {
                    return (TimeLineControl) m_timeLineControlArrayList[nIndex];
                }
                return null;
            }
        }

        /// <summary>
        /// Reads the selected row's time, then starts every row playing forward. This needs a valid
        /// selected row, or tlc is null.
        /// </summary>
        public void Play()
        {
            TimeLineControl tlc = GetTimeLineControl(m_nCurSelItemRow);
            tlc.GetCurTime();

            for (int i = 0; i < m_nCamCnt; i++)
            {
                tlc = GetTimeLineControl(i);
                tlc.StarPlay(TimeLineControl.PLAY_MODE.FORWARD);
            }
        }
        #endregion

        #region Select Item
        /// <summary>
        /// nIndex must be a valid row in all four lists. The selection methods pass
        /// m_nCurSelItemRow, which is -1 until a name has matched, so strName must match a row on
        /// the first selection. Labels take the colour through BgColor, the timeline through
        /// SetBackColor.
        /// </summary>
        private void Box_ChangeColor(int nIndex, Color foreColor, Color backColor)
        {
            //camName
            ((TimeLineLabel)m_camNameBoxArrayList[nIndex]).BgColor = backColor;              
            ((TimeLineLabel)m_camNameBoxArrayList[nIndex]).ForeColor = foreColor;

            //start Time
            ((TimeLineLabel)m_recStartTimeBoxArrayList[nIndex]).BgColor = backColor;
            ((TimeLineLabel)m_recStartTimeBoxArrayList[nIndex]).ForeColor = foreColor;

            //End Time
            ((TimeLineLabel)m_recEndTimeBoxArrayList[nIndex]).BgColor = backColor;
            ((TimeLineLabel)m_recEndTimeBoxArrayList[nIndex]).ForeColor = foreColor;

            //Time Line
            ((TimeLineControl)m_timeLineControlArrayList[nIndex]).SetBackColor(backColor);
            ((TimeLineControl)m_timeLineControlArrayList[nIndex]).ForeColor = foreColor;
        }

        /// <summary>
        /// Clears the old highlight and marks the new row, then tells the list without running the
        /// row action. If strName is not found, m_nCurSelItemRow keeps its old value.
        /// </summary>
        public void SelectItemOnlyChangColor(string strName)
        {
            // When the previous name is no longer found, index 0 is un-highlighted instead.
            if(m_strSelName.Length > 0)
            {
                int nCamIndex = 0;
                for (int i = 0; i < m_camNameBoxArrayList.Count; ++i)
                {
                    TimeLineLabel tlli = (TimeLineLabel)m_camNameBoxArrayList[i];
                    if (tlli.Name == m_strSelName)
                    {
                        nCamIndex = i;
                        break;
                    }
                }
                Box_ChangeColor(nCamIndex, Color.FromArgb(202, 202, 202), UNSELECT_ITEM_COLOR);
            }

            // Rows are found by Name, the row number given at creation, not by position. After a
            // sort, the row named "3" may sit at index 0.
            for (int i = 0; i < m_camNameBoxArrayList.Count; ++i)
            {
                TimeLineLabel tlli = (TimeLineLabel)m_camNameBoxArrayList[i];
                if (tlli.Name == strName)
                {
                    m_nCurSelItemRow = i;
                    m_strSelName = strName;
                    break;
                }
            }

            // Highlights the row at m_nCurSelItemRow; if strName matched nothing, the previous row
            // is highlighted again.
            Box_ChangeColor(m_nCurSelItemRow, Color.White, SELECT_ITEM_COLOR);

            if (m_parentList != null)
            {
                // The second argument is true on this path; SelectItemRow reports through
                // SelectListItem instead.
                m_parentList.DoSelectListItem(m_nCurSelItemRow, true);
            }
        }
        /// <summary>
        /// Same highlight as SelectItemOnlyChangColor, but reports through SelectListItem; a double
        /// click lands here.
        /// </summary>
        public void SelectItemRow(string strName)
        {
            if (m_strSelName.Length > 0)
            {
                int nCamIndex = 0;
                for (int i = 0; i < m_camNameBoxArrayList.Count; ++i)
                {
                    TimeLineLabel tlli = (TimeLineLabel)m_camNameBoxArrayList[i];
                    if (tlli.Name == m_strSelName)
                    {
                        nCamIndex = i;
                        break;
                    }
                }
                Box_ChangeColor(nCamIndex, Color.FromArgb(202, 202, 202), UNSELECT_ITEM_COLOR);
            }

            for (int i = 0; i < m_camNameBoxArrayList.Count; ++i)
            {
                TimeLineLabel tlli = (TimeLineLabel)m_camNameBoxArrayList[i];
                // Matching is by the creation Name, so the index stored can differ from the Name
                // after sorting or removal.
                if (tlli.Name == strName)
                {
                    m_nCurSelItemRow = i;
                    m_strSelName = strName;
                    break;
                }
            }

            Box_ChangeColor(m_nCurSelItemRow, Color.White, SELECT_ITEM_COLOR);

            if (m_parentList != null)
            {
                m_parentList.SelectListItem(m_nCurSelItemRow);
            }
        }

        /// <summary>
        /// Highlights the row without notifying the parent list and returns its index, for calls
        /// made by the list itself.
        /// </summary>
        public int DoSelectItemRow(string strName)
        {
            if (m_strSelName.Length > 0)
            {
                int nCamIndex = 0;
                for (int i = 0; i < m_camNameBoxArrayList.Count; ++i)
                {
                    TimeLineLabel tlli = (TimeLineLabel)m_camNameBoxArrayList[i];
                    if (tlli.Name == m_strSelName)
                    {
                        nCamIndex = i;
                        break;
                    }
                }
                Box_ChangeColor(nCamIndex, Color.FromArgb(202, 202, 202), UNSELECT_ITEM_COLOR);
            }

            for (int i = 0; i < m_camNameBoxArrayList.Count; ++i)
            {
                TimeLineLabel tlli = (TimeLineLabel)m_camNameBoxArrayList[i];
                if (tlli.Name == strName)
                {
                    m_nCurSelItemRow = i;
                    m_strSelName = strName;
                    break;
                }
            }

            Box_ChangeColor(m_nCurSelItemRow, Color.White, SELECT_ITEM_COLOR);
            // Repaints the item, since no notification to the list follows that could trigger a
            // redraw.
            Invalidate();

            return m_nCurSelItemRow;
        }

        /// <summary>
        /// m_strSelName is not cleared, so the next selection un-highlights that row again.
        /// </summary>
        public void NoSelectItem()
        {
            // The row is located by m_strSelName; if none matches, index 0 gets the unselected
            // colours.
            int nCamIndex = 0;
            for (int i = 0; i < m_camNameBoxArrayList.Count; ++i)
            {
                TimeLineLabel tlli = (TimeLineLabel)m_camNameBoxArrayList[i];
                if (tlli.Name == m_strSelName)
                {
                    nCamIndex = i;
                    break;
                }
            }
            Box_ChangeColor(nCamIndex, Color.FromArgb(202, 202, 202), UNSELECT_ITEM_COLOR);
            // The row index is cleared but the name is kept, so GetTimeLineControl and GetCurTime
            // now see no selection.
            m_nCurSelItemRow = -1;

            Invalidate();
        }

        /// <summary>
        /// Returns -1 when no rows exist, whatever the stored selection.
        /// </summary>
        public int GetCurSelContentItemRowIndex()
        {
            if (m_nCurTotalItemCnt <= 0)
            {
                return -1;
            }

            return m_nCurSelItemRow;
        }
        #endregion

        #region Main Paint Func

        private void TimeLineInfoItem_Paint(object sender, PaintEventArgs e)
        {
        }

        #endregion Main Paint Func

        /// <summary>
        /// With no selected row, the Unix epoch start is returned as a placeholder time.
        /// </summary>
        public SYSTEM_TIME GetCurTime()
        {
            TimeLineControl tlc = GetTimeLineControl(m_nCurSelItemRow);
            if (tlc != null)
            {
                return tlc.GetCurTime();
            }
            else
            {
                return new SYSTEM_TIME(1970,1,1,0,0,0,0);
            }
        }

        /// <summary>
        /// With no selected row GetTimeLineControl returns null and nothing happens; in title mode
        /// the header timeline is updated and redrawn.
        /// </summary>
        public void SetCurTime(SYSTEM_TIME curTime)
        {
            TimeLineControl tlc = GetTimeLineControl(m_nCurSelItemRow);
            if (tlc != null)
            {
                tlc.SetCurTime(curTime);
                tlc.ReDrawControl();
            }
        }

        /// <summary>
        /// Only the first row whose Tag matches uID is updated.
        /// </summary>
        public void SetCurTime(Guid uID, SYSTEM_TIME curTime)
        {
            // The loop runs over GetCurTotalContentItemCnt and compares each timeline's Tag with
            // uID after parsing it.
            int nItemCnt = GetCurTotalContentItemCnt();

            for (int i = 0; i < nItemCnt; i++)
            {
                TimeLineControl tlc = GetTimeLineControl(i);

                if (tlc != null)
                {
                    if (Guid.Parse(tlc.Tag.ToString()) == uID)
                    {
                        tlc.SetCurTime(curTime);
                        tlc.ReDrawControl();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the selected row's timeline with no null check. It works in title mode, where any
        /// index resolves to the header, or when a content row is selected.
        /// </summary>
        public void SetTitleItemRecTimeRange(SYSTEM_TIME startRecTime, SYSTEM_TIME endRecTime)
        {
            TimeLineControl tlc = GetTimeLineControl(m_nCurSelItemRow);

            tlc.SetRecTimeRange(startRecTime, endRecTime);
        }

        /// <summary>
        /// nIndex must name an existing row, or in title mode anything; the control fills both ref
        /// values.
        /// </summary>
        public void GetRecTimeRange(int nIndex, ref SYSTEM_TIME startRecTime, ref SYSTEM_TIME endRecTime)
        {
            TimeLineControl tlc = GetTimeLineControl(nIndex);
            tlc.GetRecTimeRange(ref startRecTime, ref endRecTime);
        }

        /// <summary>
        /// Acts only on the header timeline built by SetTitleLayOut.
        /// </summary>
        public void ZoomInTimeBoxItem(int nTimeScaleMode, SYSTEM_TIME curTime)
        {
            m_timeLineControlTitle.SetItemTimeScaleMode(nTimeScaleMode, curTime);
        }

        /// <summary>
        /// The selected row is zoomed first; its visible start and end are then copied to every
        /// other row so all timelines show the same window.
        /// </summary>
        public void ZoomInGraphItem(int nTimeScaleMode, SYSTEM_TIME curTime)
        {
            TimeLineControl tlc = GetTimeLineControl(m_nCurSelItemRow);
            tlc.SetItemTimeScaleMode(nTimeScaleMode, curTime);

            // The visible window is read after the selected row has been rescaled, so the other
            // rows receive the new window.
            SYSTEM_TIME StartUnitTime = tlc.GetCurStartUnitTime();
            SYSTEM_TIME EndUnitTime = tlc.GetCurEndUnitTime();

            for (int i = 0; i < m_nCamCnt; i++)
            {
                if (m_nCurSelItemRow == i)
                {
                    continue;
                }

                tlc = GetTimeLineControl(i);
                tlc.SetCurStartUnitTime(StartUnitTime);
                tlc.SetCurEndUnitTime(EndUnitTime);
                tlc.SetItemTimeScaleMode(nTimeScaleMode, curTime);
            }
        }

        /// <summary>
        /// Same call as ZoomInTimeBoxItem; the direction comes only from nTimeScaleMode.
        /// </summary>
        public void ZoomOutTimeBoxItem(int nTimeScaleMode, SYSTEM_TIME curTime)
        {
            m_timeLineControlTitle.SetItemTimeScaleMode(nTimeScaleMode, curTime);
        }

        /// <summary>
        /// Same steps as ZoomInGraphItem; whether the scale grows or shrinks depends only on
        /// nTimeScaleMode. A selected row is needed, as in the zoom-in case.
        /// </summary>
        public void ZoomOutGraphItem(int nTimeScaleMode, SYSTEM_TIME curTime)
        {
            TimeLineControl tlc = GetTimeLineControl(m_nCurSelItemRow);
            tlc.SetItemTimeScaleMode(nTimeScaleMode, curTime);

            SYSTEM_TIME StartUnitTime = tlc.GetCurStartUnitTime();
            SYSTEM_TIME EndUnitTime = tlc.GetCurEndUnitTime();

            for (int i = 0; i < m_nCamCnt; i++)
            {
                if (m_nCurSelItemRow == i)
                {
                    continue;
                }

                tlc = GetTimeLineControl(i);
                tlc.SetCurStartUnitTime(StartUnitTime);
                tlc.SetCurEndUnitTime(EndUnitTime);
                tlc.SetItemTimeScaleMode(nTimeScaleMode, curTime);
            }
        }

        /// <summary>
        /// Shifts every row's timeline left by calling MoveLeft on each of the first m_nCamCnt
        /// rows.
        /// </summary>
        public void ContentItemTimeMoveLeft()
        {
            TimeLineControl tlc = null;
            for (int i = 0; i < m_nCamCnt; i++)
            {
                tlc = GetTimeLineControl(i);
                tlc.MoveLeft();
            }
        }

        /// <summary>
        /// Shifts every row's timeline right, row by row, like ContentItemTimeMoveLeft.
        /// </summary>
        public void ContentItemTimeMoveRight()
        {
            TimeLineControl tlc = null;
            for (int i = 0; i < m_nCamCnt; i++)
            {
                tlc = GetTimeLineControl(i);
                tlc.MoveRight();
            }
        }

        /// <summary>
        /// Walks the timeline list itself rather than m_nCamCnt, setting the time on each control
        /// and then redrawing it.
        /// </summary>
        public void GotoAllTimeLine(SYSTEM_TIME gotoTime)
        {
            foreach (TimeLineControl tlc in m_timeLineControlArrayList)
            {
                tlc.SetCurTime(gotoTime);
                tlc.ReDrawControl();
            }
        }

        public int GetCurTotalContentItemCnt()
        {
            return m_nCurTotalItemCnt;
        }

        /// <summary>
        /// Returns the stored column widths and the live splitter distances in the same order that
        /// SetCurContentboxSize takes them.
        /// </summary>
        public void GetCurTitleboxSize(ref int camNameBoxWidth, ref int recStartTimeBoxWidth, ref int recEndTimeBoxWidth,
                                       ref int timeLineControlBoxWidth, ref int spCamInfoDistance,
                                       ref int spCamRecInfoDistance, ref int spRecTimeInfoDistance)
        {
            camNameBoxWidth = m_nCamNameBoxWidth;
            recStartTimeBoxWidth = m_nRecStartTimeBoxWidth;
            recEndTimeBoxWidth = m_nRecEndTimeBoxWidth;
            timeLineControlBoxWidth = m_nTimeLineControlBoxWidth;
            spCamInfoDistance = spCamInfo.SplitterDistance;
            spCamRecInfoDistance = spCamRecInfo.SplitterDistance;
            spRecTimeInfoDistance = spRecTimeInfo.SplitterDistance;
        }

        public void SetCurContentboxSize(int camNameBoxWidth, int recStartTimeBoxWidth, int recEndTimeBoxWidth,
                                         int timeLineControlBoxWidth, int spCamInfoDistance,
                                         int spCamRecInfoDistance, int spRecTimeInfoDistance)
        {
            // New widths only affect cells created after this call; existing rows keep their sizes
            // until they are rebuilt.
            m_nCamNameBoxWidth = camNameBoxWidth;
            m_nRecStartTimeBoxWidth = recStartTimeBoxWidth;
            m_nRecEndTimeBoxWidth = recEndTimeBoxWidth;
            m_nTimeLineControlBoxWidth = timeLineControlBoxWidth;

            // The distance is kept only strictly between the two minimums; otherwise it is clamped
            // one pixel inside. With width 268, Panel1MinSize 30 and Panel2MinSize 62, 300 becomes
            // 205 and 10 becomes 31.
            if (spCamInfo.Panel1MinSize < spCamInfoDistance && spCamInfoDistance < spCamInfo.Width - spCamInfo.Panel2MinSize)
            {
                spCamInfo.SplitterDistance = spCamInfoDistance;
            }
            else if (spCamInfoDistance <= spCamInfo.Panel1MinSize)
            {
                spCamInfo.SplitterDistance = spCamInfo.Panel1MinSize + 1;
            }
            else if (spCamInfoDistance >= spCamInfo.Width - spCamInfo.Panel2MinSize)
            {
                spCamInfo.SplitterDistance = spCamInfo.Width - spCamInfo.Panel2MinSize - 1;
            }

            // At the size set in InitializeComponent (width 729, minimums 94 and 30), distances
            // from 95 to 698 are kept; anything lower becomes 95 and anything higher becomes 698.
            if (spCamRecInfo.Panel1MinSize < spCamRecInfoDistance && spCamRecInfoDistance < spCamRecInfo.Width - spCamRecInfo.Panel2MinSize)
            {
                spCamRecInfo.SplitterDistance = spCamRecInfoDistance;
            }
            else if (spCamRecInfoDistance <= spCamRecInfo.Panel1MinSize)
            {
                spCamRecInfo.SplitterDistance = spCamRecInfo.Panel1MinSize + 1;
            }
            else if (spCamRecInfoDistance >= spCamRecInfo.Width - spCamRecInfo.Panel2MinSize)
            {
                spCamRecInfo.SplitterDistance = spCamRecInfo.Width - spCamRecInfo.Panel2MinSize - 1;
            }

            // At width 114 with both minimums at 30, distances from 31 to 83 are kept, and the two
            // ends clamp to 31 and 83.
            if (spRecTimeInfo.Panel1MinSize < spRecTimeInfoDistance && spRecTimeInfoDistance < spRecTimeInfo.Width - spRecTimeInfo.Panel2MinSize)
            {
                spRecTimeInfo.SplitterDistance = spRecTimeInfoDistance;
            }
            else if (spRecTimeInfoDistance <= spRecTimeInfo.Panel1MinSize)
            {
                spRecTimeInfo.SplitterDistance = spRecTimeInfo.Panel1MinSize + 1;
            }
            else if (spRecTimeInfoDistance >= spRecTimeInfo.Width - spRecTimeInfo.Panel2MinSize)
            {
                spRecTimeInfo.SplitterDistance = spRecTimeInfo.Width - spRecTimeInfo.Panel2MinSize - 1;
            }
        }

        /// <summary>
        /// categorySearchFilter must not be longer than 16 (CATEGORYSEARCH_CNT), or the copy runs
        /// past the array.
        /// </summary>
        public void SetCategorySearchInfo(bool[] categorySearchFilter)
        {
            for (int i = 0; i < categorySearchFilter.Length; ++i)
            {
                m_bCategorySearchFilter[i] = categorySearchFilter[i];
            }
        }

        /// <summary>
        /// Redraws every timeline in the list, whether or not its row is visible.
        /// </summary>
        public void RedrawContentItem()
        {
            for (int i = 0; i < m_timeLineControlArrayList.Count; i++)
            {
                TimeLineControl tlc = (TimeLineControl)m_timeLineControlArrayList[i];
                tlc.ReDrawControl();
            }
        }

        /// <summary>
        /// MouseMove is removed before it is added, so repeated presses never attach the handler
        /// twice.
        /// </summary>
        public void Item_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The press point is saved so that Item_MouseMove can ignore a move event that
                // does not change the position.
                m_bMousePressed = true;

                m_nXOnMouseDown = e.X;
                m_nYOnMouseDown = e.Y;

                ((Label)sender).MouseMove -= new MouseEventHandler(Item_MouseMove);
                ((Label)sender).MouseMove += new MouseEventHandler(Item_MouseMove);
            }
        }

        /// <summary>
        /// A move to the press point itself does not count as a drag. Any real move detaches the
        /// handler, so one press starts at most one drag.
        /// </summary>
        public void Item_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.X == m_nXOnMouseDown && e.Y == m_nYOnMouseDown)
            {
                return;
            }

            ((Label)sender).MouseMove -= new MouseEventHandler(Item_MouseMove);

            if (m_bMousePressed == true && e.Button == MouseButtons.Left)
            {
                Label tmpLabel = (Label)sender;

                // The request is addressed to the main handler. Its Uuid comes from the Tag of the
                // dragged label, so any of the three label columns drags the same row.
                RequestObj obj = new RequestObj();
                obj.m_DestMan = MAN_TYPE.MAN_TYPE_MAIN;
                MediaReq mediaReuqestObj = new MediaReq();
                mediaReuqestObj.Uuid = Guid.Parse(tmpLabel.Tag.ToString());

                // In file mode the request carries only the Uuid; parent and stream type are set
                // only for recorder playback.
                if (m_bSECFileMode == false)
                {
                    mediaReuqestObj.ParentUuid = DataCenter.GetInstance().GetParentUuid(mediaReuqestObj.Uuid);
                    mediaReuqestObj.m_nStreamType = STREAM_TYPE.STREAM_PLAYBACK;
                }

                TimeLineControl tlc;
                SYSTEM_TIME startRecTime = SYSTEM_TIME.Now;
                SYSTEM_TIME endRecTime = SYSTEM_TIME.Now;
                // The row's recording range comes from the timeline with the same Tag. If none is
                // found, the start stays at the current time.
                for (int j = 0; j < GetCurTotalContentItemCnt(); j++)
                {
                    tlc = GetTimeLineControl(j);

                    if (tlc != null)
                    {
                        if (tmpLabel.Tag.ToString() == tlc.Tag.ToString())
                        {
                            tlc.GetRecTimeRange(ref startRecTime, ref endRecTime);
                            break;
                        }
                    }
                }

                // bDST is set from the recorder's time zone. A start inside the last hour before
                // daylight saving ends is forced to DST, because that clock hour occurs twice.
                if (m_bSECFileMode == false)
                {
                    Recorder recObj = DataCenter.GetInstance().GetParentChannel(mediaReuqestObj.Uuid) as Recorder;

                    // With no recorder found, bDST keeps whatever the timeline returned.
                    if (null != recObj) startRecTime.bDST = recObj.m_TimeZone.IsDaylightSavingTime(startRecTime.ToDateTime()) ? (byte)1 : (byte)0;

                    SYSTEM_TIME dSTEndTime = TimeLineCommonFuction.GetDaylightSavingEndTime(mediaReuqestObj.Uuid, startRecTime.wYear);
                    // Example: if daylight saving ends at 03:00, the window runs from 02:00 to
                    // 03:00 inclusive, so a start at 02:30 gets bDST 1.
                    SYSTEM_TIME dstMinusOneHour = dSTEndTime.AddSeconds(-1 * 60 * 60);

                    if (dstMinusOneHour.ToDateTime() <= startRecTime.ToDateTime() &&
                        dSTEndTime.ToDateTime() >= startRecTime.ToDateTime())
                    {
                        startRecTime.bDST = 1;
                    }
                }

                // Only the start time is filled in; the request carries one time entry.
                MediaReq.TimeInfo timeInfo = new MediaReq.TimeInfo();
                timeInfo.m_tStart = startRecTime;

                mediaReuqestObj.m_lstTime = new List<MediaReq.TimeInfo> { timeInfo };

                obj.m_lstData.Add(mediaReuqestObj);
                obj.m_nCommand = REQ_TYPE.REQ_TYPE_BLOCK_DRAG_MOVE;

                // DoDragDrop blocks until the drop ends. In file mode an accepted drop is also
                // sent to the list for screen 1.
                DragDropEffects iret = DoDragDrop(obj, DragDropEffects.Copy);
                if (iret != 0 && m_bSECFileMode == true)
                {
                    obj.m_nScreenID = 1;
                    m_parentList.Response(obj);
                }
            }

            // Cleared whether or not a drag ran, so the next drag needs a new press.
            m_bMousePressed = false;
        }
        /// <summary>
        /// Detaching the move handler on release stops hovering after the press from starting a
        /// drag.
        /// </summary>
        public void Item_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                m_bMousePressed = false;
                ((Label)sender).MouseMove -= new MouseEventHandler(Item_MouseMove);
            }
        }

        /// <summary>
        /// Every row whose Tag is a Camera is renamed. Mode 0 shows Name, mode 1 shows Name2, and
        /// any other value shows the Guid text.
        /// </summary>
        public void UpdateCameraName(uint bViewCameraNameOfDevice)
        {
            for (int i = 0; i < m_camNameBoxArrayList.Count; ++i)
            {
                TimeLineLabel camNameBox = (TimeLineLabel)m_camNameBoxArrayList[i];

                // Rows whose Guid is not a known channel, or whose channel is not a Camera, keep
                // their current text.
                BaseUnit bu = DataCenter.GetInstance().GetChannel(Guid.Parse(camNameBox.Tag.ToString()));
                if (bu != null && bu is Camera)
                {
                    string strIP = "";
                    ushort usPort = 0;

                    (bu as Camera).NetInfo.GetAddress(ADDRESS_TYPE.ADDRESS_TYPE_NET, out strIP, out usPort);

                    if (bViewCameraNameOfDevice == 0)
                    {
                        // Example: a camera named Lobby on port 80 shows "Lobby(" followed by the
                        // NetInfo address, ":80" and ")".
                        camNameBox.Text = string.Format("{0}({1}:{2})", bu.Name, strIP, usPort);
                    }
                    else if (bViewCameraNameOfDevice == 1)
                    {
                        camNameBox.Text = string.Format("{0}({1}:{2})", (bu as Camera).Name2, strIP, usPort);
                    }
                    else
                    {
                        camNameBox.Text = camNameBox.Tag.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Read only when rows are created, so rows already built keep their old date format.
        /// </summary>
        public void SetDateFormat(DATE_FORMAT_TYPE nDateTimeFormat)
        {
            m_nDateFormat = nDateTimeFormat;
        }

        public void SetTimeFormat(TIME_FORMAT_TYPE nTimeFormat)
        {
            m_nTimeFormat = nTimeFormat;
        }

        /// <summary>
        /// An index at or beyond the row count leaves the ref arguments untouched.
        /// </summary>
        public void GetItemInfo(int nIndex, ref string strName, ref string startRecTime, ref string endRecTime, ref Guid nUID)
        {
            // The guard checks only the upper bound, so nIndex must not be negative.
            if(m_camNameBoxArrayList.Count > nIndex)
            {
                strName = ((TimeLineLabel)m_camNameBoxArrayList[nIndex]).Text;
                startRecTime = ((TimeLineLabel)m_recStartTimeBoxArrayList[nIndex]).Text;
                endRecTime = ((TimeLineLabel)m_recEndTimeBoxArrayList[nIndex]).Text;
                nUID = Guid.Parse(((TimeLineLabel)m_camNameBoxArrayList[nIndex]).Tag.ToString());
            }
        }

        /// <summary>
        /// backupCap is never assigned here.
        /// </summary>
        public void GetItemInfo(int nIndex, ref string strName, ref string startRecTime, ref string endRecTime, ref Guid nUID, ref bool backupCap)
        {
            if (m_camNameBoxArrayList.Count > nIndex)
            {
                strName = ((TimeLineLabel)m_camNameBoxArrayList[nIndex]).Text;
                startRecTime = ((TimeLineLabel)m_recStartTimeBoxArrayList[nIndex]).Text;
                endRecTime = ((TimeLineLabel)m_recEndTimeBoxArrayList[nIndex]).Text;
                nUID = Guid.Parse(((TimeLineLabel)m_camNameBoxArrayList[nIndex]).Tag.ToString());
            }
        }

        #region WindowsFormsDisposer
        /// <summary>
        /// Title label handlers are removed only when those labels exist. The container, load,
        /// paint, layout and resize handlers attached in InitializeComponent are removed whenever
        /// disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                if (m_camNameBoxTitle != null)
                {
                    m_camNameBoxTitle.Click -= new EventHandler(CamNameTitle_Click);
                }

                if (m_recStartTimeBoxTitle != null)
                {
                    m_recStartTimeBoxTitle.Click -= new EventHandler(StartTimeTitle_Click);
                }

                if (m_recEndTimeBoxTitle != null)
                {
                    m_recEndTimeBoxTitle.Click -= new EventHandler(EndTimeTitle_Click);
                }

                spCamRecInfo.Panel2.Resize -= new EventHandler(spCamRecInfo_Panel2_Resize);
                spCamRecInfo.SplitterMoved -= new SplitterEventHandler(spCamRecInfo_SplitterMoved);
                spCamInfo.SplitterMoved -= new SplitterEventHandler(spCamInfo_SplitterMoved);
                spRecTimeInfo.SplitterMoved -= new SplitterEventHandler(spRecTimeInfo_SplitterMoved);
                Load -= new EventHandler(TimeLineInfoItem_Load);
                Paint -= new PaintEventHandler(TimeLineInfoItem_Paint);
                Layout -= new LayoutEventHandler(TimeLineInfoItem_Layout);
                Resize -= new EventHandler(TimeLineInfoItem_Resize);

            }

            base.Dispose(disposing);
        }
        #endregion WindowsFormsDisposer

        #region Component Designer generated code

        private IContainer components;
        /// <summary>
        /// Outer split: its Panel1 holds spCamInfo, and its Panel2 holds the timeline column.
        /// </summary>
        private SplitContainer spCamRecInfo;
        /// <summary>
        /// Splits the name column from spRecTimeInfo, which sits in its Panel2.
        /// </summary>
        private SplitContainer spCamInfo;
        /// <summary>
        /// Splits the start-time column from the end-time column.
        /// </summary>
        private SplitContainer spRecTimeInfo;

        /// <summary>
        /// Builds the three nested containers with their minimum sizes and splitter distances, and
        /// wires the splitter, panel resize, load, paint, layout and resize handlers that the rest
        /// of the class relies on.
        /// </summary>
        private void InitializeComponent()
        {
            this.spCamRecInfo = new SplitContainer();
            this.spCamInfo = new SplitContainer();
            this.spRecTimeInfo = new SplitContainer();
            this.spCamRecInfo.Panel1.SuspendLayout();
            this.spCamRecInfo.SuspendLayout();
            this.spCamInfo.Panel2.SuspendLayout();
            this.spCamInfo.SuspendLayout();
            this.spRecTimeInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // spCamRecInfo
            // 
            this.spCamRecInfo.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.spCamRecInfo.BackColor = Color.FromArgb(42, 42, 42);
            this.spCamRecInfo.Location = new Point(0, 0);
            this.spCamRecInfo.Margin = new Padding(0);
            this.spCamRecInfo.Name = "spCamRecInfo";
            this.spCamRecInfo.Panel1.Controls.Add(this.spCamInfo);
            this.spCamRecInfo.Panel1MinSize = 94;
            this.spCamRecInfo.Panel2.BackColor = Color.FromArgb(68, 68, 68);
            this.spCamRecInfo.Panel2.Resize += new EventHandler(this.spCamRecInfo_Panel2_Resize);
            this.spCamRecInfo.Panel2MinSize = 30;
            this.spCamRecInfo.Size = new Size(729, 50);
            this.spCamRecInfo.SplitterDistance = 268;
            this.spCamRecInfo.SplitterWidth = 1;
            this.spCamRecInfo.TabIndex = 0;
            this.spCamRecInfo.SplitterMoved += new SplitterEventHandler(this.spCamRecInfo_SplitterMoved);
            // 
            // spCamInfo
            // 
            this.spCamInfo.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.spCamInfo.BackColor = Color.FromArgb(42, 42, 42);
            this.spCamInfo.Location = new Point(0, 0);
            this.spCamInfo.Margin = new Padding(0);
            this.spCamInfo.Name = "spCamInfo";
            this.spCamInfo.Panel1.BackColor = Color.FromArgb(68, 68, 68);
            this.spCamInfo.Panel1MinSize = 30;
            this.spCamInfo.Panel2MinSize = 62;
            this.spCamInfo.Panel2.Controls.Add(this.spRecTimeInfo);
            this.spCamInfo.Size = new Size(268, 50);
            this.spCamInfo.SplitterDistance = 153;
            this.spCamInfo.SplitterWidth = 1;
            this.spCamInfo.TabIndex = 0;
            this.spCamInfo.SplitterMoved += new SplitterEventHandler(this.spCamInfo_SplitterMoved);
            // 
            // spRecTimeInfo
            // 
            this.spRecTimeInfo.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.spRecTimeInfo.BackColor = Color.FromArgb(42, 42, 42);
            this.spRecTimeInfo.Location = new Point(0, 0);
            this.spRecTimeInfo.Margin = new Padding(0);
            this.spRecTimeInfo.Name = "spRecTimeInfo";
            this.spRecTimeInfo.Panel1.BackColor = Color.FromArgb(68, 68, 68);
            this.spRecTimeInfo.Panel1MinSize = 30;
            this.spRecTimeInfo.Panel2.BackColor = Color.FromArgb(68, 68, 68);
            this.spRecTimeInfo.Panel2MinSize = 30;
            this.spRecTimeInfo.Size = new Size(114, 50);
            this.spRecTimeInfo.SplitterDistance = 59;
            this.spRecTimeInfo.SplitterWidth = 1;
            this.spRecTimeInfo.TabIndex = 0;
            this.spRecTimeInfo.SplitterMoved += new SplitterEventHandler(this.spRecTimeInfo_SplitterMoved);
            // 
            // TimeLineInfoItem
            // 
            this.BackColor = Color.FromArgb(42, 42, 42);
            this.Controls.Add(this.spCamRecInfo);
            this.Margin = new Padding(0);
            this.Name = "TimeLineInfoItem";
            this.Size = new Size(729, 50);
            this.Load += new EventHandler(this.TimeLineInfoItem_Load);
            this.Paint += new PaintEventHandler(this.TimeLineInfoItem_Paint);
            this.Layout += new LayoutEventHandler(this.TimeLineInfoItem_Layout);
            this.Resize += new EventHandler(this.TimeLineInfoItem_Resize);
            this.spCamRecInfo.Panel1.ResumeLayout(false);
            this.spCamRecInfo.ResumeLayout(false);
            this.spCamInfo.Panel2.ResumeLayout(false);
            this.spCamInfo.ResumeLayout(false);
            this.spRecTimeInfo.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
