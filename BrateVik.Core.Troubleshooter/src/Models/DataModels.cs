/*
 * Maps the rows of a SQLite troubleshooter database to classes through sqlite-net table attributes
 * and shapes their JSON form through Newtonsoft attributes. Items are addressed by Url and carry
 * ParentId and other ids that point at related items. Locales and YouTubeVideoLocales hold
 * per-language overrides for text columns, keyed by item or video id plus language. Links from
 * items to videos live in their own relation table, and PthRelations pairs pth path prefixes with
 * item URLs.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SQLite;
using System;

namespace BrateVik.Core.Troubleshooter.Models
{
    [Table("Items")]
    public class TroubleshooterItem
    {
        public const string TableName = "Items";

        [PrimaryKey]
        public int Id { get; set; }
        [Indexed]
        public int? ParentId { get; set; }
        /// <summary>
        /// Null ids are left out of the JSON output.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? GroupId { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? SystemAreaId { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? SystemPartId { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? SymptomId { get; set; }
        /// <summary>
        /// Indexed because the provider's query matches Url both exactly and by prefix.
        /// </summary>
        [Indexed]
        public string Url { get; set; }
        /// <summary>
        /// The stored Type column is the string form of ItemType; a row's Type value is parsed into
        /// ItemType here, and JSON carries ItemType instead.
        /// </summary>
        [JsonIgnore]
        public string Type
        {
            get { return ItemType.ToString(); }
            set
            {
                // Parsing ignores case, so "cause" and "Cause" both give Cause; null or blank
                // text, and text that fails to parse, fall back to Unknown.
                if (!String.IsNullOrWhiteSpace(value) && Enum.TryParse<TroubleshooterItemType>(value, true, out var itemType))
                {
                    ItemType = itemType;
                }
                else ItemType = TroubleshooterItemType.Unknown;
            }
        }

        /// <summary>
        /// Not a column, so it exists only in memory and in JSON, where StringEnumConverter writes
        /// the name, e.g. "Cause" rather than 5.
        /// </summary>
        [Ignore]
        [JsonConverter(typeof(StringEnumConverter))]
        public TroubleshooterItemType ItemType { get; set; }

        public bool IsGroup { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string Category { get; set; }
        public int SortOrder { get; set; }
        public string ProductTypeIds { get; set; }
        public string SupportUrl { get; set; }
    }

    /// <summary>
    /// Per-language overrides for an item; a null Title, Text or SupportUrl here falls back to the
    /// item's own value in the provider's query.
    /// </summary>
    [Table("Locales")]
    public class TroubleshooterItemLocale
    {
        public const string TableName = "Locales";
        public const string IndexName = "Locales_Index";

        /// <summary>
        /// ItemId and Language form one composite index named IndexName, with ItemId first,
        /// matching the join on both columns.
        /// </summary>
        [Indexed(Name = IndexName, Order = 0)]
        public int ItemId { get; set; }
        [Indexed(Name = IndexName, Order = 1)]
        public string Language { get; set; }

        public string Title { get; set; }
        public string Text { get; set; }
        public string SupportUrl { get; set; }
    }

    /// <summary>
    /// Has no primary key; a row applies when a requested pth path starts with its PthPath, and its
    /// Url then selects the related items.
    /// </summary>
    [Table("PthRelations")]
    public class TroubleshooterItemPthRelation
    {
        public const string TableName = "PthRelations";

        [Indexed]
        public string PthPath { get; set; }
        public string Url { get; set; }
    }

    [Table("ItemYouTubeVideoRelations")]
    public class TroubleshooterItemYouTubeVideoRelation
    {
        public const string TableName = "ItemYouTubeVideoRelations";
        public const string IndexName = "ItemYouTubeVideoRelations_Index";

        [Indexed(Name = IndexName, Order = 0)]
        public int ItemId { get; set; }
        [Indexed(Name = IndexName, Order = 1)]
        public int YouTubeVideoId { get; set; }
    }

    [Table("YouTubeVideos")]
    public class TroubleshooterYouTubeVideo
    {
        public const string TableName = "YouTubeVideos";

        /// <summary>
        /// JsonIgnore keeps this internal key out of JSON output, so clients see only
        /// YouTubeVideoId.
        /// </summary>
        [PrimaryKey, JsonIgnore]
        public int Id { get; set; }
        public string YouTubeVideoId { get; set; }
        public int StartTime { get; set; }
        public int EndTime { get; set; }

        public string Headline { get; set; }
        public string Description { get; set; }
    }

    [Table("YouTubeVideoLocales")]
    public class TroubleshooterYouTubeVideoLocale
    {
        public const string TableName = "YouTubeVideoLocales";
        public const string IndexName = "YouTubeVideoLocales_Index";

        /// <summary>
        /// Holds TroubleshooterYouTubeVideo.Id, not YouTubeVideoId, since the video query joins on
        /// L.Id = V.Id.
        /// </summary>
        [Indexed(Name = IndexName, Order = 0)]
        public int Id { get; set; }
        [Indexed(Name = IndexName, Order = 1)]
        public string Language { get; set; }

        public string Headline { get; set; }
        public string Description { get; set; }
    }
}
