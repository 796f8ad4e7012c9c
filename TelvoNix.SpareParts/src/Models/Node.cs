using Newtonsoft.Json;

namespace TelvoNix.SpareParts.Models
{
    //ORDER MUST BE SPECIFIED FOR MODEL PROPERTIES THAT ARE USED IN DATA-BINDING OTHERWISE WE WONT BE ABLE TO ITERATE THROUGH THE JPROPERTIES
    public class Node
    {
        /// <summary>
        /// Title at Order 1 precedes url and description, which share Order 5.
        /// </summary>
        [JsonProperty("title", Order = 1)]
        public string Title { get; set; }

        [JsonProperty("url", Order = 5)]
        public string Url { get; set; }

        /// <summary>
        /// Same Order as Url, so their relative position is not fixed by Order alone.
        /// </summary>
        [JsonProperty("description", Order = 5)]
        public string Description { get; set; }
    }
}
