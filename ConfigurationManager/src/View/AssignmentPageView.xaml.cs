using System.Windows;
using System.Windows.Controls;

namespace ConfigurationManager.View
{
    /// <summary>
    /// An assignment page: its trees side by side, each with its commands and selection.
    /// </summary>
    public partial class AssignmentPageView : UserControl
    {
        public AssignmentPageView()
        {
            InitializeComponent();
        }

        private void Tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            DeviceRegistrationView.SelectUnit(sender, e);
        }
    }
}
