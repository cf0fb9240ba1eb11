using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;


namespace CommonCustomControlLib
{
	#region CIPTextBox
    public partial class CustomIPInputBox
    {
        #region Private Functions
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);

            if (_BackgroundImageSet != null)
            {
                if (_BackgroundImageSet[0] != null)
                {
                    _BackgroundImageSet[0].Dispose();
                    _BackgroundImageSet[0] = null;
                }
                if (_BackgroundImageSet[1] != null)
                {
                    _BackgroundImageSet[1].Dispose();
                    _BackgroundImageSet[1] = null;
                }
                if (_BackgroundImageSet[2] != null)
                {
                    _BackgroundImageSet[2].Dispose();
                    _BackgroundImageSet[2] = null;
                }
                if (_BackgroundImageSet.Length > 3 && _BackgroundImageSet[3] != null)
                {
                    _BackgroundImageSet[3].Dispose();
                    _BackgroundImageSet[3] = null;
                }
            }
            _ForeColorSet = null;
            txtIpBox = null;
            if (_ControlImage != null)
            {
                _ControlImage.Dispose();
                _ControlImage = null;
            }
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>

        private void InitializeComponent()
        {
			this.txtIpBox = new IPTextBox();
			this.SuspendLayout();
			// 
			// txtIpBox
			// 
			this.txtIpBox.BackColor = System.Drawing.SystemColors.Window;
            this.txtIpBox.Location = new System.Drawing.Point(0, 0);
            this.txtIpBox.Name = "txtIpBox";
			this.txtIpBox.TabIndex = 0;
            this.txtIpBox.Size = new System.Drawing.Size(128, 18);
            this.txtIpBox.Text = "...";
			this.txtIpBox.OnClickIPTextBox += new EventHandler(CustomIPInputBox_OnClickTextBox);
			this.txtIpBox.TextChanged += new System.EventHandler(this.txtIpBox_TextChanged);
			this.txtIpBox.MouseDown += new MouseEventHandler(this.CustomIPInputBox_MouseDown);
			this.txtIpBox.MouseEnter += new EventHandler(this.CustomIPInputBox_MouseEnter);
			this.txtIpBox.MouseLeave += new EventHandler(this.CustomIPInputBox_MouseLeave);
			this.txtIpBox.MouseUp += new MouseEventHandler(this.CustomIPInputBox_MouseUp);
            this.Controls.Add(this.txtIpBox);
			// 
			// CustomIPInputBox
			// 
            this.EnabledChanged += new EventHandler(this.CustomIPInputBox_EnabledChanged);
            this.SizeChanged += new EventHandler(CustomIPInputBox_SizeChanged);
			this.VisibleChanged += new EventHandler(this.CustomIPInputBox_VisibleChanged);
			this.Click += new EventHandler(this.CustomIPInputBox_Click);
			this.MouseDown += new MouseEventHandler(this.CustomIPInputBox_MouseDown);
			this.MouseEnter += new EventHandler(this.CustomIPInputBox_MouseEnter);
			this.MouseLeave += new EventHandler(this.CustomIPInputBox_MouseLeave);
			this.MouseUp += new MouseEventHandler(this.CustomIPInputBox_MouseUp);
			this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
	#endregion
}
