using System.ComponentModel;

namespace CommonCustomControlLib.WPFControls.Common
{
    /// <summary>
    /// Base of the receipt control's models: a named item.
    /// </summary>
    public class BaseModel
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// Base of the view models: tells bindings when a property changes.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string strPropertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(strPropertyName));
        }
    }
}
