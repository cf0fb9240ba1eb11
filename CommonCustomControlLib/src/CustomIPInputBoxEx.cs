/*
 * Presets the CustomIPInputBox look by number. Style 0, which the constructor applies, sets a
 * window-coloured background, the library's built-in left, centre and right input strips, and
 * black text for every state.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;


using CommonCustomControlLib.Properties;

namespace CommonCustomControlLib
{
    #region CIPTextBox
    public class CustomIPInputBoxEx : CustomIPInputBox
    {
        #region Private Declaration
        private int _Sytle;
        #endregion
        #region Public Declaration
        public CustomIPInputBoxEx()
            : base()
        {
            this.Style = 0;
        }

        #endregion
        #region Properties
        /// <summary>
        /// Any value other than 0 is stored but changes nothing, so the current images and colours
        /// stay. Each assignment of 0 builds new arrays and passes them to the base setters, which
        /// rebuild the frame once painting has started.
        /// </summary>
        public int Style
        {
            get { return this._Sytle; }
            set
            {
                this._Sytle = value;
                switch (this._Sytle)
                {
                    case 0:
                        this.BackColor = SystemColors.Window;
                        // The fourth slot stays null.
                        this.BackgroundImageSet = new Image[]{CommonCustomControlLib.Properties.Resources.setup_device_input_left, CommonCustomControlLib.Properties.Resources.setup_device_input_center
                        , CommonCustomControlLib.Properties.Resources.setup_device_input_right, null};
                        this.ForeColorSet = new Color[] { Color.Black, Color.Black, Color.Black, Color.Black };
                        break;
                    default:
                        break;
                }
            }
        }

        #endregion
        #region Public Functions

        #endregion

    }
    #endregion
}
