/*
 * Exercises the library's WinForms controls and helpers directly: IP, text and combo boxes, a tree
 * view, the timeline, event counting, event-row building and colour and date helpers. A static
 * constructor registers one recorder and one camera in the DataCenter singleton before any test
 * runs. Later tests look those channels up by RecUid and CamUid, and one test adds a second camera
 * that stays registered. Protected and private handlers are driven through the reflective Call
 * helper with hand-made event args. Assertions then check both those args (Handled, KeyChar) and
 * the control's resulting state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CommonCustomControlLib;
using CommonCustomControlLib.Class;
using CommonCustomControlLib.CustomControls.Event;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;
using Xunit;
using EventInfo = CommonLib.Control.EventInfo;

namespace CommonCustomControlLib.Tests
{
    // The controls share the DataCenter singleton, so the tests run one after another.
    [CollectionDefinition("ui", DisableParallelization = true)]
    public class UiCollection { }

    /// <summary>
    /// Joins the non-parallel "ui" collection, so its writes to the shared DataCenter never overlap
    /// another test of that collection.
    /// </summary>
    [Collection("ui")]
    public class ControlsTests
    {
        /// <summary>
        /// Generated once per run and shared by every test. CamUid is the camera's id, and RecUid
        /// is also passed as the camera's second constructor argument.
        /// </summary>
        static readonly Guid RecUid = Guid.NewGuid(), CamUid = Guid.NewGuid();

        /// <summary>
        /// Runs once before the first test touches the class, so both channels exist for every
        /// test. The recorder gets a UTC time zone.
        /// </summary>
        static ControlsTests()
        {
            Recorder rec = new Recorder(RecUid, Guid.Empty, RECORDER_TYPE.NVR) { Name = "NVR", PeerAddress = "127.0.0.1" };
            rec.m_TimeZone = new TimeZoneInfo2(TimeZoneInfo.Utc);
            // AddChannel takes its argument by ref, and a ref argument must have exactly the
            // parameter's type, so the Recorder is held in a BaseUnit variable first.
            BaseUnit unit = rec;
            DataCenter.GetInstance().AddChannel(ref unit);
            unit = new Camera(CamUid, RecUid) { Name = "Cam1", Name2 = "Door", PeerAddress = "127.0.0.2" };
            DataCenter.GetInstance().AddChannel(ref unit);
        }

        /// <summary>
        /// Walks from the runtime type up the base chain until some type itself declares a method
        /// of that name, then invokes it. DeclaredOnly is what lets private handlers of a base
        /// class be found, since GetMethod on a derived type does not return them. If no type
        /// declares the name, type becomes null and the loop throws NullReferenceException.
        /// </summary>
        static object Call(object target, string method, params object[] args)
        {
            Type type = target.GetType();
            while (type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly) == null)
                type = type.BaseType;
            // The method is looked up again on the type that was found. The args are passed as
            // they are, so their runtime types must fit the parameters.
            return type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Invoke(target, args);
        }

        /// <summary>
        /// Builds today's date at h:m:00.000, so every time in one test falls on the same day;
        /// Time(9, 0) is today at 09:00.
        /// </summary>
        static SYSTEM_TIME Time(int h, int m) { DateTime d = DateTime.Today; return new SYSTEM_TIME(d.Year, d.Month, d.Day, h, m, 0, 0); }

        /// <summary>
        /// A record of CamUid from h1:00 to h2:00 today with the given type; Rec(8, 12, ...) spans
        /// four hours.
        /// </summary>
        static SearchTime.Record Rec(int h1, int h2, RECORD_TYPE t) => new SearchTime.Record { m_CamUuid = CamUid, m_nRecType = t, m_tStart = Time(h1, 0), m_tEnd = Time(h2, 0) };

        [Fact]
        public void IPBoxGivesTextAndTextChangedAndRefusesPartOver255()
        {
            CustomIPInputBoxEx box = new CustomIPInputBoxEx();
            List<string> seen = new List<string>();
            box.TextChanged += (s, e) => seen.Add(box.Text);
            box.Text = "192.168.0.10";
            // A part of 256 is refused, so Text keeps the first address and TextChanged fires only
            // for the first set.
            box.Text = "192.168.0.256";
            Assert.Equal("192.168.0.10", box.Text);
            Assert.Equal(new[] { "192.168.0.10" }, seen);
        }

        [Fact]
        public void IPBoxKeysDropLettersAndADotMovesToTheNextPart()
        {
            // "10..." has four parts with only the first filled. With the caret at 0, the letter
            // is swallowed and the dot moves the caret past "10." to index 3.
            IPTextBox box = new IPTextBox { Text = "10.." + "." };
            box.Select(0, 0);
            KeyPressEventArgs letter = new KeyPressEventArgs('a'), dot = new KeyPressEventArgs('.');
            Call(box, "OnKeyPress", letter);
            Call(box, "OnKeyPress", dot);
            Assert.True(letter.Handled && dot.Handled);
            Assert.Equal(3, box.SelectionStart);
            // A five-part address is refused and the earlier text stays.
            box.Text = "1.2.3.4.5";
            Assert.Equal("10...", box.Text);
        }

        [Fact]
        public void ComboBoxAddsItemsAndRaisesSelectionChanged()
        {
            CustomComboBoxEx combo = new CustomComboBoxEx();
            combo.Add("Main");
            combo.Add("Sub");
            int nChanged = 0;
            combo.SelectionChanged += (s, e) => nChanged++;
            combo.SelectedIndex = 1;
            // Setting the same index again raises no second SelectionChanged. Index 5 lies past
            // the two items and raises nothing, so the count stays 1.
            combo.SelectedIndex = 1;
            combo.SelectedIndex = 5;
            Assert.Equal(2, combo.Count);
            Assert.Equal("Sub", combo.GetSelectedItemText());
            Assert.Equal(1, nChanged);
        }

        [Fact]
        public void ComboBoxKeepsItemTypesInLineOnRemoveAndInsert()
        {
            CustomComboBoxEx combo = new CustomComboBoxEx();
            combo.Add("Live", "LIVE");
            combo.Add("Event", "EVENT");
            combo.Add("Search", "SEARCH");
            combo.SelectedIndex = 2;
            // Once the selected last item is removed, GetItemType returns an empty string.
            combo.RemoveAt(2);
            Assert.Equal("", combo.GetItemType());
            // Removing item 0 shifts "Event" to index 0, and its type moves with it.
            combo.RemoveAt(0);
            combo.SelectedIndex = 0;
            Assert.Equal("EVENT", combo.GetItemType());

            // With the argument 2, Insert's second string becomes the item's path. After the two
            // inserts the order is LIVE, EVENT, SEARCH, MAP, so index 2 is the added SEARCH item,
            // whose path reads "NONE".
            CustomComboBoxEx tabs = new CustomComboBoxEx(2);
            tabs.Add("LIVE", "LIVE");
            tabs.Add("SEARCH", "SEARCH");
            tabs.Insert(1, "EVENT", "event.xml");
            tabs.Insert(3, "MAP", "map.xml");
            tabs.SelectedIndex = 2;
            Assert.Equal("SEARCH", tabs.GetItemType());
            Assert.Equal("NONE", tabs.GetItemPath());
            tabs.SelectedIndex = 3;
            Assert.Equal("map.xml", tabs.GetItemPath());
        }

        [Fact]
        public void TextBoxKeepsByteLimitUpperCaseAndDigits()
        {
            CustomTextBoxEx box = new CustomTextBoxEx { MaxLength = 6 };
            box.Text = "abcdef";
            // Six characters already fill MaxLength 6, so appending "g" at the end is refused and
            // the text is unchanged.
            box.txtBox.Select(6, 0);
            box.txtBox.SelectedText = "g";
            Assert.Equal("abcdef", box.Text);

            // With upper case only and the set "abc", 'a' passes and is turned into 'A', while
            // 'z', outside the set, is swallowed.
            box.UpperCaseOnly = true;
            box.CharacterSet = "abc";
            KeyPressEventArgs a = new KeyPressEventArgs('a'), z = new KeyPressEventArgs('z');
            Call(box, "txtBox_KeyPress", box.txtBox, a);
            Call(box, "txtBox_KeyPress", box.txtBox, z);
            Assert.Equal('A', a.KeyChar);
            Assert.True(z.Handled);

            // With DigitOnly instead, the letter is swallowed and '7' passes untouched.
            box.UpperCaseOnly = false;
            box.DigitOnly = true;
            KeyPressEventArgs x = new KeyPressEventArgs('x'), seven = new KeyPressEventArgs('7');
            Call(box, "txtBox_KeyPress", box.txtBox, x);
            Call(box, "txtBox_KeyPress", box.txtBox, seven);
            Assert.True(x.Handled);
            Assert.False(seven.Handled);
        }

        /// <summary>
        /// Exists only to reach the protected OnMouseClick, on a tree built with the LIVE_SEARCH
        /// style.
        /// </summary>
        class ClickTree : CustomTreeView
        {
            public ClickTree() : base((int)TreeStyle.LIVE_SEARCH) { }
            public void Click(MouseEventArgs e) { OnMouseClick(e); }
        }

        [Fact]
        public void TreeViewShowsNodesWithNodeInfoAndRaisesOnNodeClick()
        {
            ClickTree tree = new ClickTree { Size = new Size(200, 200) };
            CustomTreeView.NodeInfo info = new CustomTreeView.NodeInfo { NodeType = CustomTreeView.NODETYPE.CAMERA, UID = CamUid.ToString() };
            TreeNode dev = new TreeNode("NVR") { Tag = new CustomTreeView.NodeInfo { NodeType = CustomTreeView.NODETYPE.DEVICE } };
            TreeNode cam = new TreeNode("Cam1") { Tag = info };
            dev.Nodes.Add(cam);
            tree.Nodes.Add(dev);
            // The tree must sit on a shown form and be expanded and refreshed, so that cam.Bounds
            // holds a laid-out row for the click to hit.
            Form form = new Form();
            form.Controls.Add(tree);
            form.Show();
            tree.ExpandAll();
            tree.SelectedNode = cam;
            tree.Refresh();
            object sender = null;
            tree.OnNodeClick += (s, e) => sender = s;
            // Clicks at x 40, two pixels below the top of the camera row. The handler's sender is
            // expected to be a NodeBound rather than the tree itself.
            tree.Click(new MouseEventArgs(MouseButtons.Left, 1, 40, cam.Bounds.Top + 2, 0));
            Assert.IsType<CustomTreeView.NodeBound>(sender);
            Assert.Equal(CamUid.ToString(), ((CustomTreeView.NodeInfo)tree.SelectedNode.Tag).UID);
            form.Dispose();
        }

        [Fact]
        public void TimeLineShowsSearchTimeRecordsAndReportsClickedTime()
        {
            SearchTime search = new SearchTime();
            search.m_lstCamUuid.Add(CamUid);
            search.m_lstRecData.Add(Rec(8, 12, RECORD_TYPE.RECORD_TYPE_CONTINUOUS));
            // This record belongs to a camera missing from m_lstCamUuid, so the single row gets
            // only the 8 to 12 record.
            search.m_lstRecData.Add(new SearchTime.Record { m_CamUuid = Guid.NewGuid(), m_tStart = Time(1, 0), m_tEnd = Time(2, 0) });
            TimeLineList list = new TimeLineList();
            list.Init(1, 730, 100);
            list.SetTimeLineList(search);
            Assert.Single(list.getTimeLineControl(0).GetRecData());

            // Shows 8:00 to 12:00 with the current time at 9:00. Tag carries the camera id as a
            // string.
            TimeLineControl ctrl = new TimeLineControl { Size = new Size(700, 50), Tag = CamUid.ToString() };
            ctrl.SetRecData(search.m_lstRecData, CamUid);
            ctrl.SetRecTimeRange(Time(8, 0), Time(12, 0));
            ctrl.SetTimeScaleMode(0);
            ctrl.SetCurTime(Time(9, 0));
            SYSTEM_TIME got = null;
            ctrl.DeleAddCurTimeSelectedItemEventHander += (uid, cur, s, e) => got = cur;
            int nWidth = ctrl.ClientRectangle.Width;
            // A mouse-up at 10/24 of the width (291 px if the width is 700) must report a time
            // between 9:00 and 10:00.
            Call(ctrl, "TimeLineGraphBox_MouseUp", ctrl, new MouseEventArgs(MouseButtons.Left, 1, nWidth * 10 / 24, 5, 0));
            Assert.InRange(got.ToDateTime(), Time(9, 0).ToDateTime(), Time(10, 0).ToDateTime());
            // At 20/24 of the width (583 px for 700) the reported time is exactly 12:00, the end
            // of the range.
            Call(ctrl, "TimeLineGraphBox_MouseUp", ctrl, new MouseEventArgs(MouseButtons.Left, 1, nWidth * 20 / 24, 5, 0));
            Assert.Equal(Time(12, 0).ToDateTime(), got.ToDateTime());
        }

        [Fact]
        public void TimeLineRenamesEveryCameraRow()
        {
            // The second camera is added to the shared DataCenter and stays registered for the
            // tests that follow.
            Guid camUid2 = Guid.NewGuid();
            BaseUnit unit = new Camera(camUid2, RecUid) { Name = "Cam2", Name2 = "Hall" };
            DataCenter.GetInstance().AddChannel(ref unit);
            SearchTime search = new SearchTime();
            search.m_lstCamUuid.Add(CamUid);
            search.m_lstCamUuid.Add(camUid2);
            search.m_lstRecData.Add(Rec(8, 12, RECORD_TYPE.RECORD_TYPE_CONTINUOUS));
            search.m_lstRecData.Add(new SearchTime.Record { m_CamUuid = camUid2, m_tStart = Time(9, 0), m_tEnd = Time(10, 0) });
            TimeLineList list = new TimeLineList();
            list.Init(2, 730, 100);
            list.SetTimeLineList(search);
            // After UpdateCameraName(1), each row's name starts with its camera's Name2 value
            // ("Door", "Hall") followed by "(".
            list.UpdateCameraName(1);
            string strName = null, strStart = null, strEnd = null;
            Guid uid = Guid.Empty;
            list.GetItemInfo(0, ref strName, ref strStart, ref strEnd, ref uid);
            Assert.StartsWith("Door(", strName);
            list.GetItemInfo(1, ref strName, ref strStart, ref strEnd, ref uid);
            Assert.StartsWith("Hall(", strName);
        }

        [Fact]
        public void CountingEventCountsNewAndConfirmedPerType()
        {
            CountingEvent count = new CountingEvent();
            count.EventTypeAdd(LOG_TYPE.VA_EVENT_ENTERING);
            count.EventTypeAdd(LOG_TYPE.VA_EVENT_EXITING);
            count.TopNodeTypeAdd(UNIT_TYPE.CAMERA);
            // ENTERING gets one UpdateCount and one confirm, and EXITING gets one UpdateCount. The
            // expected results are a new count of 2 for ENTERING, and 2 new and 1 confirmed for
            // the camera type.
            count.UpdateCount(LOG_TYPE.VA_EVENT_ENTERING, UNIT_TYPE.CAMERA);
            count.UpdateCount(LOG_TYPE.VA_EVENT_EXITING, UNIT_TYPE.CAMERA);
            count.UpdtaeConfirmCount(LOG_TYPE.VA_EVENT_ENTERING, UNIT_TYPE.CAMERA);
            Assert.Equal(2u, count.GetNewCount(LOG_TYPE.VA_EVENT_ENTERING));
            Assert.Equal(2u, count.GetNewCount(UNIT_TYPE.CAMERA));
            Assert.Equal(1u, count.GetConfirmCount(UNIT_TYPE.CAMERA));
        }

        /// <summary>
        /// A device time of 86400 seconds is expected to show as 1970-01-02, one day past the Unix
        /// epoch.
        /// </summary>
        static Log MakeLog(int nType, CONFIRM_STATUS nStatus, Guid uid)
        {
            return new Log { Uuid = uid, m_nType = (LOG_TYPE)nType, m_nStatus = nStatus, m_strUser = "admin", m_strDescription = "", m_nDeviceTime = 86400, m_tTime = new DateTime(2024, 1, 2) };
        }

        [Fact]
        public void InsertEventsTurnsALogIntoAnEventRow()
        {
            // GetEventLogTagObj reads the description and priority from the shared event table, so
            // the entry is set first.
            DataCenter.GetInstance().EvtTable.m_lstEvent[(LOG_TYPE)3201] = new EventInfo { m_nLogType = (LOG_TYPE)3201, m_strDescription = "Motion", m_nPriority = 3 };
            Log log = MakeLog(3201, CONFIRM_STATUS.NEW, CamUid);
            EventLogTagObj row = InsertEvents.GetEventLogTagObj(log, 1, false);
            Assert.Equal("Cam1(127.0.0.2)", row.DeviceName);
            Assert.Equal("Motion", row.Description);
            Assert.Equal("New", row.m_strStatus);
            Assert.Equal(3, row.nEventPriority);
            Assert.Equal(new DateTime(1970, 1, 2), row.DtOccurrenceDeviceTime);
            // A NEW status reads "New", and the system name falls back to "-".
            Assert.Equal("-", row.SystemName);

            // A "{0}" in the description is filled with the device name.
            DataCenter.GetInstance().EvtTable.m_lstEvent[(LOG_TYPE)3008] = new EventInfo { m_nLogType = (LOG_TYPE)3008, m_strDescription = "Recording stopped on {0}" };
            row = InsertEvents.GetEventLogTagObj(MakeLog(3008, CONFIRM_STATUS.NEW, CamUid), 1, false);
            Assert.Equal("Recording stopped on Cam1(127.0.0.2)", row.Description);
            Assert.Equal("admin", row.m_strUser);
        }

        [Fact]
        public void InsertEventsDropsConfirmedLiveRowsAndUnnamedDevices()
        {
            DataCenter.GetInstance().EvtTable.m_lstEvent[(LOG_TYPE)3201] = new EventInfo { m_nLogType = (LOG_TYPE)3201, m_strDescription = "Motion" };
            // A confirmed log gives no row when the last argument is false.
            Assert.Null(InsertEvents.GetEventLogTagObj(MakeLog(3201, CONFIRM_STATUS.CONFIRMED, CamUid), 1, false));
            DataCenter.GetInstance().EvtTable.m_lstEvent[(LOG_TYPE)5000] = new EventInfo { m_nLogType = (LOG_TYPE)5000, m_strDescription = "Other" };
            // A log of a uid unknown to DataCenter gives no row when the last argument is true.
            Assert.Null(InsertEvents.GetEventLogTagObj(MakeLog(5000, CONFIRM_STATUS.NEW, Guid.NewGuid()), 1, true));
        }

        [Fact]
        public void EventColourAndDateTextHelpers()
        {
            DataCenter.GetInstance().EvtTable.m_lstEvent[LOG_TYPE.LOG_TYPE_CAM_REBOOT] = new EventInfo { m_Color = Color.Red };
            Assert.Equal(Color.Red, SystemControl.GetEventColor(LOG_TYPE.LOG_TYPE_CAM_REBOOT));
            DateTime dt = new DateTime(2024, 3, 4, 14, 5, 9);
            // DD_MM_YY with TIME_FORMAT_24 gives day-month-year with hours and minutes, while
            // MM_DD_YY with 24_HOURS also adds the seconds.
            Assert.Equal("04-03-2024 14:05", SystemControl.ConvertDateTimeFormat(dt, DATE_FORMAT_TYPE.DATE_FORMAT_DD_MM_YY, TIME_FORMAT_TYPE.TIME_FORMAT_24));
            Assert.Equal("03-04-2024 14:05:09", SystemControl.ConvertDateTimeFormat(dt, DATE_FORMAT_TYPE.DATE_FORMAT_MM_DD_YY, TIME_FORMAT_TYPE.TIME_FORMAT_24_HOURS));
        }

        [Fact]
        public void CheckBoxColumnMakesCheckBoxCells()
        {
            DataGridView grid = new DataGridView();
            grid.Columns.Add(new CustomDataGridViewCheckBoxColumn());
            // Adding a row makes the column create its own cell type.
            grid.Rows.Add();
            Assert.IsType<CustomDataGridViewCheckBoxCell>(grid.Rows[0].Cells[0]);
        }

        [Fact]
        public void IPInputBoxTakesBackgroundImagesBeforeForeColors()
        {
            CustomIPInputBox box = new CustomIPInputBox { Size = new Size(120, 24) };
            Bitmap strip = new Bitmap(40, 24);
            // OnPaint runs once on an off-screen 1×1 bitmap before any images are set. Setting the
            // three images afterwards must not throw.
            using (Graphics g = Graphics.FromImage(new Bitmap(1, 1)))
                Call(box, "OnPaint", new PaintEventArgs(g, box.ClientRectangle));
            Assert.Null(Record.Exception(() => box.BackgroundImageSet = new Image[] { strip, strip, strip }));
        }
    }
}
