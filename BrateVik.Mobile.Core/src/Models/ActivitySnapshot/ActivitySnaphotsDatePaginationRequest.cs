/*
 * Pagination request that limits results to a from/to date range and can also give one day.
 */
using System;
using Newtonsoft.Json;

namespace BrateVik.Mobile.Core.Models.ActivitySnapshot
{
    public class ActivitySnaphotsDatePaginationRequest : PagginationRequest
    {
        [JsonProperty("from")]
        public DateTime FromDate { get; set; }

        [JsonProperty("to")]
        public DateTime ToDate { get; set; }

        /// <summary>
        /// Nullable, so the "day" field may be left out.
        /// </summary>
        [JsonProperty("day")]
        public DateTime? Day { get; set; }
    }
}
