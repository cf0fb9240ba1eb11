using System.Windows.Forms.Design;

namespace CommonCustomControlLib
{
    /// <summary>
    /// Design-time support of the skinned scroll bars (the designer's default behaviour).
    /// </summary>
    internal class ScrollBarControlDesigner : ControlDesigner
    {
    }
}
