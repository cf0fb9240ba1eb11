/*
 * A dialog of check boxes, one per column option, with OK and Cancel buttons; each box's state is
 * read and written through a public bool property. A caller can preset the properties, show the
 * form, and read them back when the returned DialogResult is OK. The constructor sets the default
 * ticks, then replaces the designer's label texts and fonts with localized texts and the default
 * font. The header title is painted directly rather than held in a control, and one box can be
 * hidden by SetFederationConfigured.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonLib;

namespace CommonCustomControlLib
{
    public partial class ColumnsWindow : CustomForm
    {
        /// <summary>
        /// Shared text source for every label, button and the painted header title; it is set in
        /// the constructor before SetLanguage reads it.
        /// </summary>
        private Language CommonLanguage;
        /// <summary>
        /// Read once when the form is constructed and reused by every header paint.
        /// </summary>
        string DefualtFont = CommUtil.GetDefaultFont();
        
        public ColumnsWindow()
        {
            // Must run first: the check boxes and buttons used below are created here.
            InitializeComponent();
            
            CommonLanguage = Language.GetInstance();
            // Default selection: every box is ticked except device time, alarm state, the confirm
            // text box and priority. The system box is not touched here, so it keeps whatever
            // state the designer left it in.
            m_cbType.Checked = true;
            m_cbDevice.Checked = true;
            m_cbPCTime.Checked = true;
            m_cbDeviceTime.Checked = false;
            m_cbStatusDateTime.Checked = true;
            m_cbUser.Checked = true;
            m_cbDescription.Checked = true;
            m_cbStatus.Checked = true;
            m_CkAlarmState.Checked = false;
            m_CkConfrimText.Checked = false;
            m_ckPriority.Checked = false;
            // Overwrites the designer's fixed texts with strings from the language table.
            SetLanguage();
            SetDefaultFont();
        }

        private void SetDefaultFont()
        {
            // Replaces the designer's Tahoma with the default font but keeps the designer's sizes:
            // 9 for check boxes and 8.75 for the buttons.
            m_cbStatus.Font = new Font(CommUtil.GetDefaultFont(), 9);
            m_cbDescription.Font = new Font(CommUtil.GetDefaultFont(), 9);
            m_cbDescription.Font = new Font(CommUtil.GetDefaultFont(), 9);
            m_cbDeviceTime.Font = new Font(CommUtil.GetDefaultFont(), 9);
            m_cbPCTime.Font = new Font(CommUtil.GetDefaultFont(), 9);
            m_cbUser.Font = new Font(CommUtil.GetDefaultFont(), 9);
            m_cbDevice.Font = new Font(CommUtil.GetDefaultFont(), 9);
            m_cbType.Font = new Font(CommUtil.GetDefaultFont(), 9);
       
            btn_OK.Font = new Font(CommUtil.GetDefaultFont(), 8.75F);
            btn_Cancel.Font = new Font(CommUtil.GetDefaultFont(), 8.75F);
            m_cbStatusDateTime.Font = new Font(CommUtil.GetDefaultFont(), 9);
            m_CkAlarmState.Font = new Font(CommUtil.GetDefaultFont(), 9);
            m_CkConfrimText.Font = new Font(CommUtil.GetDefaultFont(), 9);
            m_ckPriority.Font = new Font(CommUtil.GetDefaultFont(), 9);
            m_cbSystem.Font = new Font(CommUtil.GetDefaultFont(), 9);
        }

        /// <summary>
        /// Public so the texts can be refreshed again; the Load handler also calls it, so any texts
        /// changed after construction are reset when the form loads.
        /// </summary>
        public void SetLanguage()
        {
            m_cbStatus.Text = CommonLanguage.GetText("IDS_CMS_STATUS");
            m_cbDescription.Text = CommonLanguage.GetText("IDS_CMS_DESCRIPTION");
            m_cbDeviceTime.Text = CommonLanguage.GetText("IDS_CMS_EVENT_DEVICEOCCURTIME");
            m_cbPCTime.Text = CommonLanguage.GetText("IDS_CMS_EVENT_OCCURTIME");
            m_cbUser.Text = CommonLanguage.GetText("IDS_CMS_USER");
            m_cbDevice.Text = CommonLanguage.GetText("IDS_CMS_DEVICE");
            m_cbType.Text = CommonLanguage.GetText("IDS_CMS_TYPE2");
            m_CkConfrimText.Text = CommonLanguage.GetText("IDS_CMS_ALARMSTATUS_MESSAGE");
            m_CkAlarmState.Text = CommonLanguage.GetText("IDS_CMS_STATUSACTION_MESSAGE");
            m_cbStatusDateTime.Text = CommonLanguage.GetText("IDS_CMS_EVENT_CONFIRMTIME"); //조치시간
            btn_OK.Text = CommonLanguage.GetText("IDS_CMS_OK");
            btn_Cancel.Text = CommonLanguage.GetText("IDS_CMS_CANCEL");
            m_ckPriority.Text = CommonLanguage.GetText("IDS_CMS_PRIORITY");
            m_cbSystem.Text = CommonLanguage.GetText("IDS_CMS_SYSTEM");
        }

        /// <summary>
        /// Each property below passes straight through to its box's Checked state, so a value set
        /// before the dialog is shown appears as the initial tick.
        /// </summary>
        public bool AlarmStateChecked
        {
            get { return m_CkAlarmState.Checked; }
            set { m_CkAlarmState.Checked = (bool)value; }
        }

        public bool ConfrimTextChecked
        {
            get { return m_CkConfrimText.Checked; }
            set { m_CkConfrimText.Checked = (bool)value; }
        }

        public bool TypeChecked
        {
            get { return m_cbType.Checked; }
            set { m_cbType.Checked = (bool)value; }
        }

        public bool DeviceChecked
        {
            get { return m_cbDevice.Checked; }
            set { m_cbDevice.Checked = (bool)value; }
        }

        public bool PCTimeChecked
        {
            get { return m_cbPCTime.Checked; }
            set { m_cbPCTime.Checked = (bool)value; }
        }

        public bool DeviceTimeChecked
        {
            get { return m_cbDeviceTime.Checked; }
            set { m_cbDeviceTime.Checked = (bool)value; }
        }

        public bool UserChecked
        {
            get { return m_cbUser.Checked; }
            set { m_cbUser.Checked = (bool)value; }
        }

        public bool DescriptionChecked
        {
            get { return m_cbDescription.Checked; }
            set { m_cbDescription.Checked = (bool)value; }
        }

        public bool StatusChecked
        {
            get { return m_cbStatus.Checked; }
            set { m_cbStatus.Checked = (bool)value; }
        }

        public bool StatusDateTimeChecked
        {
            get { return m_cbStatusDateTime.Checked; }
            set { m_cbStatusDateTime.Checked = value; }
        }

        public bool PriorityChecked
        {
            get { return m_ckPriority.Checked; }
            set { m_ckPriority.Checked = value; }
        }

        public bool SystemChecked
        {
            get { return m_cbSystem.Checked; }
            set { m_cbSystem.Checked = value; }
        }

        /// <summary>
        /// Setting DialogResult before Close makes a ShowDialog call return OK, which tells the
        /// caller to read the properties.
        /// </summary>
        private void btn_OK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void ColumnsWindow_Load(object sender, EventArgs e)
        {
            SetLanguage();
        }

        /// <summary>
        /// Runs on every repaint of the header. The title is drawn in white at 12 pixels, bold, at
        /// offset (16, 10), and the Font is disposed after each paint.
        /// </summary>
        private void FormHeader_Paint(object sender, PaintEventArgs e)
        {
            using (Font font = new Font(DefualtFont, 12f, FontStyle.Bold, GraphicsUnit.Pixel))
            {
                e.Graphics.DrawString(CommonLanguage.GetText("IDS_CMS_SELECT_COLUMNS"), font, Brushes.White, new PointF(16, 10));
            }
        }

        /// <summary>
        /// Only changes visibility: the system box keeps its Checked value, so SystemChecked can
        /// still report true while the box is hidden.
        /// </summary>
        internal void SetFederationConfigured(bool bFederationConfigured)
        {
            m_cbSystem.Visible = (bFederationConfigured);
        }
    }
}
