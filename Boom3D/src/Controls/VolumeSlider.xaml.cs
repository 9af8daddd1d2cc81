using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using static System.Math;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using Boom3D.Helpers;

namespace Boom3D.Controls
{
    /// <summary>
    /// Event data carrying the new mute state.
    /// </summary>
    public class MuteEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MuteEventArgs"/> class.
		/// </summary>
		/// <param name="muted">if set to <c>true</c> [muted].</param>
		public MuteEventArgs(bool muted)
		{
			this.Muted = muted;
		}

		/// <summary>
		/// Gets the muted.
		/// </summary>
		/// <value>The muted.</value>
		public bool Muted { get; private set; }
	}

	/// <summary>
	/// Event data carrying the new volume as a float; this type does not fix its scale.
	/// </summary>
	public class VolumeEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="VolumeEventArgs"/> class.
		/// </summary>
		/// <param name="volume">The volume.</param>
		public VolumeEventArgs(float volume)
		{
			this.Volume = volume;
		}

		/// <summary>
		/// Gets the volume.
		/// </summary>
		/// <value>The volume.</value>
		public float Volume { get; private set; }
	}
}
