/*
 * Style stores the frame style number, and values 1 and 2 also switch the inner box to multi-line,
 * sized 270x90 for 1 and 270x40 for 2.
 */
using System.Windows.Forms;

namespace CommonCustomControlLib
{
    public class CustomTextBoxEx : CustomTextBox
    {
        public CustomTextBoxEx()
        {
            this.Style = 0;
        }

        public int Style
        {
            get
            {
                return this._Sytle;
            }
            set
            {
                this._Sytle = value;
                switch (this._Sytle)
                {
                    case 1:
                        this.MultiLine = true;
                        return;

                    case 2:
                        break;

                    default:
                        return;
                }
                this.MultiLine = true;
                this.Size2 = true;
            }
        }
    }
}
