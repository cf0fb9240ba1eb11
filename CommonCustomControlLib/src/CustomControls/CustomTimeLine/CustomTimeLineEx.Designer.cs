namespace CommonCustomControlLib.CustomControls.CustomTimeLine
{
    partial class CustomTimeLineEx
    {

        private System.ComponentModel.IContainer components = null;

        public TimeLineControl TimeLineCtrl;
        private SeekBar TimeLineSeekBar;
        private SeekBar EventSeekBar;
        private CustomButtonEx m_btnPreTimeLine;
        private CustomButtonEx m_btnNextTimeLine;
        private System.Windows.Forms.Label StartTimeLabel;
        private System.Windows.Forms.Label EndTimeLabel;
        public CustomButtonEx m_btnTimLineRefresh;
        public CustomButtonEx m_btnTimelineZoomIn;
        public CustomButtonEx m_btnTimelineZoomOut;
        
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        private void InitializeComponent()
        {
            this.StartTimeLabel = new System.Windows.Forms.Label();
            this.EndTimeLabel = new System.Windows.Forms.Label();
            this.m_btnTimelineZoomOut = new CommonCustomControlLib.CustomControls.CustomButtonEx();
            this.m_btnTimelineZoomIn = new CommonCustomControlLib.CustomControls.CustomButtonEx();
            this.m_btnTimLineRefresh = new CommonCustomControlLib.CustomControls.CustomButtonEx();
            this.m_btnNextTimeLine = new CommonCustomControlLib.CustomControls.CustomButtonEx();
            this.m_btnPreTimeLine = new CommonCustomControlLib.CustomControls.CustomButtonEx();
            this.EventSeekBar = new CommonCustomControlLib.CustomControls.CustomTimeLine.SeekBar();
            this.TimeLineSeekBar = new CommonCustomControlLib.CustomControls.CustomTimeLine.SeekBar();
            this.TimeLineCtrl = new TimeLineControl();
            this.SuspendLayout();
            // 
            // StartTimeLabel
            // 
            this.StartTimeLabel.AutoSize = true;
            this.StartTimeLabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(19)))), ((int)(((byte)(19)))), ((int)(((byte)(19)))));
            this.StartTimeLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.StartTimeLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(127)))), ((int)(((byte)(127)))));
            this.StartTimeLabel.Location = new System.Drawing.Point(-6, 6);
            this.StartTimeLabel.Name = "StartTimeLabel";
            this.StartTimeLabel.Size = new System.Drawing.Size(38, 13);
            this.StartTimeLabel.TabIndex = 4;
            this.StartTimeLabel.Text = "00:00";
            // 
            // EndTimeLabel
            // 
            this.EndTimeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.EndTimeLabel.AutoSize = true;
            this.EndTimeLabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(19)))), ((int)(((byte)(19)))), ((int)(((byte)(19)))));
            this.EndTimeLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.EndTimeLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(127)))), ((int)(((byte)(127)))));
            this.EndTimeLabel.Location = new System.Drawing.Point(321, 6);
            this.EndTimeLabel.Name = "EndTimeLabel";
            this.EndTimeLabel.Size = new System.Drawing.Size(38, 13);
            this.EndTimeLabel.TabIndex = 5;
            this.EndTimeLabel.Text = "24:00";
            // 
            // m_btnTimelineZoomOut
            // 
            this.m_btnTimelineZoomOut.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnTimelineZoomOut.BackgroundImageSet = new System.Drawing.Image[] {
        null,
        null,
        null,
        global::CommonCustomControlLib.Properties.Resources.searchviewer_bottomframe_playcontrol_minus};
            this.m_btnTimelineZoomOut.BtnSelected = false;
            this.m_btnTimelineZoomOut.ButtonState = CommonCustomControlLib.CustomControls.tButtonState.Normal;
            this.m_btnTimelineZoomOut.ButtonToggled = false;
            this.m_btnTimelineZoomOut.ISToggle = false;
            this.m_btnTimelineZoomOut.Location = new System.Drawing.Point(405, 12);
            this.m_btnTimelineZoomOut.ManualStateChange = false;
            this.m_btnTimelineZoomOut.Name = "m_btnTimelineZoomOut";
            this.m_btnTimelineZoomOut.Size = new System.Drawing.Size(23, 22);
            this.m_btnTimelineZoomOut.Style = CommonCustomControlLib.CustomControls.tButtonStyle.Windows;
            this.m_btnTimelineZoomOut.TabIndex = 47;
            this.m_btnTimelineZoomOut.Text = "customButtonEx2";
            this.m_btnTimelineZoomOut.ToggleON = false;
            this.m_btnTimelineZoomOut.ToolTipText = "";
            this.m_btnTimelineZoomOut.UseVisualStyleBackColor = true;
            // 
            // m_btnTimelineZoomIn
            // 
            this.m_btnTimelineZoomIn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnTimelineZoomIn.BackgroundImageSet = new System.Drawing.Image[] {
        null,
        null,
        null,
        global::CommonCustomControlLib.Properties.Resources.searchviewer_bottomframe_playcontrol_plus};
            this.m_btnTimelineZoomIn.BtnSelected = false;
            this.m_btnTimelineZoomIn.ButtonState = CommonCustomControlLib.CustomControls.tButtonState.Normal;
            this.m_btnTimelineZoomIn.ButtonToggled = false;
            this.m_btnTimelineZoomIn.ISToggle = false;
            this.m_btnTimelineZoomIn.Location = new System.Drawing.Point(383, 12);
            this.m_btnTimelineZoomIn.ManualStateChange = false;
            this.m_btnTimelineZoomIn.Name = "m_btnTimelineZoomIn";
            this.m_btnTimelineZoomIn.Size = new System.Drawing.Size(24, 22);
            this.m_btnTimelineZoomIn.Style = CommonCustomControlLib.CustomControls.tButtonStyle.Windows;
            this.m_btnTimelineZoomIn.TabIndex = 44;
            this.m_btnTimelineZoomIn.Text = "customButtonEx2";
            this.m_btnTimelineZoomIn.ToggleON = false;
            this.m_btnTimelineZoomIn.ToolTipText = "";
            this.m_btnTimelineZoomIn.UseVisualStyleBackColor = true;
            // 
            // m_btnTimLineRefresh
            // 
            this.m_btnTimLineRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnTimLineRefresh.BackgroundImageSet = new System.Drawing.Image[] {
        null,
        null,
        null,
        global::CommonCustomControlLib.Properties.Resources.searchviewer_bottomframe_playcontrol_arrow_reloading};
            this.m_btnTimLineRefresh.BtnSelected = false;
            this.m_btnTimLineRefresh.ButtonState = CommonCustomControlLib.CustomControls.tButtonState.Normal;
            this.m_btnTimLineRefresh.ButtonToggled = false;
            this.m_btnTimLineRefresh.ISToggle = false;
            this.m_btnTimLineRefresh.Location = new System.Drawing.Point(361, 12);
            this.m_btnTimLineRefresh.ManualStateChange = false;
            this.m_btnTimLineRefresh.Name = "m_btnTimLineRefresh";
            this.m_btnTimLineRefresh.Size = new System.Drawing.Size(24, 22);
            this.m_btnTimLineRefresh.Style = CommonCustomControlLib.CustomControls.tButtonStyle.Windows;
            this.m_btnTimLineRefresh.TabIndex = 43;
            this.m_btnTimLineRefresh.Text = "customButtonEx1";
            this.m_btnTimLineRefresh.ToggleON = false;
            this.m_btnTimLineRefresh.ToolTipText = "";
            this.m_btnTimLineRefresh.UseVisualStyleBackColor = true;
            // 
            // m_btnNextTimeLine
            // 
            this.m_btnNextTimeLine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnNextTimeLine.BackgroundImageSet = new System.Drawing.Image[] {
        null,
        null,
        null,
        global::CommonCustomControlLib.Properties.Resources.searchviewer_bottomframe_playcontrol_nextarrow_png};
            this.m_btnNextTimeLine.BtnSelected = false;
            this.m_btnNextTimeLine.ButtonState = CommonCustomControlLib.CustomControls.tButtonState.Normal;
            this.m_btnNextTimeLine.ButtonToggled = false;
            this.m_btnNextTimeLine.ISToggle = false;
            this.m_btnNextTimeLine.Location = new System.Drawing.Point(350, 20);
            this.m_btnNextTimeLine.ManualStateChange = false;
            this.m_btnNextTimeLine.Name = "m_btnNextTimeLine";
            this.m_btnNextTimeLine.Size = new System.Drawing.Size(10, 10);
            this.m_btnNextTimeLine.Style = CommonCustomControlLib.CustomControls.tButtonStyle.Windows;
            this.m_btnNextTimeLine.TabIndex = 3;
            this.m_btnNextTimeLine.Text = "customButtonEx2";
            this.m_btnNextTimeLine.ToggleON = false;
            this.m_btnNextTimeLine.ToolTipText = "";
            this.m_btnNextTimeLine.UseVisualStyleBackColor = true;
            this.m_btnNextTimeLine.Click += new System.EventHandler(this.m_btnNext_Click);
            // 
            // m_btnPreTimeLine
            // 
            this.m_btnPreTimeLine.BackgroundImageSet = new System.Drawing.Image[] {
        null,
        null,
        null,
        global::CommonCustomControlLib.Properties.Resources.searchviewer_bottomframe_playcontrol_previousarrow};
            this.m_btnPreTimeLine.BtnSelected = false;
            this.m_btnPreTimeLine.ButtonState = CommonCustomControlLib.CustomControls.tButtonState.Normal;
            this.m_btnPreTimeLine.ButtonToggled = false;
            this.m_btnPreTimeLine.ISToggle = false;
            this.m_btnPreTimeLine.Location = new System.Drawing.Point(1, 20);
            this.m_btnPreTimeLine.ManualStateChange = false;
            this.m_btnPreTimeLine.Name = "m_btnPreTimeLine";
            this.m_btnPreTimeLine.Size = new System.Drawing.Size(10, 10);
            this.m_btnPreTimeLine.Style = CommonCustomControlLib.CustomControls.tButtonStyle.Windows;
            this.m_btnPreTimeLine.TabIndex = 2;
            this.m_btnPreTimeLine.Text = "customButtonEx1";
            this.m_btnPreTimeLine.ToggleON = false;
            this.m_btnPreTimeLine.ToolTipText = "";
            this.m_btnPreTimeLine.UseVisualStyleBackColor = true;
            this.m_btnPreTimeLine.Click += new System.EventHandler(this.m_btnPre_Click);
            // 
            // EventSeekBar
            // 
            this.EventSeekBar.BackColor = System.Drawing.Color.Transparent;
            this.EventSeekBar.Location = new System.Drawing.Point(50, 0);
            this.EventSeekBar.Margin = new System.Windows.Forms.Padding(0);
            this.EventSeekBar.Name = "EventSeekBar";
            this.EventSeekBar.Size = new System.Drawing.Size(1, 50);
            this.EventSeekBar.TabIndex = 1;
            this.EventSeekBar.Visible = false;
            // 
            // TimeLineSeekBar
            // 
            this.TimeLineSeekBar.BackColor = System.Drawing.Color.Transparent;
            this.TimeLineSeekBar.Location = new System.Drawing.Point(41, 0);
            this.TimeLineSeekBar.Margin = new System.Windows.Forms.Padding(0);
            this.TimeLineSeekBar.Name = "TimeLineSeekBar";
            this.TimeLineSeekBar.Size = new System.Drawing.Size(1, 50);
            this.TimeLineSeekBar.TabIndex = 1;
            // 
            // TimeLineCtrl
            // 
            this.TimeLineCtrl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(68)))), ((int)(((byte)(68)))), ((int)(((byte)(68)))));
            this.TimeLineCtrl.bDrawEventLocation = false;
            this.TimeLineCtrl.bDrawingRepeatSection = false;
            this.TimeLineCtrl.bMiniMode = true;
            this.TimeLineCtrl.Location = new System.Drawing.Point(18, 0);
            this.TimeLineCtrl.m_bUsedSecond = false;
            this.TimeLineCtrl.Margin = new System.Windows.Forms.Padding(0);
            this.TimeLineCtrl.Name = "TimeLineCtrl";
            this.TimeLineCtrl.Size = new System.Drawing.Size(323, 50);
            this.TimeLineCtrl.TabIndex = 0;
            // 
            // CustomTimeLineEx
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(19)))), ((int)(((byte)(19)))), ((int)(((byte)(19)))));
            this.Controls.Add(this.m_btnTimelineZoomOut);
            this.Controls.Add(this.m_btnTimelineZoomIn);
            this.Controls.Add(this.m_btnTimLineRefresh);
            this.Controls.Add(this.EndTimeLabel);
            this.Controls.Add(this.StartTimeLabel);
            this.Controls.Add(this.m_btnNextTimeLine);
            this.Controls.Add(this.m_btnPreTimeLine);
            this.Controls.Add(this.EventSeekBar);
            this.Controls.Add(this.TimeLineSeekBar);
            this.Controls.Add(this.TimeLineCtrl);
            this.Name = "CustomTimeLineEx";
            this.Size = new System.Drawing.Size(433, 50);
            this.ResumeLayout(false);
            this.PerformLayout();

        }


    }
}
