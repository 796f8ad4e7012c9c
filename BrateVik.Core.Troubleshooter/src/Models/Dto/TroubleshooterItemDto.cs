/*
 * Extends an item row with the titles of its system area, part and symptom, a self flag, its
 * children and its videos, all filled in by the provider.
 */
using Newtonsoft.Json;
using SQLite;

namespace BrateVik.Core.Troubleshooter.Models.Dto
{
    [Table(TroubleshooterItem.TableName)]
    public class TroubleshooterItemDto : TroubleshooterItem
    {
        public string SystemArea { get; set; }
        public string SystemPart { get; set; }
        public string Symptom { get; set; }

        [JsonIgnore]
        public bool? IsSelf { get; set; }

        /// <summary>
        /// Ignore keeps Children out of SQLite column mapping.
        /// </summary>
        [Ignore, JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TroubleshooterItemDto[] Children { get; set; }
        public TroubleshooterYouTubeVideo[] YouTubeVideos { get; set; }
        public new string SupportUrl { get; set; }
    }
}
