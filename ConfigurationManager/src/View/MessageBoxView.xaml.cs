using System.Windows;
using ConfigurationManager.ViewModel;

namespace ConfigurationManager.View
{
    /// <summary>
    /// The one- and two-button message box: a one-button box shows only its OK button.
    /// </summary>
    public partial class MessageBoxView : Window
    {
        public MessageBoxView()
        {
            InitializeComponent();
            DataContextChanged += (s, e) =>
            {
                bool twoButtons = e.NewValue is TwoBtnMessageViewModel;
                YesButton.Visibility = twoButtons ? Visibility.Visible : Visibility.Collapsed;
                OKButton.Content = twoButtons ? "Cancel" : "OK";
            };
        }
    }
}
