/*
 * Code-behind for a page that makes itself its own DataContext, so its XAML bindings resolve
 * against the page's members.
 */
using System.Windows;
using System.Windows.Controls;

namespace Boom3D.RadioApp
{
    /// <summary>
    /// Interaction logic for FavouritesRadioView.xaml
    /// </summary>
    public partial class FavouritesRadioView : Page
    {
        public FavouritesRadioView()
        {
            InitializeComponent();
            DataContext = this;
        }
    }
}
