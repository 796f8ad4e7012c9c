/*
 * Keeps at most one MediaPlayer at a time for a playlist. PlayAudio replaces the list and starts
 * an item, and each item's Completion starts the next, until an index out of range closes
 * playback. playerLock is taken by PlayAudio, by every Completion callback and by LastPlayedItem,
 * and guards the player, the list, the index and the saved position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Media;
using BrateVik.Mobile.AudioPlayer.Models;
using BrateVik.Mobile.Core;
using BrateVik.Mobile.Core.Handlers;

namespace BrateVik.Mobile.AudioPlayer.Droid
{
    /// <summary>
    /// Plays a playlist with Android's media player from the given item and position, one item
    /// after another; the player closes after the last item, or reports the error that stops it.
    /// </summary>
    public class DroidAudioPlayerService : IAudioPlayerService
    {
        private readonly object playerLock = new object();
        private MediaPlayer player;
        private List<AudioItem> playlist = new List<AudioItem>();
        private int playlistIndex;
        private AudioItem playing;
        private int playedMs;

        public event EventHandler<Exception> OnError;

        public event EventHandler<bool> OnClosed;

        /// <summary>The item playing (or played last) and how far it has played.</summary>
        public LastPlayedAudioPostion LastPlayedItem
        {
            get
            {
                lock (playerLock)
                {
                    // While a player exists its live position is used, otherwise the position
                    // saved at release; for example, 95,400 ms gives TimeSec 95.
                    return playing == null ? null : new LastPlayedAudioPostion { Id = playing.Id, TimeSec = (player?.CurrentPosition ?? playedMs) / 1000 };
                }
            }
        }

        public void PlayAudio(IJsRequestHandler jsRequestHandler, IEnumerable<AudioItem> playlist, int audioIndex, int positionSec = 0)
        {
            lock (playerLock)
            {
                this.playlist = playlist?.ToList() ?? new List<AudioItem>();
                Play(audioIndex, positionSec);
            }
        }

        private void Play(int index, int positionSec)
        {
            // The old player is released, and its position saved, before the index check, so an
            // out-of-range index still stops playback.
            ReleasePlayer();
            // The last item completing leads here with Count as the index, and OnClosed is raised
            // with true.
            if (index < 0 || index >= playlist.Count)
            {
                OnClosed?.Invoke(this, true);
                return;
            }

            playlistIndex = index;
            var item = playlist[index];
            try
            {
                var mediaPlayer = new MediaPlayer();
                mediaPlayer.SetDataSource(item.Url);
                mediaPlayer.Prepare();
                mediaPlayer.SeekTo(positionSec * 1000);
                mediaPlayer.Completion += (sender, e) =>
                {
                    lock (playerLock)
                    {
                        // Only the current player advances the list; a completion from a player
                        // that was already replaced is ignored.
                        if (sender == player) Play(playlistIndex + 1, 0);
                    }
                };
                player = mediaPlayer;
                playing = item;
                mediaPlayer.Start();
            }
            catch (Exception ex)
            {
                App.LogError($"Unable to play '{item.Url}'. {ex}");
                ReleasePlayer();
                OnError?.Invoke(this, ex);
            }
        }

        private void ReleasePlayer()
        {
            if (player != null) playedMs = player.CurrentPosition;
            player?.Release();
            player = null;
        }
    }
}
