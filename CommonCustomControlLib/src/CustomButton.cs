using System;
using System.Drawing;
using System.Windows.Forms;

namespace CommonCustomControlLib
{
    /// <summary>
    /// Button drawn from its BackgroundImageSet: slot 3 holds a strip of four frames side by side
    /// (normal, hover, pressed, disabled) cut by Width / 4; without it slots 0 to 2 are whole
    /// pictures of the first three states. A toggle button stays pressed while ButtonToggled.
    /// </summary>
    public class CustomButton : Button
    {
        public enum ButtonStates
        {
            Released = 0,
            Hover = 1,
            Pressed = 2,
            Disabled = 3,
        }

        private Image[] _BackgroundImageSet = new Image[4];
        private ToolTip _ToolTip = new ToolTip();
        private string _ToolTipText = "";

        /// <summary>
        /// With ManualStateChange set the mouse does not change ButtonState; the owner sets it.
        /// </summary>
        public bool ManualStateChange { get; set; }
        public bool ButtonToggled { get; set; }
        public bool BtnSelected { get; set; }
        public ButtonStates ButtonState { get; set; }

        public CustomButton()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
        }

        public Image[] BackgroundImageSet
        {
            get { return _BackgroundImageSet; }
            set { _BackgroundImageSet = value ?? new Image[4]; Invalidate(); }
        }

        public string ToolTipText
        {
            get { return _ToolTipText; }
            set { _ToolTipText = value ?? ""; _ToolTip.SetToolTip(this, _ToolTipText); }
        }

        /// <summary>
        /// Frame drawn now: disabled, pressed (also while toggled or selected), hover or normal.
        /// </summary>
        protected int DrawState
        {
            get
            {
                if (!Enabled)
                    return 3;
                if (ButtonToggled || BtnSelected)
                    return 2;
                return (int)ButtonState > 2 ? 0 : (int)ButtonState;
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            SetMouseState(ButtonStates.Hover);
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            SetMouseState(ButtonStates.Released);
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            SetMouseState(ButtonStates.Pressed);
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            SetMouseState(ClientRectangle.Contains(e.Location) ? ButtonStates.Hover : ButtonStates.Released);
            base.OnMouseUp(e);
        }

        private void SetMouseState(ButtonStates state)
        {
            if (ManualStateChange)
                return;
            ButtonState = state;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            int nState = DrawState;
            Image strip = _BackgroundImageSet.Length > 3 ? _BackgroundImageSet[3] : null;
            if (strip != null)
            {
                int w = strip.Width / 4;
                CustomControlLib.DrawImage(e.Graphics, strip, 0, 0, Width, Height, w * nState, 0, w, strip.Height);
            }
            else if (nState < 3 && _BackgroundImageSet[nState] != null)
            {
                e.Graphics.DrawImage(_BackgroundImageSet[nState], ClientRectangle);
            }
            OnPaintText(e);
        }

        /// <summary>
        /// Draws nothing; buttons that show a caption draw it here.
        /// </summary>
        protected virtual void OnPaintText(PaintEventArgs e)
        {
        }
    }

    public enum CtrButtonState
    {
        Enabled = 0,
        Disabled = 1,
    }

    /// <summary>
    /// Skinned button with a caption; BtnClick follows Click.
    /// </summary>
    public class CustomTextButtonEx : CustomButton
    {
        public event EventHandler BtnClick;

        public new CtrButtonState ButtonState
        {
            get { return Enabled ? CtrButtonState.Enabled : CtrButtonState.Disabled; }
            set { Enabled = value == CtrButtonState.Enabled; }
        }

        public uint Style { get; set; }

        /// <summary>
        /// Where the caption goes; an empty rectangle centres it on the button.
        /// </summary>
        public Rectangle TextBounds { get; set; }

        public Color TransparentColor { get; set; }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (BtnClick != null)
                BtnClick(this, e);
        }

        protected override void OnPaintText(PaintEventArgs e)
        {
            Rectangle rc = ClientRectangle;
            TextRenderer.DrawText(e.Graphics, Text, Font, rc, Enabled ? ForeColor : SystemColors.GrayText,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
