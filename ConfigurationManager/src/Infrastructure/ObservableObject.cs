using System;
using System.ComponentModel;
using System.Windows.Input;

namespace ConfigurationManager.Infrastructure
{
    /// <summary>
    /// Base of the view models: tells the bindings that a property changed.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A page of the tool: the shell starts it when shown, stops it when left and disposes it.
    /// </summary>
    public abstract class ConfigViewModel : ObservableObject
    {
        /// <summary>
        /// The guided first setup, in which added devices are granted to the root site and the
        /// admin group at once.
        /// </summary>
        public bool IsEasyGuideMode { get; set; }

        public virtual void StartService() { }

        public virtual void StopService() { }

        public virtual bool CheckModification() { return false; }

        public virtual void Dispose() { }
    }

    public class RelayCommand : ICommand
    {
        private readonly Action m_Execute;

        public RelayCommand(Action execute)
        {
            m_Execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) { return true; }

        public void Execute(object parameter) { m_Execute(); }
    }

    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> m_Execute;

        public RelayCommand(Action<T> execute)
        {
            m_Execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) { return true; }

        public void Execute(object parameter) { m_Execute((T)parameter); }
    }

    /// <summary>
    /// Icon of a message box.
    /// </summary>
    public enum IMAGE_TYPE
    {
        WARNING_ICON,
    }
}
