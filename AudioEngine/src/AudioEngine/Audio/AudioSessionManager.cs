/*
 * Mirrors the audio sessions of one endpoint into an observable collection, leaving out sessions
 * owned by this process. UpdateSessions rebuilds everything from scratch: it disposes the old
 * SessionInfo wrappers, refreshes the endpoint's sessions and wraps each one again. The visible
 * subset is then those with ShouldShowInVolumeMixer set. A new session triggers a rebuild on the
 * captured context. A state change refilters the visible set, and a single session's disconnect
 * removes just that session. A disconnect reported on the endpoint's own session control runs
 * Recreate, which rebinds to a cloned endpoint.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using AudioEngine.Common;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
namespace AudioEngine.Audio
{
    public class AudioSessionManager : IAudioSessionEventsHandler, IDisposable
    {
        MMDevice _endpoint;
        readonly SynchronizationContext _synchronizer = SynchronizationContext.Current;
        readonly List<SessionInfo> _allSessions = [];
        public ObservableCollection<SessionInfo> Sessions => _activeSessions;
        /// <summary>
        /// Subset of _allSessions whose ShouldShowInVolumeMixer is true, exposed through Sessions.
        /// </summary>
        public SmartObservableCollection<SessionInfo> _activeSessions = [];
        bool disposedValue;
        public AudioSessionManager(MMDevice endpoint)
        {
            _endpoint = endpoint;
            UpdateSessions();
            _endpoint.AudioSessionManager.OnSessionCreated += AudioSessionManager_OnSessionCreated;
            // Registers for events on the endpoint's own session control. Of these callbacks, only
            // OnSessionDisconnected is acted on.
            _endpoint.AudioSessionManager.AudioSessionControl.RegisterEventClient(this);
        }
        void AudioSessionManager_OnSessionCreated(object sender, IAudioSessionControl newSession)
        {
            // The rebuild is posted to the captured context instead of running on the callback
            // thread.
            _synchronizer.Post(_ =>
            {
                UpdateSessions();
            }, this);
        }
        void UpdateSessions()
        {
            try
            {
                // Old wrappers are disposed before the rebuild, and every session is then wrapped
                // anew.
                foreach (SessionInfo sess in _allSessions)
                {
                    sess.Dispose();
                }
                _endpoint.AudioSessionManager.RefreshSessions();
                _allSessions.Clear();
                var sessionCollection = _endpoint.AudioSessionManager.Sessions;
                for (var i = 0; i < sessionCollection.Count; i++)
                {
                    // Sessions owned by this process are left out.
                    if (sessionCollection[i].GetProcessID != Process.GetCurrentProcess().Id)
                    {
                        SessionInfo sess = new(_synchronizer, sessionCollection[i]);
                        sess.SessionDisconnected += SessionInfo_SessionDisconnected;
                        sess.SessionStateChanged += SessionInfo_SessionStateChanged;
                        _allSessions.Add(sess);
                    }
                }
                // Replace raises a single Reset for the whole filtered list.
                _activeSessions.Replace(_allSessions.Where(session => session.ShouldShowInVolumeMixer));
            }
            catch
            {
                // On any failure both lists are emptied, so listeners see no sessions instead of a
                // partial set.
                _allSessions.Clear();
                _activeSessions.Clear();
            }
        }
        void SessionInfo_SessionStateChanged(object sender, EventArgs e)
        {
            // Refilters the full list, because a state change can move a session into or out of
            // the visible set.
            _activeSessions.Replace(_allSessions.Where(session => session.ShouldShowInVolumeMixer));
        }
        void SessionInfo_SessionDisconnected(object sender, SessionInfo session)
        {
            _ = _allSessions.RemoveAll(s => s == session);
            // An item-level Remove notification is raised only when the session was visible.
            var index = _activeSessions.IndexOf(session);
            if (index >= 0)
            {
                _activeSessions.RemoveAt(index);
            }
        }
        #region IAudioSessionEventsHandler interface
        void IAudioSessionEventsHandler.OnVolumeChanged(float volume, bool isMuted)
        {
        }
        void IAudioSessionEventsHandler.OnDisplayNameChanged(string displayName)
        {
        }
        void IAudioSessionEventsHandler.OnIconPathChanged(string iconPath)
        {
        }
        void IAudioSessionEventsHandler.OnChannelVolumeChanged(uint channelCount, nint newVolumes, uint channelIndex)
        {
        }
        void IAudioSessionEventsHandler.OnGroupingParamChanged(ref Guid groupingId)
        {
        }
        void IAudioSessionEventsHandler.OnStateChanged(AudioSessionState state)
        {
        }
        /// <summary>
        /// Recreate is posted to the captured context instead of running inside this callback.
        /// </summary>
        void IAudioSessionEventsHandler.OnSessionDisconnected(AudioSessionDisconnectReason disconnectReason)
        {
            //this seems to be the only way to "refresh"
            _synchronizer.Post(_ => Recreate(), this);
        }
        #endregion
        /// <summary>
        /// Unhooks from the current endpoint before switching to the object returned by Clone, so
        /// the old endpoint no longer calls this handler. It then rebuilds the sessions and hooks
        /// the new endpoint. Any failure is swallowed.
        /// </summary>
        void Recreate()
        {
            try
            {
                _endpoint.AudioSessionManager.OnSessionCreated -= AudioSessionManager_OnSessionCreated;
                _endpoint.AudioSessionManager.AudioSessionControl.UnRegisterEventClient(this);

                _endpoint = _endpoint.Clone();
                UpdateSessions();
                _endpoint.AudioSessionManager.OnSessionCreated += AudioSessionManager_OnSessionCreated;
                _endpoint.AudioSessionManager.AudioSessionControl.RegisterEventClient(this);
            }
            catch (Exception)
            {
            }
        }
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Disposal releases every wrapper and removes both subscriptions on the
                    // current endpoint.
                    foreach (SessionInfo sess in _allSessions)
                    {
                        sess.Dispose();
                    }
                    _endpoint.AudioSessionManager.OnSessionCreated -= AudioSessionManager_OnSessionCreated;
                    _endpoint.AudioSessionManager.AudioSessionControl.UnRegisterEventClient(this);
                }

                disposedValue = true;
            }
        }
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
