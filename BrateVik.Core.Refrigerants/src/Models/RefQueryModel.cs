/*
 * Query model that also names the refrigerant to look up.
 */
using Newtonsoft.Json;

namespace BrateVik.Core.Refrigerants.Models
{
    public class RefQueryModel : QueryModel
    {
        [JsonProperty("refId")]
        public string RefId { get; set; }
    }
}
