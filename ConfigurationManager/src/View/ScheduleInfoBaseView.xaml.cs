/*
 * Partial WPF view whose constructor just loads its XAML layout.
 */
namespace ConfigurationManager.View
{
    public partial class ScheduleInfoBaseView
    {
        public ScheduleInfoBaseView()
        {
            InitializeComponent();
        }       
    }
}
