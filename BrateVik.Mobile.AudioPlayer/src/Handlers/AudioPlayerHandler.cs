/*
 * Runs one playback session per request and saves listening progress while it runs. PlayAudio
 * starts the player, starts a timer and then waits on a completion source that the service's
 * closed and error events finish. Each timer tick merges the service's last played position into a
 * stored id-to-seconds dictionary under the subclass's key.
 */
using BrateVik.Mobile.AudioPlayer.Models;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;
using BrateVik.Mobile.Core.Handlers.Foundation;
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json.Linq;
using Timer = System.Timers.Timer;

namespace BrateVik.Mobile.AudioPlayer.Handlers
{
    public abstract class AudioPlayerHandler : Handler
    {
        private static readonly double CurrentAudioItemTimerInterval = 5000;

        /// <summary>
        /// The System.Timers interval is in milliseconds, so progress is saved every 5 seconds
        /// while a session waits.
        /// </summary>
        Timer currentAudioItemTimer = new Timer(CurrentAudioItemTimerInterval);

        private IAudioPlayerService AudioPlayerService =>
            (App.Host as IAudioPlayerHost).AudioPlayerService;

        protected abstract string PlaybackStoreKey { get; }

        protected abstract IStoreHandler PlaybackStoreHandler { get; }

        /// <summary>
        /// Shared by PlayAudio, which awaits it, and the two service event handlers, which complete
        /// it.
        /// </summary>
        TaskCompletionSource<bool> PlayerClosedTcs = new TaskCompletionSource<bool>();

        public AudioPlayerHandler()
        {
            AudioPlayerService.OnClosed += AudioPlayerService_OnClosed;
            AudioPlayerService.OnError += AudioPlayerService_OnError;

            currentAudioItemTimer.Elapsed += CurrentAudioItemTimer_Elapsed;
        }

        private void CurrentAudioItemTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            PlaybackStoreHandler.GetAsync(PlaybackStoreKey)
                .ContinueWith(async x =>
                {
                    if (AudioPlayerService.LastPlayedItem == null)
                    {
                        return;
                    }


                    // A missing stored value gives null here, and the next line starts an empty
                    // dictionary in its place.
                    var store = x.Result.Value?.ToObject<Dictionary<string, int>>();

                    store ??= new Dictionary<string, int>();

                    // Example: with a store of {a: 40}, item a at 95 seconds gives {a: 95}, while
                    // item b at 10 seconds gives {a: 40, b: 10}.
                    if (store.ContainsKey(AudioPlayerService.LastPlayedItem.Id))
                    {
                        store[AudioPlayerService.LastPlayedItem.Id] = AudioPlayerService.LastPlayedItem.TimeSec;
                    }
                    else
                    {
                        store.Add(AudioPlayerService.LastPlayedItem.Id, AudioPlayerService.LastPlayedItem.TimeSec);
                    }

                    await PlaybackStoreHandler.Set(PlaybackStoreKey, store);
                });
        }

        [HandlerMethod("play-audio")]
        public async Task<JToken> PlayAudio(PlayAudioRequestModel request, IJsRequestHandler jsRequestHandler)
        {
            if (App.Host.IsOffline)
            {
                throw new DeviceIsOfflineException(null);
            }

            // A source already completed by an earlier close or error is replaced, or the await
            // below would return at once; a pending one is reused.
            PlayerClosedTcs = (PlayerClosedTcs?.Task.IsCompleted ?? false) ?
                new TaskCompletionSource<bool>() :
                PlayerClosedTcs;

            // The service call is posted to the main thread and not awaited, so the timer and the
            // wait start right away.
            MainThread
                    .BeginInvokeOnMainThread(() =>
                    {
                        AudioPlayerService.PlayAudio(jsRequestHandler, request.Playlist, request.PlayListIndex, request.PlaylistItemTimeSec);
                    });

            // An error from OnError faults the task and is swallowed here, so the request still
            // returns true.
            try
            {
                currentAudioItemTimer.Start();
                await PlayerClosedTcs.Task;
            }
            catch (Exception)
            { }
            finally
            {
                currentAudioItemTimer.Stop();
            }

            return JToken.FromObject(true);
        }

        private void AudioPlayerService_OnError(object sender, Exception e)
        {
            PlayerClosedTcs.TrySetException(e);
        }

        private void AudioPlayerService_OnClosed(object sender, bool e)
        {
            PlayerClosedTcs.TrySetResult(e);
        }
    }
}
