using System;
using System.Drawing;
using System.Windows.Forms;

namespace CommonCustomControlLib.CustomControls
{
    public enum tButtonState
    {
        Normal = 0,
        Hover = 1,
        Pressed = 2,
        Disabled = 3,
    }

    public enum tButtonStyle
    {
        Windows = 0,
    }

    /// <summary>
    /// Skinned button (see CustomButton) that can act as a toggle: with ISToggle set each click
    /// flips ToggleON, and a button that is on is drawn pressed.
    /// </summary>
    public class CustomButtonEx : CustomButton
    {
        public bool ISToggle { get; set; }
        public bool ToggleON { get; set; }
        public tButtonStyle Style { get; set; }

        public new tButtonState ButtonState
        {
            get { return (tButtonState)base.ButtonState; }
            set { base.ButtonState = (ButtonStates)value; Invalidate(); }
        }

        protected override void OnClick(EventArgs e)
        {
            if (ISToggle)
            {
                ToggleON = !ToggleON;
                ButtonToggled = ToggleON;
                Invalidate();
            }
            base.OnClick(e);
        }
    }
}
