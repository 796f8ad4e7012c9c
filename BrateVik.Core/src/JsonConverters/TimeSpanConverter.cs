using Newtonsoft.Json;
using System;

namespace BrateVik.Core.JsonConverters
{
    /// <summary>
    /// Json converter that writes and reads Timespan values to and from milliseconds.
    /// </summary>
    public class TimeSpanConverter : JsonConverter<TimeSpan?>
    {
        /// <summary>
        /// False by default, so the parameterless constructor writes the TimeSpan itself.
        /// </summary>
        private readonly bool shouldWriteInMS;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeSpanConverter"/> class.
        /// </summary>
        public TimeSpanConverter()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeSpanConverter"/> class.
        /// </summary>
        /// <param name="shouldWriteInMS">Wether or not to write TimeSpan's in
        /// milliseconds.</param>
        public TimeSpanConverter(bool shouldWriteInMS)
        {
            this.shouldWriteInMS = shouldWriteInMS;
        }

        /// <summary>
        /// Reads the json.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="existingValue">The existing value.</param>
        /// <param name="hasExistingValue">if set to <c>true</c> [has existing value].</param>
        /// <param name="serializer">The serializer.</param>
        /// <returns>The Json value.</returns>
        public override TimeSpan? ReadJson(
            JsonReader reader,
            Type objectType,
            TimeSpan? existingValue,
            bool hasExistingValue,
            JsonSerializer serializer)
        {
            // Numbers are read as milliseconds and strings with TimeSpan.Parse; every other token
            // maps to null or zero.
            switch (reader.TokenType)
            {
                case JsonToken.Integer:
                case JsonToken.Float:
                    // Example: 1500 gives 1.5 seconds.
                    return TimeSpan.FromMilliseconds(Convert.ToDouble(reader.Value));
                case JsonToken.String:
                    // Throws on a string TimeSpan.Parse cannot read, such as an empty string.
                    return TimeSpan.Parse((string)reader.Value);
                case JsonToken.Null:
                case JsonToken.Undefined:
                case JsonToken.EndObject:
                default:
                    {
                        // A non-nullable target gets TimeSpan.Zero where the JSON has nothing to
                        // read.
                        var nullable = objectType == typeof(TimeSpan?);
                        if (nullable)
                        {
                            return null;
                        }

                        return TimeSpan.Zero;
                    }
            }
        }

        /// <summary>
        /// Writes the json.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="value">The value.</param>
        /// <param name="serializer">The serializer.</param>
        public override void WriteJson(
            JsonWriter writer,
            TimeSpan? value,
            JsonSerializer serializer)
        {
            // Milliseconds may be fractional, such as 1500.5.
            if (shouldWriteInMS)
                writer.WriteValue(value?.TotalMilliseconds);
            else
                writer.WriteValue(value);
        }
    }
}
