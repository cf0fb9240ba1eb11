/*
 * A WinForms button that swaps its Image among four caller-assigned images as its enabled state
 * and mouse state change. Each override sets Image only when the matching image field is non-null
 * and, for mouse events, only while the button is enabled. It then passes the event on to the base
 * Button, so normal click and event handling still run.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CommonCustomControlLib
{
    public class ButtonEx : Button
    {
        public Image NormalImage = null;
        public Image DisableImage = null;
        public Image OverImage = null;
        public Image PressImage = null;

        public ButtonEx() : base() { }

        protected override void OnEnabledChanged(System.EventArgs e)
        {
            // Both images must be set. If either is null, enabling or disabling leaves the current
            // Image as it is.
            if (NormalImage != null && DisableImage != null)
            {
                if (this.Enabled)
                    this.Image = NormalImage;
                else
                    this.Image = DisableImage;
            }

            base.OnEnabledChanged(e);
        }

        /// <summary>
        /// Release and leave both go back to NormalImage, so a press or hover image does not stay
        /// shown after the pointer is released or moves away.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            if (NormalImage != null)
            {
                if (this.Enabled)
                    this.Image = NormalImage;
            }

            base.OnMouseUp(mevent);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            if (NormalImage != null)
            {
                if (this.Enabled)
                    this.Image = NormalImage;
            }

            base.OnMouseLeave(e);
        }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            if (OverImage != null)
            {
                if (this.Enabled)
                    this.Image = OverImage;
            }

            base.OnMouseEnter(e);
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            if (PressImage != null)
            {
                if (this.Enabled)
                    this.Image = PressImage;
            }

            base.OnMouseDown(mevent);
        }

        protected override void OnMouseHover(System.EventArgs e)
        {
            base.OnMouseHover(e);
        }
    }
}
