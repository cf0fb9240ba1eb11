/*
 * WPF view code-behind whose constructor only loads its XAML-declared layout.
 */
using ConfigurationManager.ViewModel;

namespace ConfigurationManager.View
{
    public partial class RecordingScheduleListView
    {
        public RecordingScheduleListView()
        {
            InitializeComponent();
        }
    }
}
