/*
 * Describes an activity record that is stored as a SQLite row and sent as JSON. The Timestamp
 * offset cannot be stored directly, so it is split into two columns, a clock DateTime and the
 * offset in ticks. Timestamp is rebuilt only after both columns have been set, in either order.
 * The JSON Data payload is stored as a text column whose serialized form is cached until Data
 * changes. The post models wrap snapshots for upload and carry the server's per-id results.
 */
using System;
using System.Collections.Generic;
using SQLite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrateVik.Mobile.Core.Models.Store
{
    [Table("ActivitySnapshots")]
    public class ActivitySnapshot
    {
        /// <summary>
        /// Cache for DataStringified; it is cleared every time Data is assigned, so the next read
        /// serializes again.
        /// </summary>
        private string _DataStringified;
        /// <summary>
        /// Each column value waits in these fields until its partner arrives. For example, 10:00
        /// and 72,000,000,000 ticks (two hours) make 10:00 +02:00.
        /// </summary>
        private DateTime? _timestampDateTime;
        private long? _timestampTimeSpanTicks;

        [Column("id"), PrimaryKey]
        [JsonProperty("uniqueId")]
        public string Id { get; set; }

        [JsonProperty("snapshotName")]
        [Column("snapshotName")]
        public string SnapshotName { get; set; }

        /// <summary>
        /// Indexed and stored without the offset; reads derive it from Timestamp.
        /// </summary>
        [Column("timestampDateTime"), Indexed]
        [JsonIgnore]
        public DateTime TimestampDateTime
        {
            // Returns the clock time in the timestamp's own offset, so a row read back into a device
            // with a different zone still pairs with its stored offset only if both setters run.
            get => Timestamp.DateTime;
            set
            {
                _timestampDateTime = value;
                if (_timestampTimeSpanTicks.HasValue)
                {
                    Timestamp = new DateTimeOffset(_timestampDateTime.Value, TimeSpan.FromTicks(_timestampTimeSpanTicks.Value));
                }
            }
        }

        [Column("timestampTimeSpanTicks")]
        [JsonIgnore]
        public long TimestampTimeSpanTicks
        {
            // Because both column getters read Timestamp, assigning Timestamp directly is enough
            // for a save to write both columns.
            get => Timestamp.Offset.Ticks;
            set
            {
                _timestampTimeSpanTicks = value;
                if (_timestampDateTime.HasValue)
                {
                    Timestamp = new DateTimeOffset(_timestampDateTime.Value, TimeSpan.FromTicks(_timestampTimeSpanTicks.Value));
                }
            }
        }

        /// <summary>
        /// Left out of the table; it is kept only through the two timestamp columns.
        /// </summary>
        [Ignore]
        [JsonProperty("timestamp")]
        public DateTimeOffset Timestamp { get; set; }

        [Column("scope")]
        [JsonProperty("scope")]
        public string Scope { get; set; }

        [Column("thoroughfare"), Indexed]
        [JsonProperty("thoroughfare")]
        public string Thoroughfare { get; set; }

        [Column("countryLocality"), Indexed]
        [JsonProperty("countryLocality")]
        public string CountryLocality { get; set; }

        [Column("latitude")]
        [JsonProperty("latitude")]
        public double Latitude { get; set; }

        [Column("longitude")]
        [JsonProperty("longitude")]
        public double Longitude { get; set; }

        /// <summary>
        /// Used locally only and never serialized, so it is not sent to the server.
        /// </summary>
        [Column("isSynced")]
        [JsonIgnore]
        public bool IsSynced { get; set; } = false;

        private JToken _Data { get; set; }

        [Ignore]
        [JsonProperty("data")]
        public JToken Data
        {
            get => _Data;
            set
            {
                // Clearing the cache keeps the data column in step with the new token.
                _Data = value;
                _DataStringified = null;
            }
        }

        /// <summary>
        /// The column and JSON names use this spelling, and the internal setter keeps outside
        /// assemblies from changing the flag.
        /// </summary>
        [Column("isSyncFalied")]
        [JsonProperty("isSyncFalied")]
        public bool IsSyncFailed { get; internal set; } = false;

        /// <summary>
        /// This string is what SQLite stores for Data, limited to 8000 characters.
        /// </summary>
        [JsonIgnore]
        [Column("data"), MaxLength(8000)]
        public string DataStringified
        {
            get
            {
                // Serializes only when there is data and no cached text. A serialization error is
                // swallowed and null is returned.
                if (Data != null && _DataStringified == null)
                {
                    try
                    {
                        _DataStringified = JsonConvert.SerializeObject(Data);
                    }
                    catch { }
                }
                return _DataStringified;
            }
            set
            {
                // When IsEmpty is true, Data keeps its previous value.
                if (value.IsEmpty())
                {
                    return;
                }
                try
                {
                    // Assigning through Data clears the cache, so later reads serialize again
                    // instead of returning this text. Text that fails to parse is ignored and Data
                    // keeps its old value.
                    Data = JToken.Parse(value);
                }
                catch { }
            }
        }
    }

    /// <summary>
    /// Upload body: a token together with the batch of snapshots to send.
    /// </summary>
    public class PostActivitySnapshotModel
    {
        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("snapshots")]
        public IEnumerable<ActivitySnapshot> Snapshots { get; set; }
    }


    /// <summary>
    /// Server reply that reports, by Guid, which snapshots were created, updated or failed, and the
    /// error message for each.
    /// </summary>
    public class PostActivitySnapshotResoponse
    {
        [JsonProperty("errors")]
        public IDictionary<Guid, string> Errors { get; set; }

        [JsonProperty("failed")]
        public IEnumerable<Guid> Failed { get; set; }

        [JsonProperty("created")]
        public IEnumerable<Guid> Created { get; set; }

        [JsonProperty("updated")]
        public IEnumerable<Guid> Updated { get; set; }
    }
}
