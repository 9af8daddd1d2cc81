/*
 * Wraps one audio session as a bindable view model, exposing its app name, icon, volume, mute and
 * active state. It registers itself for the session's events. Each callback, which can arrive on
 * another thread, posts a PropertyChanged raise onto the SynchronizationContext it was given, and
 * disconnect and state changes also raise SessionDisconnected and SessionStateChanged for the
 * owning manager. Once the session disconnects or the object is disposed, the control reference is
 * dropped; after that Volume reads 0, Mute reads true and IsActive reads false.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Windows.System.Diagnostics;
using Boom3D.Audio;
using CommunityToolkit.Mvvm.ComponentModel;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Boom3D.CoreAudio.Common;

namespace Boom3D.Audio
{
    public class VolumeSession : ObservableObject, IAudioSessionEventsHandler, IDisposable
    {
        /// <summary>
        /// Tries three sources in turn: the display name of a packaged app via
        /// ProcessDiagnosticInfo, then the product name from the main module's version info or else
        /// the process name, and last the session's own DisplayName.
        /// </summary>
        public String DisplayName
        {
            get
            {
                // Copied to a local so a concurrent disconnect that nulls the field cannot change
                // the reference midway through this getter.
                var sessionControl = _sessionControl;
                if (sessionControl == null)
                {
                    return null;
                }

                uint processId = sessionControl.GetProcessID;

                // 여러 방법 시도
                var processDiagInfo = ProcessDiagnosticInfo.TryGetForProcessId(processId);

                if (processDiagInfo?.IsPackaged == true)
                {
                    var infos = processDiagInfo.GetAppDiagnosticInfos();

                    if (infos != null && infos.Any())
                    {
                        return infos[0].AppInfo.DisplayInfo.DisplayName;
                    }
                }

                var process = Process.GetProcessById((int)processId);

                if (process.Id != 0 && !process.HasExited)
                {
                    return process.MainModule?.FileVersionInfo?.ProductName ?? process.ProcessName;
                }

                return sessionControl.DisplayName;
            }
        }

        public int Volume
        {
            // Maps the 0.0 to 1.0 scalar to a rounded percentage; for example 0.456 becomes 45.6
            // and rounds to 46.
            get => _sessionControl != null ? (int)Math.Round(_sessionControl.SimpleAudioVolume.Volume * 100.0f) : 0;
            set
            {
                // Writes only on a real change, so a binding echoing the value back causes no
                // extra write; 46 is stored as 0.46.
                if (value != this.Volume && _sessionControl != null)
                {
                    _sessionControl.SimpleAudioVolume.Volume = (float)value / 100.0f;

                    OnPropertyChanged(nameof(Volume));
                }
            }
        }
        public bool Mute
        {
            // A missing control reads as muted.
            get => (_sessionControl?.SimpleAudioVolume.Mute) ?? true;
            set
            {
                if (value != this.Mute && _sessionControl != null)
                {
                    _sessionControl.SimpleAudioVolume.Mute = value;
                    OnPropertyChanged(nameof(Mute));
                }
            }
        }
        public bool IsActive => _sessionControl?.State == AudioSessionState.AudioSessionStateActive;

        /// <summary>
        /// Initialised with empty handlers, so raising them never meets a null delegate.
        /// </summary>
        public event EventHandler<VolumeSession> SessionDisconnected = (s, a) => { };
        public event EventHandler SessionStateChanged = (s, a) => { };

        private AudioSessionControl? _sessionControl;
        private SynchronizationContext _context;

        public VolumeSession(SynchronizationContext context, AudioSessionControl control)
        {
            this._context = context;
            this._sessionControl = control;

            // This registration is undone by Dispose or OnSessionDisconnected.
            this._sessionControl.RegisterEventClient(this);

            // Process id 0 is skipped; if reading the main module throws Win32Exception, the path
            // stays null and so does AppIcon.
            if (control.GetProcessID > 0)
            {
                var pr = Process.GetProcessById((int)control.GetProcessID);
                try
                {
                    AppFilePath = pr.MainModule.FileName;
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // Module of an inaccessible process cannot be read; no path and no icon.
                }

            }

        }

        string? path;

        public string? AppFilePath
        {
            get => path;
            set
            {
                // Ordinal comparison skips redundant notifications; AppIcon is notified as well
                // because it is derived from the path.
                if (string.Equals(path, value, StringComparison.Ordinal))
                {
                    return;
                }
                path = value;
                OnPropertyChanged(nameof(AppIcon));
                OnPropertyChanged(nameof(AppFilePath));
            }
        }


        private ImageSource? icon;
        public ImageSource? AppIcon
        {

            get
            {
                // Extracted lazily on first read and then cached in icon; a null or missing path
                // leaves it null, and it is tried again on the next read.
                if (icon == null)
                {
                    if (File.Exists(AppFilePath))
                    {
                        using Icon Ic = Icon.ExtractAssociatedIcon(AppFilePath);
                        icon = Imaging.CreateBitmapSourceFromHIcon(Ic!.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    }
                }
                return icon;

            }
        }

        #region AudioSessionEvents
        public void OnChannelVolumeChanged(uint channelCount, nint newVolumes, uint channelIndex)
        {
            // It's the channel side-volume of each channal, we can ignore it;
        }

        public void OnDisplayNameChanged(string displayName)
        {
            _context.Post(_ =>
            {
                OnPropertyChanged("DisplayName");
            }, this);
        }

        public void OnGroupingParamChanged(ref Guid groupingId)
        {
        }

        public void OnIconPathChanged(string iconPath)
        {
        }

        public void OnSessionDisconnected(AudioSessionDisconnectReason disconnectReason)
        {
            // The lock makes the unregister-and-clear run once; the event is posted so the manager
            // removes the session on the context's thread.
            lock (this)
            {
                if (_sessionControl != null)
                {
                    _sessionControl.UnRegisterEventClient(this);
                    _sessionControl = null;
                }
            }

            _context.Post(_ =>
            {
                SessionDisconnected?.Invoke(this, this);
            }, this);
        }

        public void OnStateChanged(AudioSessionState state)
        {
            // The manager listens to SessionStateChanged to refilter its active list; DisplayName
            // is refreshed too because it is computed from the live process.
            _context.Post(_ =>
            {
                OnPropertyChanged("IsActive");

                OnPropertyChanged("DisplayName");
                if (SessionStateChanged != null)
                    SessionStateChanged(this, new EventArgs());
            }, this);
        }

        public void OnVolumeChanged(float volume, bool isMuted)
        {
            // The new values are not cached here; the getters read them back from the session
            // control.
            _context.Post(_ =>
            {
                OnPropertyChanged("Volume");
                OnPropertyChanged("Mute");

            }, this);
        }
        #endregion

        #region Destructor

        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            // disposedValue turns repeated calls into no-ops, and unregistering stops further
            // callbacks into this object.
            if (!disposedValue)
            {
                if (_sessionControl != null)
                {
                    _sessionControl.UnRegisterEventClient(this);
                    this._sessionControl = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
