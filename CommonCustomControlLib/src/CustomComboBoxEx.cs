/*
 * Extends CustomComboBox with a numbered visual style and two index-checked text lookups over the
 * base's _ObjectList. Assigning Style stores the number in both _Sytle and the base's m_nStyle,
 * then loads one of three fixed sets of resource images, colors and settings into base properties.
 * Both constructors go through Style, so a new control is already skinned, and the lookups return
 * an empty string rather than throwing on a bad index.
 */
using System.Windows.Forms;
using System.Drawing;

namespace CommonCustomControlLib
{
    public class CustomComboBoxEx : CustomComboBox
    {
        /// <summary>
        /// Backing value for Style; only the Style setter writes it, always together with m_nStyle.
        /// </summary>
        private int _Sytle;

        /// <summary>
        /// Applies style 0 after the base constructor runs, so the control starts with the first
        /// skin.
        /// </summary>
        public CustomComboBoxEx()
            : base()
        {
            Style = 0;
        }

        /// <summary>
        /// The number goes to the base constructor first and then through the Style setter, so the
        /// skin below is applied after the base constructor has finished.
        /// </summary>
        public CustomComboBoxEx(int stlye)
            : base(stlye)
        {
            Style = stlye;
        }


        /// <summary>
        /// Gives the ToString of the _ObjectList entry at SelectedIndex, or an empty string when
        /// the list is empty or the index is outside it.
        /// </summary>
        public string GetSelectedItemText()
        {
            if (_ObjectList.Count > 0)
            {
                // Both bounds are needed because SelectedIndex may be -1 with nothing selected;
                // with 3 entries only 0, 1 and 2 reach the lookup.
                if (this.SelectedIndex < _ObjectList.Count && this.SelectedIndex >= 0)
                {
                    return this._ObjectList[this.SelectedIndex].ToString();
                }
                else
                {
                    return "";
                }
            }
            else
            {
                string nullstr = "";

                return nullstr;
            }
        }

        /// <summary>
        /// Same guard for a caller-supplied index: with 2 entries, nIndex 1 returns the second
        /// entry's text, while 2 or -1 return an empty string.
        /// </summary>
        public string GetItemText( int nIndex)
        {
            if (_ObjectList.Count > nIndex && nIndex >= 0)
            {
                return _ObjectList[nIndex].ToString();
            }
            else
            {
                string nullstr = "";

                return nullstr;
            }
        }

        public int Style
        {
            get { return _Sytle; }
            set
            {
                // The number is stored in both fields before the switch, so it is kept even when
                // no case matches.
                _Sytle = value;
                this.m_nStyle = _Sytle;

                // A value other than 0, 1 or 2 matches no case and changes no images or colors,
                // leaving the previous skin in place.
                switch (_Sytle)
                {
                    // Normal
                    case 0:
                        //---------------------------
                        //
                        //Normal型の画像をセット
                        //
                        //-----------------------------

                        //背景
                        this.BackgroundImageSet = new Image[] {
                            CommonCustomControlLib.Properties.Resources.bottomframe_search_input_left,
                            CommonCustomControlLib.Properties.Resources.bottomframe_search_input_center
                            };

                        //ドロップダウン部分
                        this.DropDownAreaImageSet = new Image[]{
                            null,
                            CommonCustomControlLib.Properties.Resources.bottomframe_search_dropdown
                            };

                        // Cases 0 and 1 each give four colors here in the same order, differing
                        // only in values; case 2 does not assign this property.
                        this.DropDownListColor = new Color[] { 
                            
                            Color.FromArgb(94, 94, 94), 
                            Color.FromArgb(44, 44, 44),
                            Color.FromArgb(69, 69, 69),
                            Color.FromArgb(0, 110, 224)


                        };


                        this.ForeColorSet = new Color[]{ 
                            /* Normal */    Color.FromArgb(0,0,0), 
                            /* Focused */   Color.FromArgb(0,0,0),
                            /* Hot     */   Color.FromArgb(0,0,0),
                            /* Disabled */ Color.FromArgb(153,153,153),
                        };

                        // Cases 0 and 1 set the same margin, the same scroll-bar images and enable
                        // search; only their backgrounds, drop-down images and list colors differ.
                        this.HorizontalMargin = 10;

                        this.ScrollAreaImage = CommonCustomControlLib.Properties.Resources.popup_scroll_area_bg;
                        this.ThumbBottomImage = CommonCustomControlLib.Properties.Resources.popup_scroll_control_bottom;
                        this.ThumbBottomSpanImage = CommonCustomControlLib.Properties.Resources.popup_scroll_control_bg;
                        this.ThumbMiddleImage = CommonCustomControlLib.Properties.Resources.popup_scroll_control_dot;
                        this.ThumbTopImage = CommonCustomControlLib.Properties.Resources.popup_scroll_control_top;
                        this.ThumbTopSpanImage = CommonCustomControlLib.Properties.Resources.popup_scroll_control_bg;
                        this.SearchEnabled = true;
                        break;
                    // non selectable
                    case 1:

                        //---------------------------
                        //
                        //Non Selectable型の画像をセット
                        //
                        //-----------------------------

                        //背景
                        this.BackgroundImageSet = new Image[] {
                            CommonCustomControlLib.Properties.Resources.popup_inputbox_left,
                            CommonCustomControlLib.Properties.Resources.popup_inputbox_center
                            };

                        //ドロップダウン部分
                        this.DropDownAreaImageSet = new Image[]{
                            null,
                            CommonCustomControlLib.Properties.Resources.popup_input_dropdown_btn
                            };

                        this.DropDownListColor = new Color[] { 
                            
                            Color.FromArgb(205, 205, 205), 
                            Color.FromArgb(177, 177, 177),
                            Color.FromArgb(220, 220, 220),
                            Color.FromArgb(31, 141, 226)


                        };


                        this.ForeColorSet = new Color[]{ 
                            /* Normal */    Color.FromArgb(0,0,0), 
                            /* Focused */   Color.FromArgb(0,0,0),
                            /* Hot     */   Color.FromArgb(0,0,0),
                            /* Disabled */ Color.FromArgb(153,153,153),
                        };

                        this.HorizontalMargin = 10;

                        this.ScrollAreaImage = CommonCustomControlLib.Properties.Resources.popup_scroll_area_bg;
                        this.ThumbBottomImage = CommonCustomControlLib.Properties.Resources.popup_scroll_control_bottom;
                        this.ThumbBottomSpanImage = CommonCustomControlLib.Properties.Resources.popup_scroll_control_bg;
                        this.ThumbMiddleImage = CommonCustomControlLib.Properties.Resources.popup_scroll_control_dot;
                        this.ThumbTopImage = CommonCustomControlLib.Properties.Resources.popup_scroll_control_top;
                        this.ThumbTopSpanImage = CommonCustomControlLib.Properties.Resources.popup_scroll_control_bg;
                        this.SearchEnabled = true;
                        break;

                    // Style 2 leaves DropDownListColor, HorizontalMargin, the scroll images and
                    // SearchEnabled untouched, so they keep earlier values, including ones left by
                    // a previous Style. Its background set has three images where the other styles
                    // have two.
                    case 2:

                        //---------------------------
                        //
                        //Document Mode　ドロップダウンボタンをセット
                        //
                        //-----------------------------

                        //背景
                        this.BackgroundImageSet = new Image[] {
                            CommonCustomControlLib.Properties.Resources.header_livetab_normal_left,
                            CommonCustomControlLib.Properties.Resources.header_livetab_normal_center,
                            CommonCustomControlLib.Properties.Resources.header_livetab_normal_right
                            };

                        //ドロップダウン部分
                        this.DropDownAreaImageSet = new Image[]{
                            null,
                            CommonCustomControlLib.Properties.Resources.header_livetab_btn_normal
                            };


                        // Only style 2 replaces the font, and setting Style back to 0 or 1 later
                        // does not restore it.
                        this.Font = new Font("Tahoma", 9F); ;


                        this.ForeColorSet = new Color[]{ 
                            /* Normal */    Color.FromArgb(255,255,255), 
                            /* Focused */   Color.FromArgb(255,255,255),
                            /* Hot     */   Color.FromArgb(255,255,255),
                            /* Disabled */ Color.FromArgb(255,255,255),
                        };
                        break;
                }
            }
        }
    }
}
