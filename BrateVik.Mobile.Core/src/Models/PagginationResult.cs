/*
 * Paging response carrying a total count, the current page and a payload of any type T.
 */
using Newtonsoft.Json;

namespace BrateVik.Mobile.Core.Models
{
    public class PagginationResult<T>
    {
        [JsonProperty("total")]
        public int Total { set; get; }

        [JsonProperty("currentPage")]
        public int CurrentPage { set; get; }

        [JsonProperty("data")]
        public T Data { set; get; }
    }
}
