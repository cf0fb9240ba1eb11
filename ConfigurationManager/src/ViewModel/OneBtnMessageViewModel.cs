/*
 * Backs a one-button message dialog with a message, a title and an image type, each raising a
 * change notification when set so bound views refresh. The OK command closes whichever window the
 * view passes in as the command parameter.
 */
using System.Windows;
using System.Windows.Input;
using ConfigurationManager.Infrastructure;

namespace ConfigurationManager.ViewModel
{
    class OneBtnMessageViewModel : ObservableObject
    {
        protected string message;
        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                message = value;
                // The string must match the property name exactly, or bindings to Message will not
                // refresh.
                RaisePropertyChanged("Message");
            }
        }

        protected string title;
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                RaisePropertyChanged("Title");
            }
        }


        protected IMAGE_TYPE messageType;
        public IMAGE_TYPE MessageType
        {
            get
            {
                return messageType;
            }
            set
            {
                messageType = value;
                RaisePropertyChanged("MessageType");
            }
        }

        public ICommand OKCommand
        {
            get
            {
                // Each read builds a new RelayCommand.
                return new RelayCommand<Window>((window) => OKExecute(window));
            }
        }

        private void OKExecute(Window messageWindow)
        {
            // Calls Close on whatever window the binding supplied as the command parameter.
            messageWindow.Close();
        }
    }
}
