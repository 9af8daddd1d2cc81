/*
 * Maintains the audio sessions of one output endpoint, wrapped as VolumeSession objects, and
 * exposes the active ones as an observable collection. UpdateSessions disposes the old wrappers,
 * refreshes the endpoint's session list and rebuilds everything. It runs at construction and,
 * through the captured SynchronizationContext, whenever a new session is created. Per-session
 * events then keep the active collection in step: state changes refilter it, and disconnects
 * remove the session. If the endpoint's own session control reports a disconnect, Recreate rebinds
 * to a fresh copy of the device and starts over.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Windows.System.Diagnostics;
using Boom3D.CoreAudio.Common;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;

namespace Boom3D.Audio
{
    internal class AudioSessionManager : IAudioSessionEventsHandler
    {
        public ObservableCollection<VolumeSession> Sessions => _activeSessions;
        private MMDevice? _endpoint;
        private readonly SynchronizationContext _synchronizer = SynchronizationContext.Current;

        /// <summary>
        /// Every wrapped session of the endpoint, active or not; _activeSessions holds the subset
        /// whose IsActive is true.
        /// </summary>
        private readonly List<VolumeSession> _allSessions = new List<VolumeSession>();
        public SmartObservableCollection<VolumeSession> _activeSessions = new SmartObservableCollection<VolumeSession>();

        public AudioSessionManager(MMDevice endpoint)
        {
            _endpoint = endpoint;
            UpdateSessions();
            _endpoint.AudioSessionManager.OnSessionCreated += AudioSessionManager_OnSessionCreated;
            _endpoint.AudioSessionManager.AudioSessionControl.RegisterEventClient(this);
        }

        private void AudioSessionManager_OnSessionCreated(object sender, IAudioSessionControl newSession)
        {
            _synchronizer.Post(_ => UpdateSessions(), this);
        }

        private void UpdateSessions()
        {
            try
            {
                // Old wrappers are disposed before the refresh so they unregister their event
                // callbacks and stop raising events into this manager.
                foreach (VolumeSession session in _allSessions)
                {
                    session.Dispose();
                }

                _endpoint!.AudioSessionManager.RefreshSessions();
                _allSessions.Clear();

                SessionCollection collection = _endpoint!.AudioSessionManager.Sessions;
                for (int i = 0; i < collection.Count; i++)
                {
                    // Sessions owned by this process are skipped, so the app does not list its own
                    // audio.
                    if (collection[i].GetProcessID != (uint)Process.GetCurrentProcess().Id)
                    {
                        VolumeSession session = new VolumeSession(_synchronizer, collection[i]);
                        session.SessionDisconnected += SessionInfo_SessionDisconnected;
                        session.SessionStateChanged += SessionInfo_SessionStateChanged;
                        _allSessions.Add(session);
                    }
                }
                // Inactive sessions stay in _allSessions, so a later state change can bring them
                // back into the active collection.
                _activeSessions.Replace(_allSessions.Where(session => session.IsActive));
            }
            catch
            {
                // Any failure while enumerating leaves both lists empty instead of half built.
                _allSessions.Clear();
                _activeSessions.Clear();
            }
        }

        private void SessionInfo_SessionStateChanged(object? sender, EventArgs e)
        {
            _activeSessions.Replace(_allSessions.Where(session => session.IsActive));
        }

        private void SessionInfo_SessionDisconnected(object? sender, VolumeSession session)
        {
            // Removal is by reference; the disconnected wrapper has already dropped its session
            // control.
            _allSessions.RemoveAll(s => s == session);
            var index = _activeSessions.IndexOf(session);
            if (index >= 0)
                _activeSessions.RemoveAt(index);
        }

        void IAudioSessionEventsHandler.OnVolumeChanged(float volume, bool isMuted)
        {
        }

        void IAudioSessionEventsHandler.OnDisplayNameChanged(string displayName)
        {
        }

        void IAudioSessionEventsHandler.OnIconPathChanged(string iconPath)
        {
        }

        void IAudioSessionEventsHandler.OnChannelVolumeChanged(uint channelCount, IntPtr newVolumes, uint channelIndex)
        {
            // It's the channel side-volume of each channal, we can ignore it;
        }

        void IAudioSessionEventsHandler.OnGroupingParamChanged(ref Guid groupingId)
        {
        }

        void IAudioSessionEventsHandler.OnStateChanged(AudioSessionState state)
        {
        }

        void IAudioSessionEventsHandler.OnSessionDisconnected(AudioSessionDisconnectReason disconnectReason)
        {
            // Fired for the endpoint's own session control rather than a per-app session; the
            // rebuild is posted to the captured context.
            _synchronizer.Post(_ => Recreate(), this);
        }

        private void Recreate()
        {
            // Handlers come off the old device before cloning so callbacks do not reach this
            // manager from both the old and the new MMDevice; sessions are rebuilt before the
            // handlers are attached again, in the same order as the constructor.
            _endpoint!.AudioSessionManager.OnSessionCreated -= AudioSessionManager_OnSessionCreated;
            _endpoint.AudioSessionManager.AudioSessionControl.UnRegisterEventClient(this);
            _endpoint = _endpoint.Clone();
            UpdateSessions();
            _endpoint.AudioSessionManager.OnSessionCreated += AudioSessionManager_OnSessionCreated;
            _endpoint.AudioSessionManager.AudioSessionControl.RegisterEventClient(this);
        }
    }
}
