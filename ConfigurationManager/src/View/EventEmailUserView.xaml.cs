/*
 * Code-behind for a WPF user control whose constructor only builds its markup-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace ConfigurationManager.View
{
    /// <summary>
    /// EventEmailUserView.xaml の相互作用ロジック
    /// </summary>
    public partial class EventEmailUserView : UserControl
    {
        public EventEmailUserView()
        {
            // Builds the element tree from the paired XAML; named elements are unset before this
            // call.
            InitializeComponent();
        }
    }
}
