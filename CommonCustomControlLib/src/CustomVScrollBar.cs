namespace CommonCustomControlLib
{
    /// <summary>
    /// The skinned scroll bar of the drop-down lists: CustomVScrollBar2 under the name the lists
    /// use, with the extended-list flag they pass on.
    /// </summary>
    public class CustomVScrollBar : CustomVScrollBar2
    {
        public bool ExType { get; set; }
    }
}
