/*
 * Shows an offer in a window bound to an OfferNotification and places it at the bottom-right of
 * the desktop work area once it has loaded.
 */
using Boom3D.Models;
using System.Windows;
using System.Windows.Threading;

namespace Boom3D
{
    ///<summary>
    /// Interaction logic for NotificationPopup.xaml
    ///</summary>
    public partial class NotificationPopup : Window
    {
        DispatcherTimer timer = new DispatcherTimer();
        public NotificationPopup(OfferNotification offer)
        {
            DataContext = offer;
            InitializeComponent();
            
            Loaded += NotificationPopup_Loaded;
            this.Show();
        }

        private void NotificationPopup_Loaded(object sender, RoutedEventArgs e)
        {
            SetPosition();
        }

        private void SetPosition()
        {
            // Leaves a 10-pixel margin from the right edge and the bottom edge. With a 1920×1040
            // work area and a 300×150 window, this gives Left 1610 and Top 880.
            Left = SystemParameters.WorkArea.Width - Width - 10;
            Top = SystemParameters.WorkArea.Height - Height - 10;
        }
    }
}
