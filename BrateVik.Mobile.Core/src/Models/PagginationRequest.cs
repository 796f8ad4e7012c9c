/*
 * Paging request; a missing offset stays 0 and a missing pageSize keeps 30.
 */
using Newtonsoft.Json;

namespace BrateVik.Mobile.Core.Models
{
    public class PagginationRequest
    {
        [JsonProperty("offset")]
        public int Offset { set; get; }

        [JsonProperty("pageSize")]
        public int PageSize { set; get; } = 30;
    }
}
