/*
 * Request payload with an endpoint, arbitrary JSON data and optional query parameters, plus
 * helpers that read those parameters without failing when the parameter map is missing.
 */
using BrateVik.Mobile.Core.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace BrateVik.Mobile.Core.Models
{
    public class HttpRequestDataModel
    {
        #region Public Properties

        [JsonProperty("endpoint")]
        public string Endpoint { set; get; }

        [JsonProperty("data")]
        public JToken Data { set; get; }

        [JsonProperty("params")]
        public Dictionary<string, string> QueryParams { set; get; }

        #endregion

        #region Helper methods

        /// <summary>
        /// Reads the "culture" parameter and uses "en" when there are no parameters or no value;
        /// for example params {culture: fr} gives fr, and null params give en.
        /// </summary>
        public string GetCulture()
        {
            var baseCulture = "en";
            string queryCulture = null;

            QueryParams?.TryGetValue("culture", out queryCulture);

            queryCulture = queryCulture.SelfOrDefault(baseCulture);

            return queryCulture;
        }

        /// <summary>
        /// Null when QueryParams is null; otherwise GetOrDefault decides the result for a missing
        /// key.
        /// </summary>
        public string GetQueryParam(string key) => QueryParams?.GetOrDefault(key);

        #endregion
    }
}
