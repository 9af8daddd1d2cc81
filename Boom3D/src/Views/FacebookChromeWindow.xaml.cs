/*
 * Plain window owned by the main window, so it stays above it.
 */
using System.Windows;

namespace Boom3D.Views
{
	public partial class FacebookChromeWindow : Window
	{
		public FacebookChromeWindow()
		{
			this.InitializeComponent();
			this.Owner = Application.Current.MainWindow;
		}
	}
}
