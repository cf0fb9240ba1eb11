/*
 * The code-behind of the find window only loads the window's markup.
 */
using System.Windows;

namespace ConfigurationManager.View
{
    public partial class FindObjectView : Window
    {
        public FindObjectView()
        {
            InitializeComponent();
        }
    }
}
