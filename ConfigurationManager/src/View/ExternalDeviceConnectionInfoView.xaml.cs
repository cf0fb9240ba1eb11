/*
 * Code-behind for a WPF user control that, like the base view, only loads its markup layout when
 * constructed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using CommonCustomControlLib;

namespace ConfigurationManager.View
{
	/// <summary>
    /// XAML source code:
    /// Path: View/03_Device/ExternalDeviceConnectionInfoView.xaml
    /// </summary>
    /// 
    public partial class ExternalDeviceConnectionInfoView : UserControl
	{
        public ExternalDeviceConnectionInfoView()
        {
            // Without this call the control shows no content.
            this.InitializeComponent();
        }
	}
}
