/*
 * The play-audio request: the playlist, the index to start at and the start offset in seconds.
 */
using Newtonsoft.Json;

namespace BrateVik.Mobile.AudioPlayer.Models
{
    public class PlayAudioRequestModel
    {
        [JsonProperty("playlist")]
        public IEnumerable<AudioItem> Playlist { get; set; }

        [JsonProperty("playlistIndex")]
        public int PlayListIndex { get; set; }

        [JsonProperty("playlistItemTimeSec")]
        public int PlaylistItemTimeSec { get; set; }
    }
}
