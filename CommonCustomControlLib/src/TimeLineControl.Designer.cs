using CommonCustomControlLib.CustomControls;
namespace CommonCustomControlLib
{
    partial class TimeLineControl
    {
        /// <summary> 
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                this.Relese();
                components.Dispose();
            }

            if (disposing)
            {
                TimeLineGraphBox.MouseDown -= this.TimeLineControl_MouseDown;
                TimeLineGraphBox.MouseMove -= this.TimeLineControl_MouseMove;
                TimeLineGraphBox.MouseUp -= this.TimeLineControl_MouseUp;
                timer1.Tick         -= new System.EventHandler(this.timer1_Tick);
                this.TimeMoveLeftBtn.Click -= new System.EventHandler(this.TitleItemTimeMoveLeftBtn_Click);
                this.TimeMoveRightBtn.Click -= new System.EventHandler(this.TitleItemTimeMoveRightBtn_Click);
                TimeLineTimeBox.MouseMove -= this.TimeLineGraphBox_MouseMove;
                TimeLineTimeBox.Paint -= this.TimeLineTimeBox_Paint;

                this.TimeLineGraphBox.MouseMove -= this.TimeLineGraphBox_MouseMove;
                this.TimeLineGraphBox.MouseDoubleClick -= new System.Windows.Forms.MouseEventHandler(this.TimeLineGraphBox_DMouseClick);
                this.TimeLineGraphBox.Paint -= this.TimeLineGraphBox_Paint;
                Load           -= new System.EventHandler(TimeLineControl_Load);
                this.Resize         -= new System.EventHandler(this.TimeLineControl_Resize);
            }
            base.Dispose(disposing);
        }

        #region 구성 요소 디자이너에서 생성한 코드

        /// <summary> 
        /// 디자이너 지원에 필요한 메서드입니다. 
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            this.components              = new System.ComponentModel.Container();
            this.timer1                  = new System.Windows.Forms.Timer(this.components);
            this.TimeMoveLeftBtn         = new CustomButtonEx();
            this.TimeMoveRightBtn        = new CustomButtonEx();
            this.ForwardPlayIcon         = new CustomButtonEx();
            this.BackwardPlayIcon        = new CustomButtonEx();
            this.TimeLineTimeBox         = new System.Windows.Forms.PictureBox();
            this.TimeLineGraphBox        = new System.Windows.Forms.PictureBox();
            this.CurSeekTimeLabel        = new SeekTimeLabel();
            ((System.ComponentModel.ISupportInitialize)(this.TimeLineTimeBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeLineGraphBox)).BeginInit();
            this.SuspendLayout();

            this.timer1.Tick             += new System.EventHandler(this.timer1_Tick);
            // 
            // TimeMoveLeftBtn
            // 
            this.TimeMoveLeftBtn.BackColor           = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
            this.TimeMoveLeftBtn.BackgroundImageSet  = new System.Drawing.Image[] {
        null,
        null,
        null,
        CommonCustomControlLib.Properties.Resources.bottomframe_timesearch_arrow_left};
            this.TimeMoveLeftBtn.BtnSelected         = false;
            this.TimeMoveLeftBtn.ButtonState         = 0;
            this.TimeMoveLeftBtn.ButtonToggled       = false;
            this.TimeMoveLeftBtn.FlatStyle           = System.Windows.Forms.FlatStyle.Popup;
            this.TimeMoveLeftBtn.Font                = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TimeMoveLeftBtn.ForeColor           = System.Drawing.Color.White;
            this.TimeMoveLeftBtn.ISToggle            = false;
            this.TimeMoveLeftBtn.Location            = new System.Drawing.Point(1, 6);
            this.TimeMoveLeftBtn.ManualStateChange   = false;
            this.TimeMoveLeftBtn.MaximumSize         = new System.Drawing.Size(12, 12);
            this.TimeMoveLeftBtn.MinimumSize         = new System.Drawing.Size(12,12);
            this.TimeMoveLeftBtn.Name                = "TimeMoveLeftBtn";
            this.TimeMoveLeftBtn.Size                = new System.Drawing.Size(12, 12);
            this.TimeMoveLeftBtn.Style               = 0;
            this.TimeMoveLeftBtn.TabIndex            = 2;
            this.TimeMoveLeftBtn.Text                = "<";
            this.TimeMoveLeftBtn.TextAlign           = System.Drawing.ContentAlignment.TopCenter;
            this.TimeMoveLeftBtn.ToggleON            = false;
            this.TimeMoveLeftBtn.ToolTipText         = "";
            this.TimeMoveLeftBtn.UseVisualStyleBackColor = false;

            this.TimeMoveLeftBtn.Click += new System.EventHandler(this.TitleItemTimeMoveLeftBtn_Click);
            // 
            // TimeMoveRightBtn
            // 
            this.TimeMoveRightBtn.Anchor             = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.TimeMoveRightBtn.BackColor          = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
            this.TimeMoveRightBtn.BackgroundImageSet = new System.Drawing.Image[] {
        null,
        null,
        null,
        CommonCustomControlLib.Properties.Resources.bottomframe_timesearch_arrow_right};
            this.TimeMoveRightBtn.BtnSelected        = false;
            this.TimeMoveRightBtn.ButtonState        = 0;
            this.TimeMoveRightBtn.ButtonToggled      = false;
            this.TimeMoveRightBtn.FlatStyle          = System.Windows.Forms.FlatStyle.Popup;
            this.TimeMoveRightBtn.Font               = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TimeMoveRightBtn.ForeColor          = System.Drawing.Color.White;
            this.TimeMoveRightBtn.ISToggle           = false;
            this.TimeMoveRightBtn.Location           = new System.Drawing.Point(687, 6); //Timeline table의 arrow위치
            this.TimeMoveRightBtn.ManualStateChange  = false;
            this.TimeMoveRightBtn.MaximumSize        = new System.Drawing.Size(12, 12);
            this.TimeMoveRightBtn.MinimumSize        = new System.Drawing.Size(12, 12);
            this.TimeMoveRightBtn.Name               = "TimeMoveRightBtn";
            this.TimeMoveRightBtn.Size               = new System.Drawing.Size(12, 12);
            this.TimeMoveRightBtn.Style              = 0;
            this.TimeMoveRightBtn.TabIndex           = 3;
            this.TimeMoveRightBtn.Text               = ">";
            this.TimeMoveRightBtn.TextAlign          = System.Drawing.ContentAlignment.TopCenter;
            this.TimeMoveRightBtn.ToggleON           = false;
            this.TimeMoveRightBtn.ToolTipText        = "";
            this.TimeMoveRightBtn.UseVisualStyleBackColor = false;

            this.TimeMoveRightBtn.Click += new System.EventHandler(this.TitleItemTimeMoveRightBtn_Click);
            // 
            // ForwardPlayIcon
            // 
            this.ForwardPlayIcon.BackColor           = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.ForwardPlayIcon.BackgroundImageSet  = new System.Drawing.Image[] {
        null,
        null,
        null,
        CommonCustomControlLib.Properties.Resources.bottomframe_timesearch_arrow_right};
            this.ForwardPlayIcon.BtnSelected         = false;
            this.ForwardPlayIcon.ButtonState         = 0;
            this.ForwardPlayIcon.ButtonToggled       = false;
            this.ForwardPlayIcon.FlatStyle           = System.Windows.Forms.FlatStyle.Popup;
            this.ForwardPlayIcon.Font                = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForwardPlayIcon.ForeColor           = System.Drawing.Color.White;
            this.ForwardPlayIcon.ISToggle            = false;
            this.ForwardPlayIcon.Location            = new System.Drawing.Point(87, 30);
            this.ForwardPlayIcon.ManualStateChange   = false;
            this.ForwardPlayIcon.MaximumSize         = new System.Drawing.Size(12, 12);
            this.ForwardPlayIcon.MinimumSize         = new System.Drawing.Size(12, 12);
            this.ForwardPlayIcon.Name                = "ForwardPlayIcon";
            this.ForwardPlayIcon.Size                = new System.Drawing.Size(12, 12);
            this.ForwardPlayIcon.Style               = 0;
            this.ForwardPlayIcon.TabIndex            = 2;
            this.ForwardPlayIcon.ToggleON            = false;
            this.ForwardPlayIcon.ToolTipText         = "";
            this.ForwardPlayIcon.UseVisualStyleBackColor = false;
            this.ForwardPlayIcon.Visible             = false;

            // 
            // BackwardPlayIcon
            // 
            this.BackwardPlayIcon.BackColor          = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.BackwardPlayIcon.BackgroundImageSet = new System.Drawing.Image[] {
        null,
        null,
        null,
        CommonCustomControlLib.Properties.Resources.bottomframe_timesearch_arrow_left};
            this.BackwardPlayIcon.BtnSelected        = false;
            this.BackwardPlayIcon.ButtonState        = 0;
            this.BackwardPlayIcon.ButtonToggled      = false;
            this.BackwardPlayIcon.FlatStyle          = System.Windows.Forms.FlatStyle.Popup;
            this.BackwardPlayIcon.Font               = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BackwardPlayIcon.ForeColor          = System.Drawing.Color.White;
            this.BackwardPlayIcon.ISToggle           = false;
            this.BackwardPlayIcon.Location           = new System.Drawing.Point(69, 30);
            this.BackwardPlayIcon.ManualStateChange  = false;
            this.BackwardPlayIcon.MaximumSize        = new System.Drawing.Size(12, 12);
            this.BackwardPlayIcon.MinimumSize        = new System.Drawing.Size(12, 12);
            this.BackwardPlayIcon.Name               = "BackwardPlayIcon";
            this.BackwardPlayIcon.Size               = new System.Drawing.Size(12, 12);
            this.BackwardPlayIcon.Style              = 0;
            this.BackwardPlayIcon.TabIndex           = 3;
            this.BackwardPlayIcon.ToggleON           = false;
            this.BackwardPlayIcon.ToolTipText        = "";
            this.BackwardPlayIcon.UseVisualStyleBackColor = false;
            this.BackwardPlayIcon.Visible            = false;

            // 
            // TimeLineTimeBox
            // 
            this.TimeLineTimeBox.Anchor              = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.TimeLineTimeBox.BackColor           = System.Drawing.Color.Transparent;
            this.TimeLineTimeBox.Location            = new System.Drawing.Point(0, 0);
            this.TimeLineTimeBox.Margin              = new System.Windows.Forms.Padding(0);
            this.TimeLineTimeBox.Name                = "TimeLineTimeBox";
            this.TimeLineTimeBox.Size                = new System.Drawing.Size(700, 16);
            this.TimeLineTimeBox.TabIndex            = 1;
            this.TimeLineTimeBox.TabStop             = false;
            this.TimeLineTimeBox.MouseMove          += new System.Windows.Forms.MouseEventHandler(this.TimeLineGraphBox_MouseMove);
            this.TimeLineTimeBox.MouseUp            += new System.Windows.Forms.MouseEventHandler(this.TimeLineGraphBox_MouseUp);
            TimeLineTimeBox.Paint                   += new System.Windows.Forms.PaintEventHandler(this.TimeLineTimeBox_Paint);
            // 
            // TimeLineGraphBox
            // 
            this.TimeLineGraphBox.Anchor             = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.TimeLineGraphBox.BackColor          = System.Drawing.Color.FromArgb(((int)(((byte)(68)))), ((int)(((byte)(68)))), ((int)(((byte)(68)))));
            this.TimeLineGraphBox.Location           = new System.Drawing.Point(0, 16);
            this.TimeLineGraphBox.Margin             = new System.Windows.Forms.Padding(0);
            this.TimeLineGraphBox.Name               = "TimeLineGraphBox";
            this.TimeLineGraphBox.Size               = new System.Drawing.Size(700, 34);
            this.TimeLineGraphBox.TabIndex           = 0;
            this.TimeLineGraphBox.TabStop            = false;
            this.TimeLineGraphBox.MouseMove         += new System.Windows.Forms.MouseEventHandler(this.TimeLineGraphBox_MouseMove);
            this.TimeLineGraphBox.MouseDoubleClick  += new System.Windows.Forms.MouseEventHandler(this.TimeLineGraphBox_DMouseClick);
            this.TimeLineGraphBox.Paint             += new System.Windows.Forms.PaintEventHandler(this.TimeLineGraphBox_Paint);
            this.TimeLineGraphBox.MouseUp           += new System.Windows.Forms.MouseEventHandler(this.TimeLineGraphBox_MouseUp);
            this.TimeLineGraphBox.MouseDown         += new System.Windows.Forms.MouseEventHandler(this.TimeLineGraphBox_MouseDown);
            // CurSeekTimeLabel
            // 
            this.CurSeekTimeLabel.BackColor          = System.Drawing.Color.FromArgb(((int)(((byte)(19)))), ((int)(((byte)(19)))), ((int)(((byte)(19)))));
            this.CurSeekTimeLabel.ForeColor          = System.Drawing.Color.Transparent;
            this.CurSeekTimeLabel.Location           = new System.Drawing.Point(1, 26);
            this.CurSeekTimeLabel.Margin             = new System.Windows.Forms.Padding(0);
            this.CurSeekTimeLabel.Name               = "CurSeekTimeLabel";
            this.CurSeekTimeLabel.Size               = new System.Drawing.Size(118, 16);
            this.CurSeekTimeLabel.TabIndex           = 4;
            // 
            // TimeLineControl
            // 
            this.AutoScaleMode    = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor        = System.Drawing.Color.FromArgb(68, 68, 68);
            
            this.Controls.Add(this.CurSeekTimeLabel);
            this.Controls.Add(this.BackwardPlayIcon);
            this.Controls.Add(this.ForwardPlayIcon);
            this.Controls.Add(this.TimeMoveRightBtn);
            this.Controls.Add(this.TimeMoveLeftBtn);
            this.Controls.Add(this.TimeLineTimeBox);
            this.Controls.Add(this.TimeLineGraphBox);
            
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name             = "TimeLineControl";
            this.Size             = new System.Drawing.Size(700, 50);

            Load                 += new System.EventHandler(TimeLineControl_Load);
            this.Resize          += new System.EventHandler(this.TimeLineControl_Resize);
            
            ((System.ComponentModel.ISupportInitialize)(this.TimeLineTimeBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TimeLineGraphBox)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.PictureBox     TimeLineGraphBox;
        private System.Windows.Forms.PictureBox     TimeLineTimeBox;
        private System.Windows.Forms.Timer          timer1;        
        private CustomButtonEx                      TimeMoveLeftBtn;        //Timeline에서 왼쪽으로 이동 버튼
        private CustomButtonEx                      TimeMoveRightBtn;       //Timeline에서 오른쪽으로 이동 버튼
        private CustomButtonEx                      ForwardPlayIcon;        //Play 중일때 아이콘
        private CustomButtonEx                      BackwardPlayIcon;       //Rewind 중일때 아이콘
        private SeekTimeLabel                       CurSeekTimeLabel;       //Timeline에서 현재 재생되는 Time 표시 Label

    }
}
