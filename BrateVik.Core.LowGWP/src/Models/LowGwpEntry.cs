/*
 * Maps one row of the valves_refs SQLite table, which is also the JSON shape under camel-case
 * names. Each row pairs a valve, an old ref and a new ref, by id and by display name, with tuning,
 * capacity and one-character level values.
 */
using Newtonsoft.Json;
using BrateVik.Core.JsonConverters;
using BrateVik.Core.Helpers;
using SQLite;

namespace BrateVik.Core.LowGWP.Models
{
    [Table(TableName)]
    public class LowGwpEntry : LowGwpOption
    {
        /// <summary>
        /// The provider's raw SQL spells out valves_refs itself, so renaming this constant also
        /// means changing those query strings.
        /// </summary>
        public const string TableName = "valves_refs";

        /// <summary>
        /// Path is the primary key, so each row needs a distinct path; the three ids below are
        /// indexed separately because the provider filters on each alone.
        /// </summary>
        [PrimaryKey, JsonProperty("path")]
        public string Path { get; set; }

        [Indexed, JsonProperty("valveId")]
        public string ValveId { get; set; }
        [Indexed, JsonProperty("oldRefId")]
        public string OldRefId { get; set; }
        [Indexed, JsonProperty("newRefId")]
        public string NewRefId { get; set; }

        [JsonProperty("valve")]
        public string Valve { get; set; }
        [JsonProperty("oldRef")]
        public string OldRef { get; set; }
        [JsonProperty("newRef")]
        public string NewRef { get; set; }

        /// <summary>
        /// Nullable, so a row can have no tuning or capacity value.
        /// </summary>
        [JsonProperty("tuning"), JsonConverter(typeof(DecimalPointConverter))]
        public double? Tuning { get; set; }
        /// <summary>
        /// MaxLength(1) declares these level and colour columns as one character wide.
        /// </summary>
        [MaxLength(1), JsonProperty("low")]
        public string Low { get; set; }
        [MaxLength(1), JsonProperty("medium")]
        public string Medium { get; set; }
        [MaxLength(1), JsonProperty("high")]
        public string High { get; set; }
        [JsonProperty("capLow"), JsonConverter(typeof(DecimalPointConverter))]
        public double? CapLow { get; set; }
        [JsonProperty("capMedium"), JsonConverter(typeof(DecimalPointConverter))]
        public double? CapMedium { get; set; }
        [JsonProperty("capHigh"), JsonConverter(typeof(DecimalPointConverter))]
        public double? CapHigh { get; set; }
        [MaxLength(1), JsonProperty("recColor")]
        public string RecColor { get; set; }
        [JsonProperty("recText")]
        public string RecText { get; set; }
        [JsonProperty("oldRefrigerantClass")]
        public string OldRefrigerantClass { get; set; }
        [JsonProperty("newRefrigerantClass")]
        public string NewRefrigerantClass { get; set; }

        /// <summary>
        /// The provider passes every incoming id through this before comparing it with ValveId,
        /// OldRefId or NewRefId, so the stored ids must already be in that form.
        /// </summary>
        public static string StringToId(string str) => DescribedEntityHelper.StringToId(str);
    }
}
