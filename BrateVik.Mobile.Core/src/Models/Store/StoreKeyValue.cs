/*
 * Key/value pair whose value is a JToken, with helpers that convert it to and from the JSON text
 * kept in storage.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrateVik.Mobile.Core.Models.Store
{
    public class StoreKeyValue
    {
        public StoreKeyValue()
        {

        }

        public StoreKeyValue(string key, JToken value)
        {
            Key = key;
            Value = value;
        }

        /// <summary>
        /// The text is parsed before the other constructor assigns the fields.
        /// </summary>
        public StoreKeyValue(string key, string serializedValue)
            : this(key, DeserializeValue(serializedValue))
        {
        }

        public string Key { get; set; }

        public JToken Value { get; set; }

        public void SetValueFromSerialized(string value)
        {
            Value = DeserializeValue(value);
        }

        public string GetSerializedValue()
        {
            return SerializeValue(Value);
        }

        public static JToken DeserializeValue(string value)
        {
            // Null text becomes a JSON null token rather than a C# null.
            if (value == null)
            {
                return JValue.CreateNull();
            }

            // sqlite (or SqlLite-net) returns a value with two backslashes around strings values
            // therefore we must to clean that
            switch (value)
            {
                // Example: the text "\"abc\"" loses its outer quotes, then its backslashes, then
                // its inner quotes, giving abc. It is then rewrapped as "abc" and parses to the
                // string abc.
                case var v when v.StartsWith("\"\\\"") && v.EndsWith("\\\"\""):
                    value = $"\"{v.Trim('"').Trim('\\').Trim('"')}\"";
                    break;
            }
            return JsonConvert.DeserializeObject<JToken>(value);
        }

        public static string SerializeValue(JToken value)
        {
            if (value == null)
            {
                // A null token gives null text, not the string "null", and DeserializeValue turns
                // that back into a JSON null token.
                return null;
            }

            return JsonConvert.SerializeObject(value);
        }
    }
}
