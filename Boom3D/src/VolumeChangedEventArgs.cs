/*
 * Carries a volume level and mute flag as event data.
 */
using System;

namespace Boom3D
{
    class VolumeChangedEventArgs:EventArgs
    {
        public bool IsMute { get; set; }
        public float Volume { get; set; }
    }
}
