/*
 * A WinForms user control that shows recordings per camera as a timeline list. It has two
 * TimeLineInfoItem children: a title row in TitlePanel and one content item in ContentPanel that
 * holds every camera row. Callers set it up with Init and InitTimeLineList, then pass search
 * results through SetTimeLineList or AddTimeLineItem. Those count the cameras that have
 * recordings, lay out 20 px rows and show a vertical scrollbar once there are more than five rows.
 * Most other public methods forward to the title or content item, and ContentPanel painting draws
 * a grid whose column lines follow the splitter positions the two items share. Three setters
 * re-run themselves on the UI thread when called from another thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CommonLib;
using CommonLib.Control;

namespace CommonCustomControlLib
{
    /// <summary>
    /// Owns the two TimeLineInfoItem children and keeps their column geometry, time scale,
    /// date/time formats and category filter in step. The content item is created lazily and may be
    /// null until Init or InitTimeLineList has run.
    /// </summary>
    public class TimeLineList : UserControl
    {
        /// <summary>
        /// Serves both as the scrollbar width and as the amount the title row is narrowed by, so
        /// the title columns line up with the content rows beside the scrollbar. The designer gives
        /// the scrollbar the same 12 px minimum width.
        /// </summary>
        private const int SCROLL_MARGIN = 12;
        /// <summary>
        /// Fixes the length of the category filter array. SetCategorySearchInfo copies into it
        /// element by element, so a longer input array would run past its end.
        /// </summary>
        private const int CATEGORYSEARCH_CNT = 16;		/// <PRINEREX-특별이벤트 검색에 사용되는 카테고리 수>

        /// <summary>
        /// Every content row is this tall. The paint handler uses the same value for its horizontal
        /// grid spacing, so the drawn grid matches the rows laid out by SetContentLayOut.
        /// </summary>
        private const int CONTENT_ITEM_HEIGHT = 20;		/// <PRINEREX-컨텐츠 아이템 높이>
        private const int TITLE_ITEM_HEIGHT = 23;		/// <PRINEREX-타이틀 아이템 높이>
        /// <summary>
        /// No shown code assigns this field, so SelectListItem acts only when something else has
        /// set it.
        /// </summary>
        private CustomForm m_parentPanel = null;        /// <PRINEREX-타임라인을 포함하는 윈도우 객체>
        private TimeLineInfoItem m_titleItem = null;    /// <PRINEREX-타이틀 객체>
        private TimeLineInfoItem m_contentItem = null;  /// <PRINEREX-컨텐츠 아이템 객체>
        /// <summary>
        /// This single array instance is handed to the content item both in InitTimeLineList and in
        /// SetCategorySearchInfo.
        /// </summary>
        bool[] m_bCategorySearchFilter = new bool[CATEGORYSEARCH_CNT];  /// <PRINEREX-특별 이벤트 검색에 필터 등록>

        /// <summary>
        /// Kept between 0 and 7 by the zoom methods. The constructor and InitTimeLineList reset it
        /// to 0, and the same value is passed to both children on every zoom step.
        /// </summary>
        private int m_nTimeScaleMode; /// <PRINEREX-0:1분, 1:5분, 2:10분, 3:20분, 4:1시간, 5:12시간, 6: 1일, 최근검색결과, : 2014.04.05>

        private DATE_FORMAT_TYPE m_nDateFormat = DATE_FORMAT_TYPE.TYPE1;
        private TIME_FORMAT_TYPE m_nTimeFormat = TIME_FORMAT_TYPE.TYPE1;

        /// <summary>
        /// Taken from the height of the first content row in SetTimeLineScroll. It stays 0 until
        /// then, and the scroll handler ignores scrolling while it is 0.
        /// </summary>
        private int m_nUnitHeight;  /// <PRINEREX-Item 높이> 

        /// <summary>
        /// Matches the signature of the four-argument SetTimeLineList, so that overload can marshal
        /// itself to the UI thread through Invoke.
        /// </summary>
        private delegate void DeleSetTimeLineList(SearchTime searchTimeInfo, int nListWidth, int nListHeight, string secFileName);

        /// <summary>
        /// ContentPanel is only created inside InitializeComponent, so the Paint handler can only
        /// be attached after that call. Dispose later detaches it.
        /// </summary>
        public TimeLineList()
        {
            m_nTimeScaleMode = 0;
            InitializeComponent();
            ContentPanel.Paint += new PaintEventHandler(ContentPanel_Paint);
        }

        /// <PRINEREX- 컨트롤을 초기화한다.
        /// * @param nCamCnt 카메라 갯수
        /// * @param nListWidth 컨트롤 넓이
        /// * @param nListHeight 컨트롤 높이
        /// >
        public void Init(int nCamCnt, int nListWidth, int nListHeight)
        {
            // Both children are reused if they already exist, so calling Init again just
            // re-applies title mode, sizes and geometry to the same instances.
            if (m_titleItem == null)
            {
                m_titleItem = new TimeLineInfoItem();
            }
            
            m_titleItem.SetParentList(this);
            m_titleItem.SetTitleMode();
            m_titleItem.Location = new Point(0, 0);

            // 스크롤바의 width만큼 전체 width에서 빼줌

            if (nCamCnt > 6)
            {
                // With more than six cameras the title is narrowed by the scrollbar width.
                // Whichever branch runs, the scrollbar ends up hidden and its value set to 0 by
                // the lines that follow. The branch only chooses the title width.
                m_titleItem.Width = nListWidth - SCROLL_MARGIN;
                TimeLineList_vScrollBar.Show();
                TimeLineList_vScrollBar.Value = 0;

            }
            else
            {
                m_titleItem.Width = nListWidth;
                TimeLineList_vScrollBar.Hide();
                TimeLineList_vScrollBar.Value = 0;
            }

            // 스크롤바 임시 비활성
            TimeLineList_vScrollBar.Hide(); ;
            // The title control is set to 25 px high, while its internal layout uses the 23 px
            // title constant. TitlePanel itself is 23 px high in the designer.
            m_titleItem.Height = 25;
            m_titleItem.SetTitleLayOut(TITLE_ITEM_HEIGHT);
            m_titleItem.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            TitlePanel.Controls.Add(m_titleItem);
            TitlePanel.BackColor = Color.FromArgb(42, 42, 42);


            // Init gives the content item its parent, width and geometry but never adds it to
            // ContentPanel. Only InitTimeLineList does that, so rows appear only after
            // InitTimeLineList has run.
            if (m_contentItem == null)
            {
                 m_contentItem = new TimeLineInfoItem();

            }
            m_contentItem.SetParentList(this);
            m_contentItem.Location = new Point(0, 0);
            m_contentItem.Width = nListWidth;
            m_contentItem.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            int startX = 0;
            int startY = 0;
            int startWidth = 0;
            int startHeight = 0;
            int endX = 0;
            int endY = 0;
            int endWidth = 0;
            // The start and end box positions measured on the title are copied into the content
            // item so the content columns begin at the same x offsets as the title columns above
            // them.
            m_titleItem.GetCurTitleboxSize(ref startX, ref startY, ref startWidth, ref startHeight, ref endX, ref endY, ref endWidth);
            m_contentItem.SetCurContentboxSize(startX, startY, startWidth, startHeight, endX, endY, endWidth);

        }

        /// <summary>
        /// Null-tolerant forwarding, so it can be called before Init without effect. Each child
        /// refreshes its own text.
        /// </summary>
        public void Init_Language()
        {
			if (m_titleItem != null)
			{
				m_titleItem.Init_Language();
			}
			if (m_contentItem != null)
			{
				m_contentItem.Init_Language();
			}
        }

        /// <summary>
        /// Counts the entries of m_lstCamUuid that match at least one recording's m_CamUuid. For
        /// example, with cameras [A, B, C] and recordings for A, A and C, the result is 2. A camera
        /// listed twice in m_lstCamUuid is counted twice. An empty list gives 0. The cost is
        /// cameras times recordings.
        /// </summary>
        private int FindCamCnt(SearchTime searchTimeInfo)
        {
            bool bFind = false;
            int nFindCnt = 0;                
            for (int i = 0; i < searchTimeInfo.m_lstCamUuid.Count; i++)
            {
                bFind = false;
                for (int j = 0; j < searchTimeInfo.m_lstRecData.Count; j++)
                {
                    if (searchTimeInfo.m_lstCamUuid[i] == searchTimeInfo.m_lstRecData[j].m_CamUuid)
                    {
                        bFind = true;
                        break;
                    }
                }

                if (bFind)
                {
                    nFindCnt = nFindCnt + 1;
                }
            }

            return nFindCnt;
        }


        /// <PRINEREX-타임라인 목록을 설정합니다.
        /// * @param searchTimeInfo 타임라인 목록 데이터
        /// * @param nListWidth 컨트롤 너비
        /// * @param nListHeight 컨트롤 높이
        /// * @param secFileName 세컨드 파일명
        /// >
        public void SetTimeLineList(SearchTime searchTimeInfo, int nListWidth, int nListHeight, string secFileName)
        {
            // Called off the UI thread, the method re-invokes itself synchronously through Invoke
            // with the same four arguments and returns. The rest then runs only on the UI thread.
            if (TimeLineList_vScrollBar.InvokeRequired)
            {
                DeleSetTimeLineList deleSetTimeLineList = new DeleSetTimeLineList(SetTimeLineList);
                this.Invoke(deleSetTimeLineList, new object[] { searchTimeInfo, nListWidth, nListHeight, secFileName});
                return;
            }

            int nFindCnt = 0;
            // The found count is both the fallback for the scrollbar decision and the row count
            // given to SetContentLayOut.
            nFindCnt = FindCamCnt(searchTimeInfo);

            int nCnt = 0;
            if (m_contentItem != null)
            {
                // This overload takes the existing row count unchanged and uses the found count
                // only when the list is empty. With 3 existing rows and 4 found cameras, nCnt is 3
                // and the scrollbar is not shown here. The check after the layout still decides
                // using the final count.
                nCnt = m_contentItem.GetCurTotalContentItemCnt();

                if (nCnt == 0)
                {
                    nCnt = nFindCnt;
                }
            }
            else
            {
                nCnt = nFindCnt;
            }
                     
            // 세로 스트롤바 표시
            if (nCnt > 5)
            {
                // Only this overload narrows the title by the scrollbar width when more than five
                // rows are expected.
                m_titleItem.Width = nListWidth - SCROLL_MARGIN;
                if (!TimeLineList_vScrollBar.Visible)
                {
                    TimeLineList_vScrollBar.Show();
                }
            }

            if (m_contentItem != null)
            {
                if (!m_contentItem.Visible)
                {
                    m_contentItem.Show();
                }
                // This overload passes the caller's width and the secFileName on to the layout.
                m_contentItem.SetContentLayOut(searchTimeInfo,nFindCnt, nListWidth, CONTENT_ITEM_HEIGHT, secFileName);

            }

            // The scrollbar position is reset before the row count after the new layout is
            // checked.
            TimeLineList_vScrollBar.Value = 0;
            if (m_contentItem != null && m_contentItem.GetCurTotalContentItemCnt() > 5)
            {
                if (!TimeLineList_vScrollBar.Visible)
                {
                    TimeLineList_vScrollBar.Show();
                }
                // The scroll range is rebuilt only once the layout is finished, because
                // SetTimeLineScroll reads the final row count and the first row's height.
                SetTimeLineScroll();
            }
        }

        /// <summary>
        /// Exposes the 20 px row constant to callers as an unsigned value.
        /// </summary>
        public uint GetContentItemHeight()
        {
            return CONTENT_ITEM_HEIGHT;
        }

        private delegate void InitTimeLineListDelegate();
        public void InitTimeLineList()
        {
            // Uses the same UI-thread marshalling as the SetTimeLineList overloads, but checks
            // InvokeRequired on TitlePanel.
            if (TitlePanel.InvokeRequired)
            {
                InitTimeLineListDelegate initTimeLineListDelgegate = new InitTimeLineListDelegate(InitTimeLineList);
                this.Invoke(initTimeLineListDelgegate);
                return;
            }

            // Resets the list for a new search. It widens the title back to the full control
            // width, resets the title time boxes and returns the zoom level to its first step.
            int nWidth = this.Width;
            int nHeight = this.Height;
            m_titleItem.Width = nWidth;
            TimeLineList_vScrollBar.Hide();
            m_titleItem.IntiTitleTime(TITLE_ITEM_HEIGHT);
            // 스크롤(줌) 배율 초기 1 : 2014.04.09
            m_nTimeScaleMode = 0;

            int nstartX = 0;
            int nstartY = 0;
            int nstartWidth = 0;
            int nstartHeight = 0;
            int nendX = 0;
            int nendY = 0;
            int nendWidth = 0;
            // Title geometry is read before the content item is configured, so the content columns
            // match the freshly reset title.
            m_titleItem.GetCurTitleboxSize(ref nstartX, ref nstartY, ref nstartWidth, ref nstartHeight, ref nendX, ref nendY, ref nendWidth);
            if (m_contentItem == null)
            {
                m_contentItem = new TimeLineInfoItem();
            }
            m_contentItem.SetParentList(this);
            // Formats and the category filter stored earlier by the setters are applied here, so
            // they reach a content item that did not exist when they were set.
            m_contentItem.SetDateFormat(m_nDateFormat);
            m_contentItem.SetTimeFormat(m_nTimeFormat);

            m_contentItem.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_contentItem.Location = new Point(0, 0);
            m_contentItem.SetCategorySearchInfo(m_bCategorySearchFilter);
            m_contentItem.Width = nWidth;
            m_contentItem.SetCurContentboxSize(nstartX, nstartY, nstartWidth, nstartHeight, nendX, nendY, nendWidth);

            // The content item is added to ContentPanel and then hidden. The SetTimeLineList
            // overloads show it again when data arrives. ClearTimeLineList removes it, and calling
            // this again re-adds the same instance.
            ContentPanel.Controls.Add(m_contentItem);
            m_contentItem.Hide();
            TimeLineList_vScrollBar.Hide();
            ContentPanel.Invalidate();            
        }

        private delegate void SetTimeListDelegate(SearchTime searchTimeInfo);
        /// <summary>
        /// Appends a search result to the rows already present. It uses the content item's current
        /// width and passes no second file name.
        /// </summary>
        public void SetTimeLineList(SearchTime searchTimeInfo)
        {
            if (TitlePanel.InvokeRequired)
            {
                SetTimeListDelegate setTimeListDelegate = new SetTimeListDelegate(SetTimeLineList);
                this.Invoke(setTimeListDelegate, new object[] { searchTimeInfo });
                return;
            }

            int nFindCnt = 0;
            nFindCnt = FindCamCnt(searchTimeInfo);

            int nCnt = 0;
            if (m_contentItem != null)
            {
                nCnt = m_contentItem.GetCurTotalContentItemCnt();

                if (nCnt == 0)
                {
                    nCnt = nFindCnt;
                }
                else 
                {
                    // Unlike the other overload, this one adds the found cameras to the existing
                    // rows. For example, 3 existing rows plus 4 found cameras gives 7, which is
                    // more than 5, so the scrollbar is shown before the layout.
                    nCnt = nCnt + nFindCnt;
                } 
            }
            else
            {
                nCnt = nFindCnt;
            }

            // 세로 스트롤바 표시
            if (nCnt > 5)
            {
                if (!TimeLineList_vScrollBar.Visible)
                {
                    TimeLineList_vScrollBar.Show();
                }
            }

            if (m_contentItem != null)
            {
                if(!m_contentItem.Visible)
                {
                    m_contentItem.Show();
                }
                // The content item's own width is passed rather than the control width, so the
                // existing column layout is kept.
                m_contentItem.SetContentLayOut(searchTimeInfo,nFindCnt, m_contentItem.Width, CONTENT_ITEM_HEIGHT);
            }


            TimeLineList_vScrollBar.Value = 0;
            if (m_contentItem != null && m_contentItem.GetCurTotalContentItemCnt() > 5)
            {
                if (!TimeLineList_vScrollBar.Visible)
                {
                    TimeLineList_vScrollBar.Show();
                }
                SetTimeLineScroll(); 
            }

        }

        /// <PRINEREX-타임라인 목록을 삭제합니다.>
        public void ClearTimeLineList()
        {
            // The content item is cleared and detached but the field keeps the instance. The row
            // count then comes from the cleared item, and InitTimeLineList can re-add it.
            if (m_contentItem != null)
            {
                TimeLineList_vScrollBar.Hide();
                m_contentItem.ClearContentItem();
                ContentPanel.Controls.Remove(m_contentItem);
            }
        }

        /// <PRINEREX-타임라인에서 카메라 아이템을 특정목록을 삭제합니다.>
        public void RemoveContentLayOut(List<Guid> RemoveCamUIDList)
        {
            if (m_contentItem != null)
            {
                // The content item removes the rows of the given camera ids and re-lays the rest
                // out at the control's width. Invalidate then redraws the grid lines.
                m_contentItem.RemoveContentLayOut(RemoveCamUIDList, Width, CONTENT_ITEM_HEIGHT);
                ContentPanel.Invalidate();
            }
        }

        /// <summary>
        /// Copies the seven splitter values from the title to the content item when bTiltle is
        /// true, otherwise from the content item to the title. Both items' move flags are turned
        /// off while the values are applied and turned back on afterwards.
        /// </summary>
        public void ApplyLayOutResize(int nCellColIndex, bool bTiltle)
        {
            if (bTiltle == true)
            {
                if (m_contentItem != null && m_titleItem != null)
                {
                    int srcX;
                    int srcXW;
                    int srcX2;
                    int srcX2W;
                    int srcX3;
                    int srcX3W;
                    int srcX4;
                    m_titleItem.GetTitleSplitterWidth(out srcX, out srcXW, out srcX2, out srcX2W,
                                                     out srcX3, out srcX3W,out srcX4);
                    m_contentItem.setSplitterMoveFlag(false);
                    m_titleItem.setSplitterMoveFlag(false);
                    m_contentItem.SetContentSplitterWidth(nCellColIndex, srcX, srcXW, srcX2, srcX2W,
                                                     srcX3, srcX3W, srcX4);
                    m_contentItem.setSplitterMoveFlag(true);
                    m_titleItem.setSplitterMoveFlag(true);
                }
            }
            else
            {
                if (m_contentItem != null && m_titleItem != null)
                {
                    int dstX;
                    int dstXW;
                    int dstX2;
                    int dstX2W;
                    int dstX3;
                    int dstX3W;
                    int dstX4;
                    m_contentItem.GetContentSplitterWidth(out dstX, out dstXW, out dstX2,
                                                        out dstX2W, out dstX3, out dstX3W, out dstX4);
                    m_contentItem.setSplitterMoveFlag(false);
                    m_titleItem.setSplitterMoveFlag(false);
                    m_titleItem.SetTitleSplitterWidth(nCellColIndex, dstX, dstXW, dstX2,
                                                     dstX2W, dstX3, dstX3W, dstX4);
                    m_contentItem.setSplitterMoveFlag(true);
                    m_titleItem.setSplitterMoveFlag(true);
                }
            }
            // The vertical grid lines in the paint handler are taken from the splitter values, so
            // the panel is redrawn after every copy.
            ContentPanel.Invalidate();
        }

         /// <summary>
         /// Runs on every ContentPanel repaint, and each run turns the splitter move flags of both
         /// items back on.
         /// </summary>
         void ContentPanel_Paint(object sender, PaintEventArgs e)
        {

            // 컨트롤 생성 시 스플릿터 이동 최초 1회 true로 만들어줌
            if (m_contentItem != null && m_titleItem != null)
            {
                m_contentItem.setSplitterMoveFlag(true);
                m_titleItem.setSplitterMoveFlag(true);
            }

            if (m_titleItem != null)
            {
                Graphics g = e.Graphics;
                // The grid pen uses the same dark colour as TitlePanel and is disposed at the end
                // of the handler.
                Pen p = new Pen(Color.FromArgb(42, 42, 42), 2);

                Point top = new Point(0, 0);
                Point bottom = new Point(this.Width, 0);
                g.DrawRectangle(p, 0, 0, this.Width - 1, this.ContentPanel.Height);
                // Draws one horizontal line per full row boundary. For a 77 px panel, 77 / 20 + 1
                // = 4, so the loop draws lines at y = 20, 40 and 60.
                int intRowNum = this.ContentPanel.Height / CONTENT_ITEM_HEIGHT +1;

                for (int i = 1; i < intRowNum; i++)
                {
                    top.Y = i * CONTENT_ITEM_HEIGHT;
                    bottom.Y = i * CONTENT_ITEM_HEIGHT;
                    g.DrawLine(p, top, bottom);
                }

                Point x1 = new Point(0, 0);
                Point y1 = new Point(0, this.Height);

 				int nOutSrcX;
				int nOutSrcX2;
                int nOutEndX;
                int nOutSrcW;
                int nOutSrcW2;
                int nOutEndW;
                int nOutEndX2;


                // The vertical column lines follow the content item's splitters when rows exist
                // and the title's otherwise. Three lines are drawn, at srcX+1, srcX+srcW+2 and
                // srcX2+1, each spanning from 0 to the control's full height.
                if(m_contentItem != null && m_contentItem.GetCurTotalContentItemCnt()>0) {
                    m_contentItem.GetContentSplitterWidth(out nOutSrcX, out nOutSrcW, out nOutSrcX2,
                                                   out nOutSrcW2, out nOutEndX, out nOutEndW, out nOutEndX2);
                    
                    x1.X = nOutSrcX + 1;
                    y1.X = nOutSrcX + 1;
                    g.DrawLine(p, x1, y1);

                    x1.X = nOutSrcX + nOutSrcW + 2;
                    y1.X = nOutSrcX + nOutSrcW + 2;
                    g.DrawLine(p, x1, y1);

                    x1.X = nOutSrcX2 + 1;
                    y1.X = nOutSrcX2 + 1;
                    g.DrawLine(p, x1, y1);
                }
                else {
                         m_titleItem.GetTitleSplitterWidth(out nOutSrcX, out nOutSrcW, out nOutSrcX2,
                                                   out nOutSrcW2, out nOutEndX, out nOutEndW, out nOutEndX2);

                    x1.X = nOutSrcX + 1;
                    y1.X = nOutSrcX + 1;
                    g.DrawLine(p, x1, y1);

                    x1.X = nOutSrcX + nOutSrcW + 2;
                    y1.X = nOutSrcX + nOutSrcW + 2;
                    g.DrawLine(p, x1, y1);

                    x1.X = nOutSrcX2 + 1;
                    y1.X = nOutSrcX2 + 1;
                    g.DrawLine(p, x1, y1);
                }
                p.Dispose();   
            }
        }

        /// <PRINEREX-타임라인 확대>
        public void TimeLineItemZoomIn()
        {
            // Requires the content item to exist. A current time equal to 1970-01-01 00:00:00
            // makes zooming do nothing.
            SYSTEM_TIME curTime = m_contentItem.GetCurTime();
            SYSTEM_TIME emptySysTime = new SYSTEM_TIME(1970, 1, 1, 0, 0, 0, 0);
            if (curTime.ToDateTime() == emptySysTime.ToDateTime())
            {
                return;
            }

            // The level goes up by one and is capped at 7. Both children receive the same level
            // and the same centre time, so title ticks and row graphs stay aligned.
            m_nTimeScaleMode++;
            if (m_nTimeScaleMode > 7)
            {
                m_nTimeScaleMode = 7;
            }
            m_titleItem.ZoomInTimeBoxItem(m_nTimeScaleMode, curTime);
            m_contentItem.ZoomInGraphItem(m_nTimeScaleMode, curTime);
        }

        /// <PRINEREX-타임라인 축소>
        public void TimeLineItemZoomOut()
        {
            SYSTEM_TIME curTime = m_contentItem.GetCurTime();
            SYSTEM_TIME emptySysTime = new SYSTEM_TIME(1970, 1, 1, 0, 0, 0, 0);
            if (curTime.ToDateTime() == emptySysTime.ToDateTime())
            {
                return;
            }

            // The level goes down by one and stops at 0. The title and content item receive the
            // same level and centre time.
            m_nTimeScaleMode--;
            if (m_nTimeScaleMode < 0)
            {
                m_nTimeScaleMode = 0;
            }
            m_titleItem.ZoomOutTimeBoxItem(m_nTimeScaleMode, curTime);
            m_contentItem.ZoomOutGraphItem(m_nTimeScaleMode, curTime);
        }

        /// <PRINEREX-타임라인 현재 스케일 상태를 반환합니다.>
        public int GetCurTimeListScaleMode()
        {
            return m_nTimeScaleMode;
        }

        /// <PRINEREX-타임라인 목록을 선택합니다.>
        public void SelectListItem(int nSelListIndex)
        {
            // Only looks up the control at the given index, which requires the content item to
            // exist, and then drops the result.
            if (m_parentPanel != null)
            {
                getTimeLineControl(nSelListIndex);
            }
        }

        /// <PRINEREX-타임라인 목록을 선택합니다.>
        public void DoSelectListItem(int nSelListIndex, bool bFindTile)
        {
           
        }

        /// <PRINEREX-타임라인 RoundButton에 시간 텍스트 설정.>
        public void SetCurTimeSelectedItem(SYSTEM_TIME curTime, SYSTEM_TIME startRecTime, SYSTEM_TIME endRecTime)
        {
            // The title always gets the recording range and the current time, even with no rows.
            // The content item is updated only when it has at least one row.
            if (m_titleItem != null)
            {
                m_titleItem.SetTitleItemRecTimeRange(startRecTime, endRecTime);
                m_titleItem.SetCurTime(curTime);
            }

            if (m_contentItem != null && m_contentItem.GetCurTotalContentItemCnt() > 0)
            {
                m_contentItem.SetCurTime(curTime);
            }
        }

        /// <summary>
        /// Moves the time cursor of the row belonging to one camera, and only when rows exist.
        /// </summary>
        public void SetCurTime(Guid uID, SYSTEM_TIME curTime)
        {
            if (m_contentItem != null && m_contentItem.GetCurTotalContentItemCnt() > 0)
            {
                m_contentItem.SetCurTime(uID, curTime);
            }
        }
        
        /// <PRINEREX-타임라인 컨텐츠 아이템 리스트에서 특정 인덱스에 위치한 컨텐츠 아이템을 가져옵니다.>
        public TimeLineControl getTimeLineControl(int nIndex)
        {
            // Requires the content item to exist. The index is the content item's row index.
            return m_contentItem.GetTimeLineControl(nIndex);
        }


        /// <summary>
        /// Searches the rows in order and returns the first one whose Tag parses to the given GUID,
        /// or null when none matches. Every row's Tag must hold GUID text, because Guid.Parse
        /// throws on anything else.
        /// </summary>
        public TimeLineControl getTimeLineControlbyUID( Guid nUID)
        {
            TimeLineControl anItem;
            int nIndex = -1;
            for (int i = 0; i < m_contentItem.GetCurTotalContentItemCnt(); i++)
            {
                anItem = m_contentItem.GetTimeLineControl(i);
                if (anItem != null)
                {
                     Guid guidVal = Guid.Parse(anItem.Tag.ToString());

                     if (nUID == guidVal)
                     {
                         nIndex = i;
                         break;
                     }
                }
            }

            if (nIndex > -1)
            {
                return m_contentItem.GetTimeLineControl(nIndex);
            }

            return null;
        }

        /// <PRINEREX-타임라인 타임객체들을 왼쪽으로 이동합니다.(Arrow key)>
        public void ContentItemTimeMoveLeft()
        {
            // Arrow-key stepping is handled entirely by the content item. Calls made before it
            // exists are ignored.
            if (m_contentItem != null)
            {
                m_contentItem.ContentItemTimeMoveLeft();
            }            
        }

        /// <PRINEREX-타임라인 타임객체들을 오른쪽으로 이동합니다.(Arrow key)>
        public void ContentItemTimeMoveRight()
        {
            if (m_contentItem != null)
            {
                m_contentItem.ContentItemTimeMoveRight();
            }  
        }

        /// <PRINEREX-타임라인 아이템을 추가합니다.
        /// * @param searchTimeInfo 추가 시 데이터
        /// >
        public void AddTimeLineItem(SearchTime searchTimeInfo)
        {
            // A null result is ignored. Otherwise the call goes to the overload that adds the new
            // cameras to the existing row count.
            if (searchTimeInfo == null)
            {
                return;
            }

            int nWidth = this.Width;
            int nHeight = this.Height;

            SetTimeLineList(searchTimeInfo);
 
        }

        /// <PRINEREX-타임라인 아이템을 추가합니다.
        /// * @param searchTimeInfo 추가 시 데이터
        /// * @param secFileName 세컨드 파일명
        /// >
        public void AddTimeLineItem(SearchTime searchTimeInfo, string secFileName)
        {
            // A null result is ignored. The control's current width and height are used with the
            // overload that keeps the existing count and passes secFileName.
            if (searchTimeInfo == null)
            {
                return;
            }

            int nWidth = this.Width;
            int nHeight = this.Height;

            SetTimeLineList(searchTimeInfo, nWidth, nHeight, secFileName);

        }


        public void GotoAllTimeLine(SYSTEM_TIME gotoTime)
        {
            // Moves every row to the given time and requires the content item to exist.
            m_contentItem.GotoAllTimeLine(gotoTime);
        }

        /// <summary>
        /// Places the 12 px scrollbar along the right edge of ContentPanel, which is its parent, at
        /// full panel height. It then sizes the range to the rows.
        /// </summary>
        private void SetTimeLineScroll()
        {
            int nHeight = ContentPanel.Height;
            int nWidth = ContentPanel.Width;
            TimeLineList_vScrollBar.Location = new Point(nWidth - SCROLL_MARGIN, 0);
            TimeLineList_vScrollBar.Size = new Size(SCROLL_MARGIN, nHeight);

            int nChInfoLength = 0;
            if (m_contentItem != null)
            {
                nChInfoLength = m_contentItem.GetCurTotalContentItemCnt();
                TimeLineControl anItem = m_contentItem.GetTimeLineControl(0);
                if (anItem != null)
                {
                    // The first row's height becomes the scroll step. When there is no first row,
                    // the previous step is kept.
                    m_nUnitHeight = anItem.Height;
                }
            }

            // With 4 or fewer rows the range is a fixed 5. Otherwise it is row height times row
            // count. For example, 8 rows of 20 px give a maximum of 160 with a small change of 20.
            if (nChInfoLength <= 4)
            {
                TimeLineList_vScrollBar.Maximum = 5;
            }
            else
            {
                TimeLineList_vScrollBar.Maximum = m_nUnitHeight * (nChInfoLength);
            }
            TimeLineList_vScrollBar.SmallChange = m_nUnitHeight;
            TimeLineList_vScrollBar.LargeChange = 100;
        }

        /// <summary>
        /// Moves the content item up so that a whole row sits at the top. A NewValue of 47 with 20
        /// px rows gives index 2, so the content item's top is set to -40. Both directions use the
        /// same rounding. Nothing moves while the row height is still 0.
        /// </summary>
        private void TimeLineList_Scroll(ScrollEventArgs e)
        {
            if (e.NewValue > e.OldValue) // 아래로
            {
                if (m_nUnitHeight > 0)
                {
                    int nIndex = e.NewValue / m_nUnitHeight;
                    int nNewIndex = nIndex * m_nUnitHeight;
                    m_contentItem.SetBounds(m_contentItem.Bounds.X, -nNewIndex, m_contentItem.Bounds.Width, m_contentItem.Bounds.Height);
                }
            }
            else if (e.NewValue < e.OldValue) // 위로
            {
                if (m_nUnitHeight > 0)
                {
                    int nIndex = e.NewValue / m_nUnitHeight;
                    int nNewIndex = nIndex * m_nUnitHeight;
                    m_contentItem.SetBounds(m_contentItem.Bounds.X, -nNewIndex, m_contentItem.Bounds.Width, m_contentItem.Bounds.Height);
                }
            }
            else if (e.NewValue == 0)
            {
                m_contentItem.SetBounds(m_contentItem.Bounds.X, 0, m_contentItem.Bounds.Width, m_contentItem.Bounds.Height);
            }
        }


        /// <summary>
        /// Forwards the scrollbar's Scroll event, wired in InitializeComponent, to the snapping
        /// logic.
        /// </summary>
        private void TimeLineList_vScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            TimeLineList_Scroll(e);
        }

        private void TimeLineList_vScrollBar_ValueChanged(object sender, EventArgs e)
        {
        }


        /// <PRINEREX-특별 이벤트 검색 카테고리 설정>
        public void SetCategorySearchInfo(bool[] categorySearchFilter)
        {
            // Copies the incoming flags into the fixed 16-entry array. Entries beyond the input's
            // length keep their earlier values. An input longer than 16 throws
            // IndexOutOfRangeException.
            for (int i = 0; i < categorySearchFilter.Length; i++)
            {
                m_bCategorySearchFilter[i] = categorySearchFilter[i];
            }


            if (m_contentItem != null)
            {
                // Hands the stored array to the content item, so the filter survives even when the
                // content item is created later.
                m_contentItem.SetCategorySearchInfo(m_bCategorySearchFilter);
            }
 
        }

		/// <PRINEREX-타임라인 컨트롤 다시 그리기>
        public void ReDrawList()
        {
            // Asks the content item to redraw its rows. Calls made before it exists are ignored.
            if (m_contentItem != null)
            {
                m_contentItem.RedrawContentItem();
            }
        }

        /// <PRINEREX-타임라임 목록 정렬(카메라명 순서)>
        public void Sort_CamName(bool bReverse)
        {
            if (m_contentItem != null)
            {
                // bReverse picks the sort direction. The content item reorders its own rows.
                m_contentItem.Sort_CamName(bReverse);
            }
        }

        /// <PRINEREX-타임라임 목록 정렬(시작 날짜 순서)>
        public void Sort_StartTime(bool bReverse)
        {
            if (m_contentItem != null)
            {
                m_contentItem.Sort_StartTime(bReverse);
            }
        }

        /// <PRINEREX-타임라임 목록 정렬(종료 날짜 순서)>
        public void Sort_EndTime(bool bReverse)
        {
            if (m_contentItem != null)
            {
                m_contentItem.Sort_EndTime(bReverse);
            }
        }

        /// <summary>
        /// Selects the row whose Tag parses to the given camera GUID. It finds the row's Name, lets
        /// the content item select the row by that name, and returns true only when a row index of
        /// 0 or more comes back. Guid.Empty clears the selection and returns false.
        /// </summary>
        public bool DoSelectTimeLineControl(Guid nCamUID)
        {
            lock (m_contentItem)
            {
                if (m_contentItem != null)
                {
                    if (nCamUID == Guid.Empty)
                    {
                        m_contentItem.NoSelectItem();
                        return false;
                    }

                    bool bFind = false;

                    int nRowIndex = -1;
                    string strName = "";
                    TimeLineControl anItem;
                    for (int i = 0; i < m_contentItem.GetCurTotalContentItemCnt(); i++)
                    {
                        anItem = m_contentItem.GetTimeLineControl(i);
                        if (anItem != null)
                        {
                            Guid guidVal = Guid.Parse(anItem.Tag.ToString());
                           
                            if (guidVal == nCamUID)
                            {
                                bFind = true;
                                strName = anItem.Name.ToString();
                                break;
                            }
                        }
                    }

                    if (bFind)
                    {
                        nRowIndex = m_contentItem.DoSelectItemRow(strName);
                    }

                    if (bFind && nRowIndex >= 0)
                    {
                        DoSelectListItem(nRowIndex, false);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <PRINEREX-카메라 UID에 해당한 타임라인 컨트롤을 갱신합니다.>
        public bool RefreshMainTimeLineControl(Guid nUID)
        {
            // Refreshing is the same operation as selecting by camera GUID, and it has the same
            // return value.
            return DoSelectTimeLineControl(nUID);
        }

        public int GetCurSelIndexRow()
        {
            if (m_contentItem != null)
            {
                // Returns -1 while there is no content item.
                return m_contentItem.GetCurSelContentItemRowIndex();
            }

            return -1;
        }

        public int GetContentTotalCnt()
        {
            // Returns 0 while there is no content item. The date and time format setters use this
            // to skip work on an empty list.
            if (m_contentItem == null)
            {
                return 0;
            }

            return m_contentItem.GetCurTotalContentItemCnt();
        }

        public string GetCameraName(string strUID)
        {
            // A static helper that looks names up by UID text, independent of the rows shown.
            return TimeLineCommonFuction.GetCameraName(strUID);
        }

        public void UpdateCameraName(uint bViewCameraNameOfDevice)
        {
            if (m_contentItem != null)
            {
                // The flag is passed unchanged to the content item, which relabels its rows.
                m_contentItem.UpdateCameraName(bViewCameraNameOfDevice);
            }
        }

        public void SetDateTimeFormat(DATE_FORMAT_TYPE dateFormat)
        {
            // The format is stored before the null check, so a content item created later by
            // InitTimeLineList still gets it. The existing rows are then updated one by one.
            m_nDateFormat = dateFormat;
            if (m_contentItem == null)
            {
                return;
            }

            if (GetContentTotalCnt() > 0)
            {
                TimeLineControl anItem;
                for (int i = 0; i < m_contentItem.GetCurTotalContentItemCnt(); i++)
                {
                    anItem = m_contentItem.GetTimeLineControl(i);
                    if (anItem != null)
                    {
                        anItem.SetDateFormat(dateFormat);
                    }
                }
            }
        }

        public void SetDateTimeFormat(TIME_FORMAT_TYPE timeFormat)
        {
            // Mirrors the date overload. The time format is stored for later content items and
            // pushed to every existing row.
            m_nTimeFormat = timeFormat;
            if (m_contentItem == null)
            {
                return;
            }

            if (GetContentTotalCnt() > 0)
            {
                TimeLineControl anItem;
                for (int i = 0; i < m_contentItem.GetCurTotalContentItemCnt(); i++)
                {
                    anItem = m_contentItem.GetTimeLineControl(i);
                    if (anItem != null)
                    {
                        anItem.SetTimeFormat(timeFormat);
                    }
                }
            }
        }

        public void GetItemInfo(int nIndex, ref string strName, ref string startRecTime, ref string endRecTime, ref Guid nUID)
        {
            if (m_contentItem != null)
            {
                // When there is no content item, the ref arguments are left as the caller passed
                // them.
                m_contentItem.GetItemInfo(nIndex, ref strName, ref startRecTime, ref endRecTime, ref nUID);
            }
        }

        public void Response(RequestObj ReqObj)
        {
        }

        /// <summary>
        /// Detaches the three handlers attached in the constructor and InitializeComponent. A new
        /// delegate instance for the same method and target compares equal, so the removal matches
        /// the one that was added.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                this.ContentPanel.Paint -= new System.Windows.Forms.PaintEventHandler(this.ContentPanel_Paint);
                TimeLineList_vScrollBar.ValueChanged -= new EventHandler(TimeLineList_vScrollBar_ValueChanged);
                TimeLineList_vScrollBar.Scroll -= new ScrollEventHandler(TimeLineList_vScrollBar_Scroll);
            }

            base.Dispose(disposing);
        }

        private IContainer components = null;

        /// <summary>
        /// Builds the layout: a 23 px TitlePanel at the top and a ContentPanel starting at y = 23
        /// that stretches with the control and holds the scrollbar. The whole control starts at 730
        /// by 100 px.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TimeLineList));
            this.TitlePanel = new Panel();
            this.ContentPanel = new Panel();
            this.ContentPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // TimeLineList_vScrollBar
            // 
            this.TimeLineList_vScrollBar = new CustomVScrollEx(0);
            this.TimeLineList_vScrollBar.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            this.TimeLineList_vScrollBar.ChannelColor = Color.FromArgb(192, 192, 192);
            this.TimeLineList_vScrollBar.DownArrowImage = null;
            this.TimeLineList_vScrollBar.LargeChange = 100;
            this.TimeLineList_vScrollBar.Location = new Point(716, 3);
            this.TimeLineList_vScrollBar.Maximum = 100;
            this.TimeLineList_vScrollBar.Minimum = 0;
            this.TimeLineList_vScrollBar.MinimumSize = new Size(12, 18);
            this.TimeLineList_vScrollBar.Name = "TimeLineList_vScrollBar";
            this.TimeLineList_vScrollBar.ScrollAreaImage = (Image)resources.GetObject("TimeLineList_vScrollBar.ScrollAreaImage");
            this.TimeLineList_vScrollBar.ScrollVisible = true;
            this.TimeLineList_vScrollBar.Size = new Size(12, 74);
            this.TimeLineList_vScrollBar.SmallChange = 25;
            this.TimeLineList_vScrollBar.TabIndex = 0;
            this.TimeLineList_vScrollBar.ThumbBottomImage = (Image)resources.GetObject("TimeLineList_vScrollBar.ThumbBottomImage");
            this.TimeLineList_vScrollBar.ThumbBottomSpanImage = (Image)resources.GetObject("TimeLineList_vScrollBar.ThumbBottomSpanImage");
            this.TimeLineList_vScrollBar.ThumbMiddleImage = (Image)resources.GetObject("TimeLineList_vScrollBar.ThumbMiddleImage");
            this.TimeLineList_vScrollBar.ThumbShadowImage = (Image)resources.GetObject("TimeLineList_vScrollBar.ThumbShadowImage");
            this.TimeLineList_vScrollBar.ThumbTopImage = (Image)resources.GetObject("TimeLineList_vScrollBar.ThumbTopImage");
            this.TimeLineList_vScrollBar.ThumbTopSpanImage = (Image)resources.GetObject("TimeLineList_vScrollBar.ThumbTopSpanImage");
            this.TimeLineList_vScrollBar.UpArrowImage = null;
            this.TimeLineList_vScrollBar.Value = 0;
            this.TimeLineList_vScrollBar.ValueChanged += new EventHandler(this.TimeLineList_vScrollBar_ValueChanged);
            this.TimeLineList_vScrollBar.Scroll += new ScrollEventHandler(this.TimeLineList_vScrollBar_Scroll);
            // 
            // TitlePanel
            // 
            this.TitlePanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.TitlePanel.BackColor = Color.FromArgb(42, 42, 42);
            this.TitlePanel.Location = new Point(0, 0);
            this.TitlePanel.Margin = new Padding(0);
            this.TitlePanel.Name = "TitlePanel";
            this.TitlePanel.Size = new Size(730, 23);
            this.TitlePanel.TabIndex = 1;
            // 
            // ContentPanel
            // 
            this.ContentPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.ContentPanel.BackColor = Color.FromArgb(68, 68, 68);
            this.ContentPanel.Controls.Add(this.TimeLineList_vScrollBar);
            this.ContentPanel.Location = new Point(0, 23);
            this.ContentPanel.Margin = new Padding(0);
            this.ContentPanel.Name = "ContentPanel";
            this.ContentPanel.Size = new Size(730, 77);
            this.ContentPanel.TabIndex = 2;
            // 
            // TimeLineList
            // 
            this.AutoScaleDimensions = new SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(68, 68, 68);
            this.Controls.Add(this.ContentPanel);
            this.Controls.Add(this.TitlePanel);
            this.Margin = new Padding(0);
            this.Name = "TimeLineList";
            this.Size = new Size(730, 100);
            this.ContentPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Public so containing forms can reach the scrollbar. Because it is a child of
        /// ContentPanel, its Location is relative to that panel.
        /// </summary>
        public CustomVScrollEx TimeLineList_vScrollBar;
        private Panel TitlePanel;
        /// <summary>
        /// Public and anchored on all sides. Its height decides how many grid rows the paint
        /// handler draws.
        /// </summary>
        public Panel ContentPanel;
    }
}
