using System;
using CommonCustomControlLib.WPFControls.ReceiptControls.Model;

namespace CommonCustomControlLib.WPFControls.ReceiptControls.EventArguments
{
    /// <summary>
    /// Event Args I want to pass further up, so that other parts of the app can handle what happens
    /// </summary>
    public class ReceiptSelectedEventArgs : EventArgs
    {
        /// <summary>
        /// Set only by the constructor, so handlers cannot swap the receipt being reported.
        /// </summary>
        public Receipt Receipt { get; private set; }

        public ReceiptSelectedEventArgs(Receipt receipt)
        {
            Receipt = receipt;
        }
    }
}
