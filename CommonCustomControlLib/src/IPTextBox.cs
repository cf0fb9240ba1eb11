using System;
using System.Windows.Forms;

namespace CommonCustomControlLib
{
    /// <summary>
    /// Borderless box of CustomIPInputBox holding an IPv4 address as four parts "a.b.c.d" (an
    /// empty address is "..."). Only digits and dots are typed in; a text with more than four
    /// parts, a part that is not a number or a part over 255 is refused and the box keeps its
    /// previous text without raising TextChanged.
    /// </summary>
    public class IPTextBox : TextBox
    {
        public event EventHandler OnClickIPTextBox;

        private string _ValidText = "...";
        private bool _Restoring = false;

        public IPTextBox()
        {
            BorderStyle = BorderStyle.None;
        }

        /// <summary>
        /// True when each of the at most four dot-separated parts is empty or a number 0-255.
        /// </summary>
        public static bool IsValidAddress(string strText)
        {
            string[] parts = strText.Split('.');
            if (parts.Length > 4)
                return false;
            foreach (string part in parts)
            {
                int nValue;
                if (part.Length > 0 && (part.Length > 3 || !int.TryParse(part, out nValue) || nValue < 0 || nValue > 255 || part[0] == '-' || part[0] == '+'))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A dot typed when the address already has its three dots moves the caret into the next
        /// part instead; anything but digits, dots and control keys is dropped.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (!char.IsDigit(e.KeyChar) && e.KeyChar != '.' && !char.IsControl(e.KeyChar))
                e.Handled = true;
            else if (e.KeyChar == '.' && Text.Split('.').Length == 4)
            {
                int nNext = Text.IndexOf('.', SelectionStart);
                if (nNext >= 0)
                    Select(nNext + 1, 0);
                e.Handled = true;
            }
            base.OnKeyPress(e);
        }

        /// <summary>
        /// Typing into an empty address starts in its first part.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            if (Text == "...")
                Select(0, 0);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (_Restoring)
                return;
            if (!IsValidAddress(Text))
            {
                int nCaret = Math.Max(0, SelectionStart - 1);
                _Restoring = true;
                Text = _ValidText;
                _Restoring = false;
                SelectionStart = Math.Min(nCaret, Text.Length);
                return;
            }
            _ValidText = Text;
            base.OnTextChanged(e);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (Text == "...")
                Select(0, 0);
            if (OnClickIPTextBox != null)
                OnClickIPTextBox(this, EventArgs.Empty);
        }
    }
}
