using System.Windows;
using CustomMessageBox;
using CustomMessageBoxWindow;
using DBDataInfoSet;
using CommonLib;
using ConfigurationManager.ViewModel;
using ConfigurationManager.SubWindow;

namespace ConfigurationManager.View
{
    public partial class ScheduleDetailSettingView
    {
        public ScheduleDetailSettingView()
        {
            // LayoutRoot_Copy and BrowserBar fields are null until this call returns.
            InitializeComponent();
        }
    }
}
