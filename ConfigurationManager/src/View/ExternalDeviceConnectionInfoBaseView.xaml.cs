/*
 * Code-behind for a WPF user control; its only behaviour is loading its markup-defined layout when
 * constructed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace ConfigurationManager.View
{
	/// <summary>
    /// XAML source code:
    /// Path: View/03_Device/ExternalDeviceConnectionInfoBaseView.xaml
    /// </summary>
    /// 
    public partial class ExternalDeviceConnectionInfoBaseView : UserControl
	{
		public ExternalDeviceConnectionInfoBaseView()
		{
			// Builds the content declared in the markup.
			this.InitializeComponent();
		}
	}
}
