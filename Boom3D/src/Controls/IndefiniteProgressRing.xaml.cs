using System.Windows.Controls;
namespace Boom3D.Controls
{
    /// <summary>
    /// Interaction logic for IndefiniteProgressRing.xaml
    /// </summary>
    public partial class IndefiniteProgressRing : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the markup for this busy indicator.
        /// </summary>
        public IndefiniteProgressRing()
        {
            InitializeComponent();
        }
    }
}
