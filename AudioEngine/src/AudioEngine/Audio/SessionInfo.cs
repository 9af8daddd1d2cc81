using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using Windows.ApplicationModel;
using Windows.System;
using Windows.System.Diagnostics;
using Icon = System.Drawing.Icon;

namespace AudioEngine.Audio;

/// <summary>
/// Wraps one WASAPI audio session. Session callbacks arrive off the UI thread, so every property
/// change notification is posted through _context.
/// </summary>
public class SessionInfo : ObservableObject, IAudioSessionEventsHandler, IDisposable
{
    private AudioSessionControl? _sessionControl;
    private readonly SynchronizationContext _context;
    private bool disposedValue;

    // Cached icon for thread-safe access
    private ImageSource? _cachedIcon;
    private readonly object _iconLock = new();
    private Task? _iconLoadingTask;

    /// <summary>
    /// Shared by all instances. Keys are "pkg:&lt;install dir&gt;" or "exe:&lt;exe path&gt;", so
    /// sessions of the same app reuse one icon. It holds at most MaxCachedIcons entries.
    /// </summary>
    private static readonly ConcurrentDictionary<string, ImageSource> s_iconCache = new();

    // Placeholder for loading state
    private static readonly ImageSource s_placeholder = CreatePlaceholder();

    public SessionInfo(SynchronizationContext context, AudioSessionControl control)
    {
        _context = context;
        _sessionControl = control;
        _sessionControl.RegisterEventClient(this);
    }

    public string? DisplayName
    {
        get
        {
            // _sessionControl is null after disconnect or dispose, and every getter then returns
            // its fallback value.
            var sessionControl = _sessionControl;
            if (sessionControl is null) return null;

            // Use native API to get PID from session control
            uint nativePid = sessionControl.GetProcessID;

            // Check if this is an MSIX/packaged process
            var processDiagnosticInfo = Windows.System.Diagnostics.ProcessDiagnosticInfo.TryGetForProcessId(nativePid);
            // Packaged apps report the package display name. When a package has several app infos,
            // the first one is used.
            if (processDiagnosticInfo?.IsPackaged == true)
            {
                var infos = processDiagnosticInfo.GetAppDiagnosticInfos();
                if (infos is not null && infos.Any())
                {
                    return infos[0].AppInfo.DisplayInfo.DisplayName;
                }
            }

            // Non-packaged process - get app name from executable
            try
            {
                var proc = Process.GetProcessById((int)nativePid);
                // A process that has exited, or whose module cannot be read, throws here or fails
                // the check. Either way the code falls through to the NAudio name.
                if (proc is not null && proc.Id != 0 && !proc.HasExited)
                {
                    return proc.MainModule?.FileVersionInfo?.ProductName ?? proc.ProcessName;
                }
            }
            catch (Exception)
            {
            }

            // Fallback to NAudio's DisplayName
            return sessionControl.DisplayName;
        }
    }

    public int Volume
    {
        // Scales the 0..1 scalar to a percent, e.g. 0.456 gives 46. A disconnected session reads
        // as 0.
        get => _sessionControl is null ? 0 : (int)Math.Round(_sessionControl.SimpleAudioVolume.Volume * 100f);

        set
        {
            // Compares against the rounded percent, so setting the value already shown writes
            // nothing and raises no change.
            if (value != Volume && _sessionControl is not null)
            {
                _sessionControl.SimpleAudioVolume.Volume = (float)value / 100f;
                OnPropertyChanged(nameof(Volume));
            }
        }

    }

    public bool Mute
    {
        // A disconnected session reads as muted, so ShouldShowInVolumeMixer reports true for it.
        get => _sessionControl?.SimpleAudioVolume.Mute ?? true;

        set
        {
            if (value != Mute && _sessionControl is not null)
            {
                _sessionControl.SimpleAudioVolume.Mute = value;
                OnPropertyChanged(nameof(Mute));
            }
        }
    }

    /// <summary>
    /// True if this session can be shown in Volume Mixer control
    /// </summary>
    public bool IsActive
    {
        get
        {
            try
            {
                // Querying the state of a session that is no longer usable can throw, and that
                // counts as inactive.
                return _sessionControl?.State == AudioSessionState.AudioSessionStateActive;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Returns true if the session should appear in the mixer: active OR muted
    /// </summary>
    public bool ShouldShowInVolumeMixer => IsActive || Mute;

    /// <summary>
    /// The empty delegates mean raising these events never finds a null list.
    /// </summary>
    public event EventHandler<SessionInfo> SessionDisconnected = delegate { };
    public event EventHandler SessionStateChanged = delegate { };

    public void OnChannelVolumeChanged(uint channelCount, nint newVolumes, uint channelIndex)
    {
    }

    public void OnDisplayNameChanged(string displayName)
    {
        // Only a notification is raised. The getter recomputes the name itself.
        _context.Post(_ => OnPropertyChanged(nameof(DisplayName)), this);
    }

    public void OnGroupingParamChanged(ref Guid groupingId)
    {
    }

    public void OnIconPathChanged(string iconPath)
    {
        // Clear cache when icon path changes
        lock (_iconLock)
        {
            // The shared s_iconCache entry for the same path is kept, so the reload can return it
            // without extracting again.
            _cachedIcon = null;
        }

        _context.Post(_ => OnPropertyChanged(nameof(AppIcon)), this);
    }

    /// <summary>
    /// Resizes a BitmapSource to 20x20 if it's not already that size.
    /// Ensures consistent icon sizing for smaller loading placeholders.
    /// </summary>
    private static BitmapSource ResizeTo20(BitmapSource src)
    {
        if (src is null) return src;
        if (src.PixelWidth == 20 && src.PixelHeight == 20) return src;

        // At 96 DPI, 20 pixels equal 20 device-independent units. This size matches the
        // placeholder.
        var target = new RenderTargetBitmap(20, 20, 96, 96, PixelFormats.Pbgra32);
        var drawingVisual = new DrawingVisual();
        using (var ctx = drawingVisual.RenderOpen())
        {
            ctx.DrawImage(src, new Rect(0, 0, 20, 20));
        }
        target.Render(drawingVisual);
        // The bitmap is built on a thread-pool thread and shown on the UI thread, so it must be
        // frozen to cross threads.
        target.Freeze();
        return target;
    }

    /// <summary>
    /// Creates a 20x20 gray bitmap to use as a loading placeholder
    /// </summary>
    private static ImageSource CreatePlaceholder()
    {
        int size = 20;
        var target = new RenderTargetBitmap(size, size, 96, 96, PixelFormats.Pbgra32);
        var drawingVisual = new DrawingVisual();
        using (var ctx = drawingVisual.RenderOpen())
        {
            // Draw a gray rectangle as placeholder
            ctx.DrawRectangle(Brushes.LightGray, null, new Rect(0, 0, size, size));
        }
        target.Render(drawingVisual);
        // One placeholder is shared by every instance on any thread, so it is frozen.
        target.Freeze();
        return target;
    }

    /// <summary>
    /// Loads icon in background thread and caches it
    /// </summary>
    private void LoadIconAsync()
    {
        try
        {
            var result = LoadIconSync();
            // A null result leaves _cachedIcon empty, so the next AppIcon read starts another
            // load.
            if (result is not null)
            {
                lock (_iconLock)
                {
                    _cachedIcon = result;
                }
                // Bindings re-read AppIcon and get the loaded icon in place of the placeholder.
                _context.Post(_ => OnPropertyChanged(nameof(AppIcon)), this);
            }
        }
        catch
        {
            // Ignore errors in background loading
        }
    }

    /// <summary>
    /// Synchronous icon loading (runs on thread pool via background Task)
    /// Uses only native APIs - no MediaPlayer or MediaSession dependencies
    /// </summary>
    private ImageSource? LoadIconSync()
    {
        if (_sessionControl is null) return null;

        // Use native API to get PID from WASAPI session
        uint nativePid = _sessionControl.GetProcessID;

        // Try to get process - will throw if process has already terminated
        Process proc;
        try
        {
            // proc supplies the executable path in both the packaged and the Win32 branch.
            proc = Process.GetProcessById((int)nativePid);
        }
        catch
        {
            return null; // Process no longer exists
        }

        try
        {
            var processDiagnosticInfo = Windows.System.Diagnostics.ProcessDiagnosticInfo.TryGetForProcessId(nativePid);

            // For packaged apps: extract icon from installation directory
            if (processDiagnosticInfo?.IsPackaged == true)
            {
                var msixIconService = new MsixIconService();

                // Try to extract package installation directory path from process
                string? installationDir = null;
                try
                {
                    // First try: Use process executable path to navigate up to WindowsApps directory
                    var exePath = proc.MainModule?.FileName;
                    if (!string.IsNullOrEmpty(exePath) && System.IO.File.Exists(exePath))
                    {
                        var exeInfo = new System.IO.FileInfo(exePath);
                        var current = exeInfo.Directory;
                        
                        // Walks up until the parent folder is WindowsApps. For example,
                        // ...\WindowsApps\Pkg\bin\app.exe yields ...\WindowsApps\Pkg.
                        while (current != null)
                        {
                            if (string.Equals(current.Parent?.Name, "WindowsApps", System.StringComparison.OrdinalIgnoreCase))
                            {
                                installationDir = current.FullName;
                                break;
                            }
                            current = current.Parent;
                        }
                    }
                }
                catch { }
                
                // If we found installation directory, try to extract icon
                if (!string.IsNullOrEmpty(installationDir))
                {
                    var cacheKey = $"pkg:{installationDir}";
                    if (s_iconCache.TryGetValue(cacheKey, out var cached))
                    {
                        return cached;
                    }

                    var msixIcon = msixIconService.TryExtractIcon(installationDir);
                    if (msixIcon != null)
                    {
                        try
                        {
                            var bitmap = msixIcon.LoadBitmap();
                            AddIconToCache(cacheKey, bitmap);
                            return bitmap;
                        }
                        catch
                        {
                            // If MSIX icon loading fails, fall through
                        }
                    }
                }
            }
        }
        catch { }

        // For non-MSIX apps: Use Win32 icon from executable
        try
        {
            // Packaged apps also reach this point when no package icon was found or it failed to
            // load.
            var exePath = proc.MainModule?.FileName;
            if (!string.IsNullOrEmpty(exePath) && System.IO.File.Exists(exePath))
            {
                var cacheKey = $"exe:{exePath}";
                if (s_iconCache.TryGetValue(cacheKey, out var cached))
                {
                    return cached;
                }

                using var icon = Icon.ExtractAssociatedIcon(exePath);
                if (icon != null)
                {
                    // Convert Win32 Icon to ImageSource and resize to 20x20 for consistency
                    var rawImage = Imaging.CreateBitmapSourceFromHIcon(
                        icon.Handle,
                        Int32Rect.Empty,
                        BitmapSizeOptions.FromEmptyOptions());

                    var resized = ResizeTo20(rawImage);
                    AddIconToCache(cacheKey, resized);
                    return resized;
                }
            }
        }
        catch
        {
            // Ignore icon extraction errors
        }

        return null;
    }

    /// <summary>
    /// Adds icon to cache with FIFO eviction
    /// </summary>
    private static void AddIconToCache(string key, ImageSource image)
    {
        if (string.IsNullOrWhiteSpace(key) || image is null) return;

        // A key that is already present is not queued again, so each cached key appears in the
        // queue once.
        if (!s_iconCache.TryAdd(key, image)) return;

        s_iconCacheKeys.Enqueue(key);

        // Evicts in insertion order. Adding the 129th distinct key removes the first one added.
        while (s_iconCache.Count > MaxCachedIcons && s_iconCacheKeys.TryDequeue(out var oldestKey))
        {
            s_iconCache.TryRemove(oldestKey, out _);
        }
    }

    private const int MaxCachedIcons = 128;
    private static readonly ConcurrentQueue<string> s_iconCacheKeys = new();

    public ImageSource? AppIcon
    {
        get
        {
            if (_sessionControl is null) return null;

            try
            {
                // Try to get process to verify it still exists
                var nativePid = (int)_sessionControl.GetProcessID;
                // Throws if the process has gone. The exception is caught, and the getter returns
                // null rather than the placeholder or a cached icon.
                _ = Process.GetProcessById(nativePid);

                // Check cache first (thread-safe)
                lock (_iconLock)
                {
                    if (_cachedIcon is not null) return _cachedIcon;
                }

                // Start background loading if not already loading
                if (_iconLoadingTask is null || _iconLoadingTask.IsCompleted)
                {
                    _iconLoadingTask = Task.Run(LoadIconAsync);
                }

                // Return placeholder while loading
                return s_placeholder;
            }
            catch (Exception)
            {
            }

            return null;
        }
    }

    public void OnSessionDisconnected(AudioSessionDisconnectReason disconnectReason)
    {
        lock (this)
        {
            _sessionControl?.UnRegisterEventClient(this);
            _sessionControl = null;
        }

        // Raised on the context thread so handlers can change UI-bound collections.
        _context.Post(_ => SessionDisconnected?.Invoke(this, this), this);
    }

    public void OnStateChanged(AudioSessionState state)
    {
        _context.Post(_ =>
        {
            OnPropertyChanged(nameof(IsActive));
            OnPropertyChanged(nameof(ShouldShowInVolumeMixer));
            // The name lookup depends on the live process, so it is refreshed on every state
            // change.
            OnPropertyChanged(nameof(DisplayName));  // Re-evaluate MSIX status
            SessionStateChanged?.Invoke(this, new EventArgs());
        }, this);
    }

    public void OnVolumeChanged(float volume, bool isMuted)
    {
        _context.Post(_ =>
        {
            OnPropertyChanged(nameof(Volume));
            OnPropertyChanged(nameof(Mute));
            OnPropertyChanged(nameof(ShouldShowInVolumeMixer));
        }, this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            // Same teardown as OnSessionDisconnected, but without raising SessionDisconnected.
            _sessionControl?.UnRegisterEventClient(this);
            _sessionControl = null;

            // Clear cached icon and reset state
            lock (_iconLock)
            {
                _cachedIcon = null;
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
}
