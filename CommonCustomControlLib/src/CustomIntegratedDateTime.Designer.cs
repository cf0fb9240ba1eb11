using CommonCustomControlLib.CustomControls;
using System.Windows.Forms;
using System;
using System.ComponentModel;
using System.Drawing;

namespace CommonCustomControlLib
{
	public partial class CustomIntegratedDateTime : System.Windows.Forms.UserControl
	{

#region Windows Form Designer generated code
		//UserControl overrides dispose to clean up the component list.
		[System.Diagnostics.DebuggerNonUserCode()]protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if ((components != null)) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		//Required by the Windows Form Designer
		private System.ComponentModel.IContainer components;

		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.  
		//Do not modify it using the code editor.
		[System.Diagnostics.DebuggerStepThrough()]private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomIntegratedDateTime));
            this.m_btnUp = new CustomButtonEx();
            this.m_btnDown = new CustomButtonEx();
            this.customDateTimePicker1 = new CommonCustomControlLib.CustomDateTimePicker.CustomDateTimePicker();
            this.customCalendarPicker1 = new CommonCustomControlLib.CustomDateTimePicker.CustomCalendarPicker();
            this.SuspendLayout();
            // 
            // m_btnUp
            // 

            this.m_btnUp.BackgroundImageSet = new System.Drawing.Image[] {
            null,
            null,
            null,
            CommonCustomControlLib.Properties.Resources.bottomframe_search_spin_up};
            this.m_btnUp.BtnSelected = false;
            this.m_btnUp.ButtonState = 0;
            this.m_btnUp.ButtonToggled = false;
            this.m_btnUp.ISToggle = false;
            this.m_btnUp.Location = new System.Drawing.Point(173, 2);
            this.m_btnUp.ManualStateChange = false;
            this.m_btnUp.Name = "m_btnUp";
            this.m_btnUp.Size = new System.Drawing.Size(23, 11);
            this.m_btnUp.Style = 0;
            this.m_btnUp.TabIndex = 3;
            this.m_btnUp.Text = "customButtonEx2";
            this.m_btnUp.ToggleON = false;
            this.m_btnUp.ToolTipText = "";
            this.m_btnUp.UseVisualStyleBackColor = true;
            this.m_btnUp.Click += new System.EventHandler(this.BtnUp_Click);
            // 
            // m_btnDown
            // 
            this.m_btnDown.BackColor = System.Drawing.SystemColors.Control;
            this.m_btnDown.BackgroundImageSet = new System.Drawing.Image[] {
            null,
            null,
            null,
            CommonCustomControlLib.Properties.Resources.bottomframe_search_spin_down};
            this.m_btnDown.BtnSelected = false;
            this.m_btnDown.ButtonState = 0;
            this.m_btnDown.ButtonToggled = false;
            this.m_btnDown.ISToggle = false;
            this.m_btnDown.Location = new System.Drawing.Point(173, 14);
            this.m_btnDown.ManualStateChange = false;
            this.m_btnDown.Name = "m_btnDown";
            this.m_btnDown.Size = new System.Drawing.Size(23, 11);
            this.m_btnDown.Style = 0;
            this.m_btnDown.TabIndex = 2;
            this.m_btnDown.Text = "customButtonEx1";
            this.m_btnDown.ToggleON = false;
            this.m_btnDown.ToolTipText = "";
            this.m_btnDown.UseVisualStyleBackColor = false;
            this.m_btnDown.Click += new System.EventHandler(this.BtnDown_Click);

            // 
            // customDateTimePicker1
            // 
            this.customDateTimePicker1.Location = new System.Drawing.Point(83, 2);
            this.customDateTimePicker1.Name = "customDateTimePicker1";
            this.customDateTimePicker1.Size = new System.Drawing.Size(84, 24);
            this.customDateTimePicker1.SpinDownBackgroundImageSet = new System.Drawing.Image[] {
            null,
            null,
            null,
            ((System.Drawing.Image)(resources.GetObject("customDateTimePicker1.SpinDownBackgroundImageSet")))};
            this.customDateTimePicker1.SpinDownLocation = new System.Drawing.Point(59, 11);
            this.customDateTimePicker1.SpinUpBackgroundImageSet = new System.Drawing.Image[] {
            null,
            null,
            null,
            ((System.Drawing.Image)(resources.GetObject("customDateTimePicker1.SpinUpBackgroundImageSet")))};
            this.customDateTimePicker1.SpinUpBtSize = new System.Drawing.Size(23, 11);
            this.customDateTimePicker1.Style = 0;
            this.customDateTimePicker1.TabIndex = 1;
            this.customDateTimePicker1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.DateTime_MouseClick);
            // 
            // customCalendarPicker1
            // 
            this.customCalendarPicker1.Location = new System.Drawing.Point(3, 3);
            this.customCalendarPicker1.Name = "customCalendarPicker1";
            this.customCalendarPicker1.Size = new System.Drawing.Size(74, 23);
            this.customCalendarPicker1.TabIndex = 0;
            this.customCalendarPicker1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Calendar_MouseClick);
            // 
            // CustomIntegratedDateTime
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_btnUp);
            this.Controls.Add(this.m_btnDown);
            this.Controls.Add(this.customDateTimePicker1);
            this.Controls.Add(this.customCalendarPicker1);
            this.Name = "CustomIntegratedDateTime";
            this.Size = new System.Drawing.Size(204, 29);
            this.ResumeLayout(false);

		}
		#endregion

		private CommonCustomControlLib.CustomDateTimePicker.CustomCalendarPicker customCalendarPicker1;
		private CommonCustomControlLib.CustomDateTimePicker.CustomDateTimePicker customDateTimePicker1;
		private CustomButtonEx m_btnDown;
		private CustomButtonEx m_btnUp;

	}


}
