using CommonCustomControlLib.WPFControls.Common;

namespace CommonCustomControlLib.WPFControls.ReceiptControls.Model
{
    /// <summary>
    /// A receipt the receipt control shows, selects and removes.
    /// </summary>
    public class Receipt : BaseModel
    {
    }
}
