/*
 * One playlist entry holding an id, title, artist, media URL and artwork URL, each mapped to a
 * camel-case JSON name by its JsonProperty attribute.
 */
using Newtonsoft.Json;

namespace BrateVik.Mobile.AudioPlayer
{
    public class AudioItem
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("artist")]
        public string Artist { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("artworkUrl")]
        public string ArtworkUrl { get; set; }
    }
}
