/*
 * Wraps the given Settings instance so views can bind to it.
 */
using Foundation.Core;

#nullable disable

namespace Boom3D.ViewModels
{
    internal class DriverViewModel
    {
        public DriverViewModel(Settings settings)
        {
            this.Settings = settings;
        }

        public Settings Settings { get; }
    }
}
