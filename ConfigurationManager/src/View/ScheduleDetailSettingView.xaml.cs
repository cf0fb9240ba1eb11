/*
 * WPF view code-behind whose constructor loads the XAML layout and adds nothing else.
 */
using System.Windows;
using CommonLib;
using ConfigurationManager.ViewModel;

namespace ConfigurationManager.View
{
    public partial class ScheduleDetailSettingView
    {
        public ScheduleDetailSettingView()
        {
            InitializeComponent();
        }
    }
}
