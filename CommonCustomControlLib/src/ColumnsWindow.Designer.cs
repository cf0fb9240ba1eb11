using System;
using CommonLib;

namespace CommonCustomControlLib
{
    partial class ColumnsWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private CustomTextButtonEx btn_Cancel;
        private CustomTextButtonEx btn_OK;
        private CustomCheckBoxEx m_cbType;
        private CustomCheckBoxEx m_cbDevice;
        private CustomCheckBoxEx m_cbUser;
        private CustomCheckBoxEx m_cbPCTime;
        private CustomCheckBoxEx m_cbDeviceTime;
        private CustomCheckBoxEx m_cbDescription;
        private CustomCheckBoxEx m_cbStatus;
        private CustomCheckBoxEx m_cbStatusDateTime;
        private CustomCheckBoxEx m_CkConfrimText;
        private CustomCheckBoxEx m_CkAlarmState;
        private CustomCheckBoxEx m_ckPriority;
        private CustomCheckBoxEx m_cbSystem;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_cbStatus = new CommonCustomControlLib.CustomCheckBoxEx();
            this.m_cbDescription = new CommonCustomControlLib.CustomCheckBoxEx();
            this.m_cbDeviceTime = new CommonCustomControlLib.CustomCheckBoxEx();
            this.m_cbPCTime = new CommonCustomControlLib.CustomCheckBoxEx();
            this.m_cbUser = new CommonCustomControlLib.CustomCheckBoxEx();
            this.m_cbDevice = new CommonCustomControlLib.CustomCheckBoxEx();
            this.m_cbType = new CommonCustomControlLib.CustomCheckBoxEx();
            this.btn_OK = new CommonCustomControlLib.CustomTextButtonEx();
            this.btn_Cancel = new CommonCustomControlLib.CustomTextButtonEx();
            this.m_cbStatusDateTime = new CommonCustomControlLib.CustomCheckBoxEx();
            this.m_CkAlarmState = new CommonCustomControlLib.CustomCheckBoxEx();
            this.m_CkConfrimText = new CommonCustomControlLib.CustomCheckBoxEx();
            this.m_ckPriority = new CommonCustomControlLib.CustomCheckBoxEx();
            this.m_cbSystem = new CommonCustomControlLib.CustomCheckBoxEx();
            this.FormHeader.SuspendLayout();
            this.FormBody.SuspendLayout();
            this.SuspendLayout();
            // 
            // FormHeader
            // 
            this.FormHeader.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(75)))), ((int)(((byte)(104)))));
            this.FormHeader.Location = new System.Drawing.Point(0, 0);
            this.FormHeader.Size = new System.Drawing.Size(454, 29);
            this.FormHeader.Paint += new System.Windows.Forms.PaintEventHandler(this.FormHeader_Paint);
            // 
            // FormBody
            // 
            this.FormBody.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(205)))), ((int)(((byte)(205)))), ((int)(((byte)(205)))));
            this.FormBody.Controls.Add(this.m_cbSystem);
            this.FormBody.Controls.Add(this.m_ckPriority);
            this.FormBody.Controls.Add(this.m_CkConfrimText);
            this.FormBody.Controls.Add(this.m_CkAlarmState);
            this.FormBody.Controls.Add(this.m_cbStatusDateTime);
            this.FormBody.Controls.Add(this.m_cbStatus);
            this.FormBody.Controls.Add(this.m_cbDescription);
            this.FormBody.Controls.Add(this.m_cbDeviceTime);
            this.FormBody.Controls.Add(this.m_cbPCTime);
            this.FormBody.Controls.Add(this.m_cbUser);
            this.FormBody.Controls.Add(this.m_cbDevice);
            this.FormBody.Controls.Add(this.m_cbType);
            this.FormBody.Controls.Add(this.btn_OK);
            this.FormBody.Controls.Add(this.btn_Cancel);
            this.FormBody.Location = new System.Drawing.Point(0, 29);
            this.FormBody.Size = new System.Drawing.Size(454, 339);
            // 
            // CloseButton
            // 
            this.CloseButton.Location = new System.Drawing.Point(427, 5);
            // 
            // MaximizeButton
            // 
            this.MaximizeButton.Location = new System.Drawing.Point(406, 5);
            // 
            // RestoreButton
            // 
            this.RestoreButton.Location = new System.Drawing.Point(406, 5);
            // 
            // MinimizeButton
            // 
            this.MinimizeButton.Location = new System.Drawing.Point(385, 5);
            // 
            // m_cbStatus
            // 
            this.m_cbStatus.AutoSize = true;
            this.m_cbStatus.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_cbStatus.Location = new System.Drawing.Point(22, 44);
            this.m_cbStatus.Name = "m_cbStatus";
            this.m_cbStatus.Size = new System.Drawing.Size(50, 18);
            this.m_cbStatus.Style = ((UInt32)(0u));
            this.m_cbStatus.TabIndex = 43;
            this.m_cbStatus.Text = "상태";
            this.m_cbStatus.UseVisualStyleBackColor = true;
            // 
            // m_cbType
            // 
            this.m_cbType.AutoSize = true;
            this.m_cbType.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_cbType.Location = new System.Drawing.Point(22, 67);
            this.m_cbType.Name = "m_cbType";
            this.m_cbType.Size = new System.Drawing.Size(50, 18);
            this.m_cbType.Style = ((UInt32)(0u));
            this.m_cbType.TabIndex = 37;
            this.m_cbType.Text = "형식";
            this.m_cbType.UseVisualStyleBackColor = true;
            // 
            // m_cbDescription
            // 
            this.m_cbDescription.AutoSize = true;
            this.m_cbDescription.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_cbDescription.Location = new System.Drawing.Point(22, 274);
            this.m_cbDescription.Name = "m_cbDescription";
            this.m_cbDescription.Size = new System.Drawing.Size(50, 18);
            this.m_cbDescription.Style = ((UInt32)(0u));
            this.m_cbDescription.TabIndex = 42;
            this.m_cbDescription.Text = "설명";
            this.m_cbDescription.UseVisualStyleBackColor = true;
            // 
            // m_cbDeviceTime
            // 
            this.m_cbDeviceTime.AutoSize = true;
            this.m_cbDeviceTime.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_cbDeviceTime.Location = new System.Drawing.Point(22, 183);
            this.m_cbDeviceTime.Name = "m_cbDeviceTime";
            this.m_cbDeviceTime.Size = new System.Drawing.Size(136, 18);
            this.m_cbDeviceTime.Style = ((UInt32)(0u));
            this.m_cbDeviceTime.TabIndex = 41;
            this.m_cbDeviceTime.Text = "발생시간 (디바이스)";
            this.m_cbDeviceTime.UseVisualStyleBackColor = true;
            // 
            // m_cbPCTime
            // 
            this.m_cbPCTime.AutoSize = true;
            this.m_cbPCTime.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_cbPCTime.Location = new System.Drawing.Point(22, 161);
            this.m_cbPCTime.Name = "m_cbPCTime";
            this.m_cbPCTime.Size = new System.Drawing.Size(74, 18);
            this.m_cbPCTime.Style = ((UInt32)(0u));
            this.m_cbPCTime.TabIndex = 40;
            this.m_cbPCTime.Text = "발생시간";
            this.m_cbPCTime.UseVisualStyleBackColor = true;
            // 
            // m_cbUser
            // 
            this.m_cbUser.AutoSize = true;
            this.m_cbUser.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_cbUser.Location = new System.Drawing.Point(22, 137);
            this.m_cbUser.Name = "m_cbUser";
            this.m_cbUser.Size = new System.Drawing.Size(62, 18);
            this.m_cbUser.Style = ((UInt32)(0u));
            this.m_cbUser.TabIndex = 39;
            this.m_cbUser.Text = "사용자";
            this.m_cbUser.UseVisualStyleBackColor = true;
            // 
            // m_cbDevice
            // 
            this.m_cbDevice.AutoSize = true;
            this.m_cbDevice.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_cbDevice.Location = new System.Drawing.Point(22, 113);
            this.m_cbDevice.Name = "m_cbDevice";
            this.m_cbDevice.Size = new System.Drawing.Size(74, 18);
            this.m_cbDevice.Style = ((UInt32)(0u));
            this.m_cbDevice.TabIndex = 38;
            this.m_cbDevice.Text = "디바이스";
            this.m_cbDevice.UseVisualStyleBackColor = true;
            // 
            // btn_OK
            // 
            this.btn_OK.ButtonState = ((CommonCustomControlLib.CtrButtonState)(CommonCustomControlLib.CtrButtonState.Enabled));
            this.btn_OK.ButtonToggled = false;
            this.btn_OK.Font = new System.Drawing.Font("Tahoma", 8.75F);
            this.btn_OK.Location = new System.Drawing.Point(117, 304);
            this.btn_OK.ManualStateChange = false;
            this.btn_OK.MaximumSize = new System.Drawing.Size(87, 25);
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.Size = new System.Drawing.Size(87, 25);
            this.btn_OK.Style = ((UInt32)(0u));
            this.btn_OK.TabIndex = 35;
            this.btn_OK.Text = "확인";
            this.btn_OK.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btn_OK.TextBounds = new System.Drawing.Rectangle(0, 5, 30, 15);
            this.btn_OK.TransparentColor = System.Drawing.Color.Empty;
            this.btn_OK.UseVisualStyleBackColor = true;
            this.btn_OK.BtnClick += new System.EventHandler(this.btn_OK_Click);
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.ButtonState = ((CommonCustomControlLib.CtrButtonState)(CommonCustomControlLib.CtrButtonState.Enabled));
            this.btn_Cancel.ButtonToggled = false;
            this.btn_Cancel.Font = new System.Drawing.Font("Tahoma", 8.75F);
            this.btn_Cancel.Location = new System.Drawing.Point(229, 303);
            this.btn_Cancel.ManualStateChange = false;
            this.btn_Cancel.MaximumSize = new System.Drawing.Size(87, 25);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(87, 25);
            this.btn_Cancel.Style = ((UInt32)(0u));
            this.btn_Cancel.TabIndex = 36;
            this.btn_Cancel.Text = "취소";
            this.btn_Cancel.TextBounds = new System.Drawing.Rectangle(0, 5, 30, 15);
            this.btn_Cancel.TransparentColor = System.Drawing.Color.Empty;
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.BtnClick += new System.EventHandler(this.btn_Cancel_Click);
            // 
            // m_cbStatusDateTime
            // 
            this.m_cbStatusDateTime.AutoSize = true;
            this.m_cbStatusDateTime.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_cbStatusDateTime.Location = new System.Drawing.Point(22, 207);
            this.m_cbStatusDateTime.Name = "m_cbStatusDateTime";
            this.m_cbStatusDateTime.Size = new System.Drawing.Size(74, 18);
            this.m_cbStatusDateTime.Style = ((UInt32)(0u));
            this.m_cbStatusDateTime.TabIndex = 44;
            this.m_cbStatusDateTime.Text = "조치시간";
            this.m_cbStatusDateTime.UseVisualStyleBackColor = true;
            // 
            // m_CkAlarmState
            // 
            this.m_CkAlarmState.AutoSize = true;
            this.m_CkAlarmState.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_CkAlarmState.Location = new System.Drawing.Point(22, 228);
            this.m_CkAlarmState.Name = "m_CkAlarmState";
            this.m_CkAlarmState.Size = new System.Drawing.Size(106, 18);
            this.m_CkAlarmState.Style = ((UInt32)(0u));
            this.m_CkAlarmState.TabIndex = 45;
            this.m_CkAlarmState.Text = "경보 상황 내역";
            this.m_CkAlarmState.UseVisualStyleBackColor = true;
            // 
            // m_CkConfrimText
            // 
            this.m_CkConfrimText.AutoSize = true;
            this.m_CkConfrimText.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_CkConfrimText.Location = new System.Drawing.Point(22, 251);
            this.m_CkConfrimText.Name = "m_CkConfrimText";
            this.m_CkConfrimText.Size = new System.Drawing.Size(78, 18);
            this.m_CkConfrimText.Style = ((UInt32)(0u));
            this.m_CkConfrimText.TabIndex = 46;
            this.m_CkConfrimText.Text = "조치 내역";
            this.m_CkConfrimText.UseVisualStyleBackColor = true;
            // 
            // m_ckPriority
            // 
            this.m_ckPriority.AutoSize = true;
            this.m_ckPriority.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_ckPriority.Location = new System.Drawing.Point(21, 91);
            this.m_ckPriority.Name = "m_ckPriority";
            this.m_ckPriority.Size = new System.Drawing.Size(74, 18);
            this.m_ckPriority.Style = ((UInt32)(0u));
            this.m_ckPriority.TabIndex = 47;
            this.m_ckPriority.Text = "우선순위";
            this.m_ckPriority.UseVisualStyleBackColor = true;
            // 
            // m_cbSystem
            // 
            this.m_cbSystem.AutoSize = true;
            this.m_cbSystem.Font = new System.Drawing.Font("Tahoma", 9F);
            this.m_cbSystem.Location = new System.Drawing.Point(22, 20);
            this.m_cbSystem.Name = "m_cbSystem";
            this.m_cbSystem.Size = new System.Drawing.Size(50, 18);
            this.m_cbSystem.Style = ((UInt32)(0u));
            this.m_cbSystem.TabIndex = 48;
            this.m_cbSystem.Text = "설명";
            this.m_cbSystem.UseVisualStyleBackColor = true;
            // 
            // ColumnsWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(454, 368);
            this.CloseButtonImageSet = global::CommonCustomControlLib.Properties.Resources.popup_close_btn;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ColumnsWindow";
            this.Resizable = false;
            this.Text = "ColumnsWindow";
            this.Load += new System.EventHandler(this.ColumnsWindow_Load);
            this.FormHeader.ResumeLayout(false);
            this.FormBody.ResumeLayout(false);
            this.FormBody.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
