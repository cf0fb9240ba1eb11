/*
 * Wraps a TimeLineControl with start and end time labels, previous and next arrow buttons, and
 * zoom and refresh buttons. The constructor gives the timeline both seek bars and subscribes to
 * its two label delegates. Through those delegates the timeline pushes label text back into
 * SetStartTimeLabel and SetEndTimeLabel. Resizing keeps the timeline 110 pixels narrower than this
 * control, and Dispose removes both delegate subscriptions.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonLib;
using CommonCustomControlLib.Properties;
using CommonLib.Control;

namespace CommonCustomControlLib.CustomControls.CustomTimeLine
{
    public partial class CustomTimeLineEx : UserControl
    {

        public CustomTimeLineEx()
        {
            InitializeComponent();

            TimeLineCtrl.SetTimeScaleMode(5);
            // The seek bar starts one pixel right of the timeline's left edge; with the designer's
            // timeline X of 18 that puts it at X 19. ResetUILocation repeats this placement.
            TimeLineSeekBar.Location = new Point(TimeLineCtrl.Location.X + 1, 0);
            TimeLineCtrl.StopPlay();
            TimeLineCtrl.SetScreenAssignFlag(false);
            TimeLineCtrl.SetSeekBar(TimeLineSeekBar);
            TimeLineCtrl.SetEventSeekBar(EventSeekBar);
            TimeLineCtrl.ReDrawControl();
            // Once subscribed, the timeline decides the label text, and SetEndTimeLabel rewrites
            // end-of-day values before showing them.
            TimeLineCtrl.DeleSetEndTimeEventHandler += new TimeLineControl.SetEndTimeLabelEventHandler(SetEndTimeLabel);
            TimeLineCtrl.DeleSetStartTimeLabelEventHandler += new TimeLineControl.SetStartTimeLabelEventHandler(SetStartTimeLabel);
            // This replaces the opaque grey set in the designer; ChangeColor sets an opaque colour
            // again.
            TimeLineCtrl.BackColor = Color.Transparent;

            // Moves the seek bar to the top of the z-order so it draws over the timeline and the
            // other child controls.
            TimeLineSeekBar.BringToFront();

            this.SizeChanged += new EventHandler(CustomTimeLineEx_SizeChanged);
            SetTooltip();

            // Replaces the designer's fixed font face with the default face from CommUtil, at the
            // same size and weight.
            this.StartTimeLabel.Font = new System.Drawing.Font(CommonLib.CommUtil.GetDefaultFont(), 8F, System.Drawing.FontStyle.Bold);
            this.EndTimeLabel.Font = new System.Drawing.Font(CommonLib.CommUtil.GetDefaultFont(), 8F, System.Drawing.FontStyle.Bold);

        }

        void CustomTimeLineEx_SizeChanged(object sender, EventArgs e)
        {
            // With the designer width of 433 this gives 323, the timeline width set in the
            // designer; the height is always forced to 50.
            int nTimeLineCtrlWidth = this.Size.Width - 110;

            TimeLineCtrl.Size = new Size(nTimeLineCtrlWidth, 50);
        }

        protected override void OnCreateControl()
        {
            // With a width of 433 and the timeline at X 18, the end label lands at 323 + 18 - 19 =
            // 322.
            int nTimeLineCtrlWidth = this.Size.Width - 110;
            TimeLineCtrl.Size = new Size(nTimeLineCtrlWidth, 50);
            StartTimeLabel.Location = new Point(0, 2);
            EndTimeLabel.Location = new Point(TimeLineCtrl.Width + TimeLineCtrl.Location.X - 19, 2);

            base.OnCreateControl();
        }

        public void ResetUILocation()
        {
            // The seek bar is placed again after ResetUI so it keeps its one-pixel offset from the
            // timeline.
            TimeLineCtrl.ResetUI();
            TimeLineSeekBar.Location = new Point(TimeLineCtrl.Location.X + 1, 0);
        }

        void m_btnNext_Click(object sender, EventArgs e)
        {
            TimeLineCtrl.MoveRight();

        }

        void m_btnPre_Click(object sender, EventArgs e)
        {
            TimeLineCtrl.MoveLeft();
        }
        public void SetStartTimeLabel(string strStartTime)
        {
            this.StartTimeLabel.Text = strStartTime;
            this.StartTimeLabel.Show();

        }
        public void SetEndTimeLabel(string strEndTime)
        {
            // Only these two exact strings are changed, so a day's last second or minute reads as
            // 24:00; any other text is shown unchanged.
            if (strEndTime == "23:59:59")
            {
                strEndTime = "24:00:00";
            }
            else if (strEndTime == "23:59")
            {
                strEndTime = "24:00";
            }

            this.EndTimeLabel.Text = strEndTime;
            this.EndTimeLabel.Show();
        }

        public void ChangeColor(bool bEnabled)
        {
            // When enabled, the colours match the designer's dark scheme; when disabled, the
            // timeline, background and both labels share one grey.
            this.TimeLineCtrl.SetColor(bEnabled);
            this.StartTimeLabel.Enabled = bEnabled;
            this.EndTimeLabel.Enabled = bEnabled;

            if (bEnabled)
            {
                TimeLineCtrl.BackColor = Color.FromArgb(68, 68, 68);
                BackColor = Color.FromArgb(19, 19, 19);
                StartTimeLabel.BackColor = Color.FromArgb(19, 19, 19);
                EndTimeLabel.BackColor = Color.FromArgb(19, 19, 19);
            }
            else
            { 
                TimeLineCtrl.BackColor = Color.FromArgb(77, 77, 77);
                BackColor = Color.FromArgb(77, 77, 77);
                StartTimeLabel.BackColor = Color.FromArgb(77, 77, 77); ;
                EndTimeLabel.BackColor = Color.FromArgb(77, 77, 77);
            }
        }

        public void SetTooltip()
        {
            // The texts are looked up by key on every call, so calling this again picks up
            // whatever Language returns at that time.
            this.m_btnTimelineZoomIn.ToolTipText = Language.GetInstance().GetText("IDS_CMS_ZOOMIN");
            this.m_btnTimelineZoomOut.ToolTipText = Language.GetInstance().GetText("IDS_CMS_ZOOMOUT");
            this.m_btnTimLineRefresh.ToolTipText = Language.GetInstance().GetText("IDS_CMS_REFRESH");
        }

        public void btnLocationDown()//한줄텍스트 용.
        {
            // Only the Y of the zoom and refresh buttons changes; btnLocationUp puts them back at
            // 12, the designer's value.
            m_btnTimelineZoomIn.Location = new Point(m_btnTimelineZoomIn.Location.X, 18);
            m_btnTimelineZoomOut.Location = new Point(m_btnTimelineZoomOut.Location.X, 18);
            m_btnTimLineRefresh.Location = new Point(m_btnTimLineRefresh.Location.X, 18);

        }

        public void TextFontDown()
        {
            // TextFontUp undoes this, restoring the bold labels set in the constructor.
            TimeLineCtrl.TimeLineTextSizeChange(8, false);
            StartTimeLabel.Font = new System.Drawing.Font(CommonLib.CommUtil.GetDefaultFont(), 8F);
            EndTimeLabel.Font = new System.Drawing.Font(CommonLib.CommUtil.GetDefaultFont(), 8F);
        }

        public void TextFontUp()
        {
            TimeLineCtrl.TimeLineTextSizeChange(8, true);
            StartTimeLabel.Font = new System.Drawing.Font(CommonLib.CommUtil.GetDefaultFont(), 8F, System.Drawing.FontStyle.Bold);
            EndTimeLabel.Font = new System.Drawing.Font(CommonLib.CommUtil.GetDefaultFont(), 8F, System.Drawing.FontStyle.Bold);
        }

        public void btnLocationUp()//한줄텍스트 용. ex) 일본어.
        {
            m_btnTimelineZoomIn.Location = new Point(m_btnTimelineZoomIn.Location.X, 12);
            m_btnTimelineZoomOut.Location = new Point(m_btnTimelineZoomOut.Location.X, 12);
            m_btnTimLineRefresh.Location = new Point(m_btnTimLineRefresh.Location.X, 12);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Unhooking both delegates stops the timeline from calling SetStartTimeLabel or
            // SetEndTimeLabel on this disposed control.
            if ((disposing) && (TimeLineCtrl != null))
            {
                if (TimeLineCtrl.DeleSetEndTimeEventHandler != null)
                {
                    // A new delegate instance can be removed because delegates compare equal when
                    // they have the same target and method.
                    TimeLineCtrl.DeleSetEndTimeEventHandler -= new TimeLineControl.SetEndTimeLabelEventHandler(SetEndTimeLabel);
                }
                if (TimeLineCtrl.DeleSetStartTimeLabelEventHandler != null)
                {
                    TimeLineCtrl.DeleSetStartTimeLabelEventHandler -= new TimeLineControl.SetStartTimeLabelEventHandler(SetStartTimeLabel);
                }
            }
            base.Dispose(disposing);
        }

    }
}
