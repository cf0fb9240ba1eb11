/*
 * Builds one window with four library controls and prints each user action on the console.
 * RegisterUnits runs first and puts a recorder and its two cameras into the DataCenter singleton.
 * The tree nodes and the time line are then built from the same fixed GUIDs, so a node clicked or
 * a time selected reports a UID that the register also holds. The time line gets two recordings of
 * the first camera, its range and its cursor, and only then is redrawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CommonCustomControlLib;
using CommonCustomControlLib.CustomControls.CustomTimeLine;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;

namespace ControlsExample
{
    /// <summary>
    /// A form with the library's IP box, drop-down list, device tree and recording time line.
    /// Every user action is printed on the console: the IP typed, the item chosen, the node
    /// clicked and the time selected on the time line.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// These GUIDs are the shared key between the DataCenter register, each tree node's UID and
        /// Name, and the time line's records; change them here only, so all three stay in step.
        /// </summary>
        private static readonly Guid RecorderUid = new Guid("00000000-0000-0000-0000-000000000010");
        private static readonly Guid[] CameraUids = { new Guid("00000000-0000-0000-0000-000000000011"), new Guid("00000000-0000-0000-0000-000000000012") };

        private CustomIPInputBoxEx m_IPBox = new CustomIPInputBoxEx();
        private CustomComboBoxEx m_ComboBox = new CustomComboBoxEx();
        private CustomTreeView m_TreeView = new CustomTreeView((int)CustomTreeView.TreeStyle.LIVE_SEARCH);
        private CustomTimeLineEx m_TimeLine = new CustomTimeLineEx();

        public MainForm()
        {
            Text = "CommonCustomControlLib controls";
            ClientSize = new Size(760, 330);
            BackColor = Color.FromArgb(56, 56, 56);

            RegisterUnits();

            AddLabel("IP address", 10, 10);
            m_IPBox.SetBounds(10, 30, 160, 24);
            m_IPBox.TextChanged += (s, e) => Console.WriteLine("IP typed: " + m_IPBox.Text);
            Controls.Add(m_IPBox);

            AddLabel("Stream", 200, 10);
            m_ComboBox.SetBounds(200, 30, 160, 24);
            m_ComboBox.Add("Main stream");
            m_ComboBox.Add("Sub stream");
            m_ComboBox.Add("Mobile stream");
            // The handler is attached on the next line, after this first choice is made, so the
            // starting selection is not printed.
            m_ComboBox.SelectedIndex = 0;
            m_ComboBox.SelectionChanged += (s, e) => Console.WriteLine("Item chosen: " + m_ComboBox.SelectedIndex + " " + m_ComboBox.GetSelectedItemText());
            Controls.Add(m_ComboBox);

            AddLabel("Devices", 10, 70);
            m_TreeView.SetBounds(10, 90, 250, 220);
            TreeNode device = MakeNode("NVR 1 (127.0.0.1)", CustomTreeView.NODETYPE.DEVICE, RecorderUid);
            device.Nodes.Add(MakeNode("Camera 1", CustomTreeView.NODETYPE.CAMERA, CameraUids[0]));
            device.Nodes.Add(MakeNode("Camera 2", CustomTreeView.NODETYPE.CAMERA, CameraUids[1]));
            m_TreeView.Nodes.Add(device);
            m_TreeView.ExpandAll();
            m_TreeView.OnNodeClick += (bound, e) =>
            {
                // The handler reads the tree's SelectedNode rather than the event arguments, and
                // the cast relies on every node coming from MakeNode, which always sets a NodeInfo
                // as Tag.
                TreeNode node = m_TreeView.SelectedNode;
                CustomTreeView.NodeInfo info = (CustomTreeView.NodeInfo)node.Tag;
                Console.WriteLine("Node clicked: " + node.Text + " " + info.NodeType + " " + info.UID);
            };
            Controls.Add(m_TreeView);

            AddLabel("Recordings of Camera 1 (today 08:00-12:30 continuous, 12:30-13:00 motion)", 280, 70);
            m_TimeLine.SetBounds(280, 90, 470, 60);
            ShowRecords();
            Controls.Add(m_TimeLine);
        }

        private void AddLabel(string strText, int x, int y)
        {
            Label label = new Label { Text = strText, ForeColor = Color.White, AutoSize = true, Location = new Point(x, y) };
            Controls.Add(label);
        }

        /// <summary>
        /// The node's Name is the UID string as well, so a node can be found by its UID through the
        /// Nodes collection; every node starts with status CONNECT.
        /// </summary>
        private static TreeNode MakeNode(string strName, CustomTreeView.NODETYPE nType, Guid uid)
        {
            CustomTreeView.NodeInfo info = new CustomTreeView.NodeInfo();
            info.NodeType = nType;
            info.NodeStatus = CustomTreeView.NODESTATUS.CONNECT;
            info.UID = uid.ToString();
            return new TreeNode(strName) { Tag = info, Name = uid.ToString() };
        }

        /// <summary>
        /// The recorder and its cameras, as the client's register holds them.
        /// </summary>
        private static void RegisterUnits()
        {
            // Guid.Empty is passed where each camera below passes RecorderUid; the recorder keeps
            // UTC as its time zone.
            Recorder recorder = new Recorder(RecorderUid, Guid.Empty, RECORDER_TYPE.NVR);
            recorder.Name = "NVR 1";
            recorder.m_TimeZone = new TimeZoneInfo2(TimeZoneInfo.Utc);
            // A ref argument must be a variable of exactly the parameter's type, hence the
            // BaseUnit local that is reused for the cameras.
            BaseUnit unit = recorder;
            DataCenter.GetInstance().AddChannel(ref unit);
            for (int i = 0; i < CameraUids.Length; i++)
            {
                unit = new Camera(CameraUids[i], RecorderUid) { Name = "Camera " + (i + 1), PeerAddress = "127.0.0.1" };
                DataCenter.GetInstance().AddChannel(ref unit);
            }
        }

        private void ShowRecords()
        {
            DateTime today = DateTime.Today;
            List<SearchTime.Record> records = new List<SearchTime.Record>
            {
                MakeRecord(today.AddHours(8), today.AddHours(12.5), RECORD_TYPE.RECORD_TYPE_CONTINUOUS),
                MakeRecord(today.AddHours(12.5), today.AddHours(13), RECORD_TYPE.RECORD_TYPE_MOTION),
            };
            TimeLineControl ctrl = m_TimeLine.TimeLineCtrl;
            // The control's Tag and the UID given to SetRecData are the same camera string.
            ctrl.Tag = CameraUids[0].ToString();
            ctrl.SetRecData(records, CameraUids[0]);
            // The range runs from the first record's start to the second record's end, 08:00 to
            // 13:00 today, so it covers both records.
            ctrl.SetRecTimeRange(records[0].m_tStart, records[1].m_tEnd);
            ctrl.SetTimeScaleMode((int)TimeLineControl.TIME_RANGE_MODE.MODE_24H);
            ctrl.SetCurTime(records[0].m_tStart);
            ctrl.DeleAddCurTimeSelectedItemEventHander += (uid, cur, start, end) =>
                Console.WriteLine("Time selected: " + cur.ToDateTime().ToString("yyyy-MM-dd HH:mm:ss") + " camera " + uid);
            // Redrawn once, after the data, range, scale and cursor are all set.
            ctrl.ReDrawControl();
        }

        /// <summary>
        /// The milliseconds are always 0, and seconds are copied as they are: today.AddHours(12.5)
        /// becomes 12:30:00 on today's date.
        /// </summary>
        private static SearchTime.Record MakeRecord(DateTime start, DateTime end, RECORD_TYPE nType)
        {
            return new SearchTime.Record
            {
                m_CamUuid = CameraUids[0],
                m_nRecType = nType,
                m_tStart = new SYSTEM_TIME(start.Year, start.Month, start.Day, start.Hour, start.Minute, start.Second, 0),
                m_tEnd = new SYSTEM_TIME(end.Year, end.Month, end.Day, end.Hour, end.Minute, end.Second, 0),
            };
        }

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
