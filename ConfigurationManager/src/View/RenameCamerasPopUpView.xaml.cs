/*
 * The code-behind of the rename popup window only loads its markup.
 */
using System.Windows;

namespace ConfigurationManager.View
{
    public partial class RenameCamerasPopUpView : Window
    {
        public RenameCamerasPopUpView()
        {
            InitializeComponent();
        }
    }
}
