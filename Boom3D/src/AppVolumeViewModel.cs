/*
 * Tracks audio sessions on the Boom device, or on the default multimedia render endpoint when
 * there is none, and treats the first session's display name as the playing application. Each
 * application name maps to an equalizer title, loaded from AutomaticEQDataAccess. When the session
 * list changes and automatic EQ is on, an application already in the map raises SelectionUpdated
 * with its title. A new application is recorded with the equalizer selected at that moment.
 * UpdateEqualizerData_DB changes the current application's title both in memory and in storage.
 */
using AudioEngine.Audio;
using Boom3D.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Foundation.Core;
using Loc;
using NAudio.CoreAudioApi;
using AudioSessionManager = AudioEngine.Audio.AudioSessionManager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Boom3D
{
    public partial class AppVolumeViewModel : ObservableObject, IDisposable
    {
        /// <summary>
        /// Raised by SelectApplicationEqualizer with the equalizer title stored for the current
        /// application.
        /// </summary>
        public event Action<string>? SelectionUpdated;
        /// <summary>
        /// The toolkit generates CurrentlyAudioPlayingApplication with change notification from
        /// this field; it is null whenever the session list is empty.
        /// </summary>
        [ObservableProperty]
        private string? currentlyAudioPlayingApplication;
        /// <summary>
        /// Maps application display names to equalizer titles and mirrors the stored rows;
        /// GetAutomaticEQData rebuilds it.
        /// </summary>
        public Dictionary<string, string> ApplicationEQPairs { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Returns the session manager's own collection, so changes to it reach
        /// Sessions_CollectionChanged.
        /// </summary>
        public ObservableCollection<SessionInfo> Sessions => _sessionManager.Sessions;

        private readonly AudioSessionManager _sessionManager;

        public AppVolumeViewModel(AudioDeviceManager audioDeviceManager)
        {
            if (audioDeviceManager.BoomAudioDevice != null)
            {
                _sessionManager = new AudioSessionManager(audioDeviceManager.BoomAudioDevice.ToMMDevice());
            }
            else
            {
                _sessionManager = new AudioSessionManager(GetBoomDevice());
            }

            _sessionManager.Sessions.CollectionChanged += Sessions_CollectionChanged;

            GetAutomaticEQData();
        }

        /// <summary>
        /// Fallback used when the device manager has no Boom device: the default endpoint for
        /// rendering in the multimedia role.
        /// </summary>
        private MMDevice GetBoomDevice()
        {
            MMDeviceEnumerator deviceNumerator = new MMDeviceEnumerator();
            return deviceNumerator.GetDefaultAudioEndpoint(NAudio.CoreAudioApi.DataFlow.Render, NAudio.CoreAudioApi.Role.Multimedia);
        }

        /// <summary>
        /// Every kind of change (add, remove, reset) is handled the same way, and only the first
        /// session counts: with sessions [A, B], the current application is A, whichever one was
        /// just added. If DisplayName throws, the name "App" is used and goes through the EQ lookup
        /// like any other name.
        /// </summary>
        private void Sessions_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (Sessions != null && Sessions.Count > 0)
            {
                try
                {
                    CurrentlyAudioPlayingApplication = Sessions[0].DisplayName;
                }
                catch (Exception)
                {
                    CurrentlyAudioPlayingApplication = "App";
                }
    
                AutomaticEqualizerHandler();
            }
            else
            {
                CurrentlyAudioPlayingApplication = null;
            }
            // The collection reference does not change, so this notification makes bindings on
            // Sessions refresh.
            OnPropertyChanged(nameof(Sessions));
        }

        /// <summary>
        /// Clearing first makes repeated calls replace the map rather than merge into it. The
        /// indexer lets a later row with the same application name overwrite an earlier one instead
        /// of throwing. A null read leaves the map empty.
        /// </summary>
        public void GetAutomaticEQData()
        {
            ApplicationEQPairs.Clear();
            var retrievedRows = AutomaticEQDataAccess.Instance.ReadData();
            if (retrievedRows != null)
            {
                foreach (var eqModelrows in retrievedRows)
                {
                    ApplicationEQPairs[eqModelrows.ApplicationName] = eqModelrows.EQTitle;
                }
            }        
        }

        /// <summary>
        /// The toolkit generates ToggleAppsVolumeControllerCommand from this method; it flips the
        /// persisted setting.
        /// </summary>
        [RelayCommand]
        private void ToggleAppsVolumeController()
        {
            Settings.Default.IsAppsVolumeControllerOn = !Settings.Default.IsAppsVolumeControllerOn;
        }

        /// <summary>
        /// The comparison is exact and case-sensitive, so "boom3d" returns false.
        /// </summary>
        public bool CheckIfBoom(string appName)
        {
            if (appName == LocStrings.AppName || appName == "Boom3D.exe" || appName == "Boom3D")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// An unknown application is added with the equalizer selected now, in memory and in
        /// storage, so later passes reselect that title. The ContainsKey check above keeps Add from
        /// meeting a duplicate key.
        /// </summary>
        public void AutomaticEqualizerHandler()
        {
            if (Settings.Default.IsAutomaticEQEnabled && CurrentlyAudioPlayingApplication != null)
            {
                if (ApplicationEQPairs.ContainsKey(CurrentlyAudioPlayingApplication))
                {
                    SelectApplicationEqualizer();
                }
                else
                {
                    ApplicationEQPairs.Add(CurrentlyAudioPlayingApplication, Settings.Default.Equalizer.SelectedEqualizerName);

                    AutomaticEQDataAccess.Instance.AddRow(new AutomaticEQModel
                    {
                        ApplicationName = CurrentlyAudioPlayingApplication,
                        EQTitle = Settings.Default.Equalizer.SelectedEqualizerName
                    });
                }
            }
        }
        /// <summary>
        /// The indexer throws KeyNotFoundException for an unmapped name; AutomaticEqualizerHandler
        /// calls this only after ContainsKey.
        /// </summary>
        public void SelectApplicationEqualizer()
        {
            if (!string.IsNullOrEmpty(CurrentlyAudioPlayingApplication))
            {
                string eqTitle = ApplicationEQPairs[CurrentlyAudioPlayingApplication];

                SelectionUpdated?.Invoke(eqTitle);
            }
        }

        /// <summary>
        /// The indexer adds or replaces the in-memory entry, while storage gets UpdateRow; nothing
        /// happens when no application is current.
        /// </summary>
        public void UpdateEqualizerData_DB(string eqTitle)
        {
            if(CurrentlyAudioPlayingApplication != null)
            {
                ApplicationEQPairs[CurrentlyAudioPlayingApplication] = eqTitle;

                AutomaticEQDataAccess.Instance.UpdateRow(new AutomaticEQModel
                {
                    ApplicationName = CurrentlyAudioPlayingApplication,
                    EQTitle = eqTitle,
                });
            }
        }

        public void Dispose()
        {
            _sessionManager?.Dispose();
        }
    }
}
