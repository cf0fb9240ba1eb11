using System.Windows.Forms;

namespace CommonCustomControlLib
{
    /// <summary>
    /// Borderless text box of the skinned text boxes; BackAlpha is the opacity (0-255) of its
    /// back colour over the frame, applied where the box supports a see-through back.
    /// </summary>
    public class AlphaBlendTextBox : TextBox
    {
        public int BackAlpha { get; set; } = 255;
    }
}
