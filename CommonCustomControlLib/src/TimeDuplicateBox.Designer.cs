#region Using

using System.Drawing;
using System.ComponentModel;

using System.Windows.Forms;

#endregion

namespace CommonCustomControlLib
{
    public class TimeDuplicateBox : Form
    {
        #region Fields

        private System.ComponentModel.IContainer components;

        private RadioButton UnderDSTRadioBtn;
        private RadioButton OutofDSTRadioBtn;
        private int m_nDSTMode;
        private bool   m_bInit;
        #endregion

        #region Constructors

        public TimeDuplicateBox()
        {
            m_bInit = false;
            m_nDSTMode = 0;
            InitializeComponent();
            this.Location = PointToClient(System.Windows.Forms.Cursor.Position);
        }

        #endregion

        #region Member Functions

        public void SetDSTTimeList()
        {
            m_bInit = true;
        }
        public int GetDSTIndex()
        {
            return m_nDSTMode;
        }
        public void SetDuplicateTimeList()
        {
        }
       

        #endregion

        #region Event Handlers


        private void TimeDuplicateBox_Paint(object sender, PaintEventArgs e)
        {
             Pen p = new Pen(Color.Black);
             e.Graphics.DrawLine(p, 0, 0,this.Width,0);
             p.Dispose();
        }

        private void UnderDSTRadioBtn_MouseClick(object sender, MouseEventArgs e)
        {
            if (m_bInit == true)
            {
                UnderDSTRadioBtn.Checked = true;
                OutofDSTRadioBtn.Checked = false;
                m_nDSTMode = 0;
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void OutofDSTRadioBtn_MouseClick(object sender, MouseEventArgs e)
        {
            if (m_bInit == true)
            {
                UnderDSTRadioBtn.Checked = false;
                OutofDSTRadioBtn.Checked = true;
                m_nDSTMode = 1;
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        #endregion

        #region Designer Additions

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                this.UnderDSTRadioBtn.MouseClick += new System.Windows.Forms.MouseEventHandler(this.UnderDSTRadioBtn_MouseClick);
                this.OutofDSTRadioBtn.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OutofDSTRadioBtn_MouseClick);
                this.Paint += new PaintEventHandler(this.TimeDuplicateBox_Paint);
              
            }
            base.Dispose(disposing);

            
        }

        private void InitializeComponent()
        {
            this.UnderDSTRadioBtn = new System.Windows.Forms.RadioButton();
            this.OutofDSTRadioBtn = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();

            // 
            // UnderDSTRadioBtn
            //
            this.UnderDSTRadioBtn.AutoSize = true;
            this.UnderDSTRadioBtn.BackColor = System.Drawing.Color.Transparent;
            this.UnderDSTRadioBtn.Location = new System.Drawing.Point(11, 4);
            this.UnderDSTRadioBtn.Name = "UnderDSTRadioBtn";
            this.UnderDSTRadioBtn.Size = new System.Drawing.Size(88, 16);
            this.UnderDSTRadioBtn.TabIndex = 3;
            this.UnderDSTRadioBtn.TabStop = true;
            this.UnderDSTRadioBtn.Text = " Under DST";
            this.UnderDSTRadioBtn.UseVisualStyleBackColor = false;
            this.UnderDSTRadioBtn.MouseClick += new System.Windows.Forms.MouseEventHandler(this.UnderDSTRadioBtn_MouseClick);

            // 
            // OutofDSTRadioBtn
            //
            this.OutofDSTRadioBtn.AutoSize = true;
            this.OutofDSTRadioBtn.Location = new System.Drawing.Point(11, 29);
            this.OutofDSTRadioBtn.Name = "OutofDSTRadioBtn";
            this.OutofDSTRadioBtn.Size = new System.Drawing.Size(88, 16);
            this.OutofDSTRadioBtn.TabIndex = 4;
            this.OutofDSTRadioBtn.TabStop = true;
            this.OutofDSTRadioBtn.Text = " Out of DST";
            this.OutofDSTRadioBtn.UseVisualStyleBackColor = true;
            this.OutofDSTRadioBtn.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OutofDSTRadioBtn_MouseClick);

            // 
            // TimeDuplicateBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(205, 205, 205);
            this.ClientSize = new System.Drawing.Size(112, 47);
            this.ControlBox = false;
            this.Controls.Add(this.OutofDSTRadioBtn);
            this.Controls.Add(this.UnderDSTRadioBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "TimeDuplicateBox";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "TimeDuplicateBox";
            this.Paint += new PaintEventHandler(this.TimeDuplicateBox_Paint);

            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
