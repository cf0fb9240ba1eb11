using System.Linq;
using System.Windows;
using ConfigurationManager.Interface;
using ConfigurationManager.View;
using ConfigurationManager.ViewModel;

namespace ConfigurationManager.Services
{
    /// <summary>
    /// Shows a view model in its window (message boxes, the find window, the rename popup) over
    /// its owner's window; any other as the content of a plain window. Windows are made on the UI
    /// thread, whichever thread asks.
    /// </summary>
    public class DialogService : IDialogService
    {
        public bool? ShowDialog(object owner, object viewModel)
        {
            return Application.Current.Dispatcher.Invoke(() => MakeWindow(owner, viewModel).ShowDialog());
        }

        public Window ShowWindow(object owner, object viewModel)
        {
            return Application.Current.Dispatcher.Invoke(() =>
            {
                Window window = MakeWindow(owner, viewModel);
                window.Show();
                return window;
            });
        }

        /// <summary>
        /// The open window that shows the view model; null when none does.
        /// </summary>
        public FrameworkElement GetViewFromViewModel(object viewModel)
        {
            return Application.Current.Dispatcher.Invoke(() => Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == viewModel));
        }

        private Window MakeWindow(object owner, object viewModel)
        {
            Window window = viewModel is OneBtnMessageViewModel ? new MessageBoxView()
                          : viewModel is FindObjectViewModel ? new FindObjectView()
                          : viewModel is RenameCamerasPopUpViewModel ? new RenameCamerasPopUpView()
                          : new Window { Content = viewModel };
            window.DataContext = viewModel;
            window.Owner = GetViewFromViewModel(owner) as Window;
            return window;
        }
    }
}
