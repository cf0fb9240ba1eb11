using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;


namespace CommonCustomControlLib
{
	#region CIPTextBox
    public partial class CustomIPInputBox:Panel
    {
        #region Private Functions
        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion
        #endregion
    }


	#endregion
}
