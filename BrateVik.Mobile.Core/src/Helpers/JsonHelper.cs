/*
 * Loads a JSON file into a JToken and can then convert it to a typed object. Failures come back as
 * exceptions whose message names the file.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;

namespace BrateVik.Mobile.Core.Helpers
{
    public class JsonHelper
    {
        public static JToken FromFile(string fileName)
        {
            // The existence check gives a clearer message than the exception ReadAllText would
            // throw.
            if (!File.Exists(fileName))
            {
                throw new System.Exception("Json file not found. File name: " + fileName);
            }

            string content = File.ReadAllText(fileName);

            try
            {
                return JsonConvert.DeserializeObject<JToken>(content);
            }
            catch (Exception e)
            {
                // The parser's exception is kept as the inner exception.
                throw new Exception($"Unable to parse file to JToken. File name: '{fileName}'", e);
            }
        }

        public static T FromFile<T>(string fileName)
        {
            try
            {
                // The not-found and parse exceptions from FromFile are wrapped a second time here,
                // so the message names both the type and the file. An empty file deserializes to
                // null, and the resulting failure in ToObject is wrapped in the same way.
                var json = FromFile(fileName);
                return json.ToObject<T>();
            }
            catch (Exception e)
            {
                throw new Exception($"Unable to parse json file to object. Type: '{typeof(T)}' File name: '{fileName}'", e);
            }
        }
    }
}
