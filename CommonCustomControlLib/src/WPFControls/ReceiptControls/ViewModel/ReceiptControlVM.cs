/*
 * Holds the receipt and title brush that the receipt user control binds to, and raises a change
 * notification through the base view model whenever either is set.
 */
using System.Windows.Media;
using CommonCustomControlLib.WPFControls.Common;
using CommonCustomControlLib.WPFControls.ReceiptControls.Model;

namespace CommonCustomControlLib.WPFControls.ReceiptControls.ViewModel
{

    /// <summary>
    /// View Model for the Receipt User Control
    /// </summary>
   
    public class ReceiptControlVM : BaseViewModel
    {
        private Receipt receipt;
        public Receipt Receipt 
        {
            get
            {
                return receipt;
            }
            set
            {
                receipt = value;
                // The string must match the property name, or bindings to Receipt will not
                // refresh.
                OnPropertyChanged("Receipt");
            }
        }

        private SolidColorBrush titleFontColor = Brushes.White;
        public SolidColorBrush TitleFontColor
        {
            get
            {
                return titleFontColor;
            }
            set
            {
                titleFontColor = value;
                OnPropertyChanged("TitleFontColor");
            }
        }


        public ReceiptControlVM(Receipt receipt, SolidColorBrush titleFontColor) 
        {
           // Assigned through the setters, so the white default brush is always replaced and both
           // notifications fire.
           Receipt = receipt;
           TitleFontColor = titleFontColor;      
        }
    }
}
