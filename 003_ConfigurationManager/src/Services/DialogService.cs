using System.Linq;
using System.Windows;
using ConfigurationManager.Interface;
using ConfigurationManager.View;
using ConfigurationManager.ViewModel;

namespace ConfigurationManager.Services
{
    /// <summary>
    /// Shows a view model in a window over its owner's window: message boxes in MessageBoxView,
    /// any other (the find window) as the content of a plain window.
    /// </summary>
    public class DialogService : IDialogService
    {
        public bool? ShowDialog(object owner, object viewModel)
        {
            return MakeWindow(owner, viewModel).ShowDialog();
        }

        public Window ShowWindow(object owner, object viewModel)
        {
            Window window = MakeWindow(owner, viewModel);
            window.Show();
            return window;
        }

        /// <summary>
        /// The open window that shows the view model; null when none does.
        /// </summary>
        public FrameworkElement GetViewFromViewModel(object viewModel)
        {
            return Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == viewModel);
        }

        private Window MakeWindow(object owner, object viewModel)
        {
            Window window = viewModel is OneBtnMessageViewModel ? new MessageBoxView() : new Window { Content = viewModel };
            window.DataContext = viewModel;
            window.Owner = GetViewFromViewModel(owner) as Window;
            return window;
        }
    }
}
