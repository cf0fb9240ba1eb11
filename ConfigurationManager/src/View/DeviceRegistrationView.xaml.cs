using System.Windows;
using System.Windows.Controls;

namespace ConfigurationManager.View
{
    /// <summary>
    /// The device page: its device tree, the fields of the selected unit an edit sends, and its
    /// commands.
    /// </summary>
    public partial class DeviceRegistrationView : UserControl
    {
        public DeviceRegistrationView()
        {
            InitializeComponent();
        }

        private void Tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SelectUnit(sender, e);
        }

        /// <summary>
        /// A node clicked in a tree is the SelectedUnit of the tree's view model (a page or a
        /// tree of one).
        /// </summary>
        internal static void SelectUnit(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            object viewModel = ((FrameworkElement)sender).DataContext;
            viewModel.GetType().GetProperty("SelectedUnit").SetValue(viewModel, e.NewValue);
        }
    }
}
