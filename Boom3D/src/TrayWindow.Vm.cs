/*
 * Holds a view model for the tray window that adds nothing to ViewModelBase.
 */
using Boom3D.Core;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Effects;

namespace Boom3D
{
    class TrayWindowViewModel : ViewModelBase
    {
        public TrayWindowViewModel()
        {

        }
    }
}
