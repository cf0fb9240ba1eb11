/*
 * Forwards the inner IP box's click notification as this panel's own OnClickIPTextBox event, with
 * the panel as sender, then requests a repaint.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;


namespace CommonCustomControlLib
{
	#region CIPTextBox
    public partial class CustomIPInputBox
    {
        #region NewDelegate
        public event EventHandler OnClickIPTextBox;
        #endregion

        #region Private Functions
        private void CustomIPInputBox_OnClickTextBox(object sender, EventArgs e)
        {
            if (this.OnClickIPTextBox != null)
                this.OnClickIPTextBox(this, EventArgs.Empty);

            this.Invalidate();
        }
        #endregion
    }
	#endregion
}
