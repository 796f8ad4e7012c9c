/*
 * Acts as a Newtonsoft converter for decimal, double and float, including their nullable forms.
 * Numeric tokens are converted directly to the target type. Any other value is read as an
 * invariant-culture string with commas treated as decimal points, so "3,5" becomes 3.5. Empty
 * input yields null for a nullable target, the existing value when null handling is Ignore, and an
 * exception otherwise. Writing passes the value unchanged to the writer.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;

namespace BrateVik.Core.JsonConverters
{
    public class DecimalPointConverter : JsonConverter
    {
        public DecimalPointConverter()
        {
        }

        public DecimalPointConverter(NullValueHandling nullValueHandling)
        {
            // This setting overrides the serializer's NullValueHandling; when it is left null, the
            // serializer's own setting is used.
            NullValueHandling = nullValueHandling;
        }

        public NullValueHandling? NullValueHandling { get; }

        public override bool CanConvert(Type objectType)
        {
            // Unwraps Nullable<T>, so that decimal?, double? and float? are accepted too.
            objectType = Nullable.GetUnderlyingType(objectType) ?? objectType;

            return objectType == typeof(decimal)
                || objectType == typeof(double)
                || objectType == typeof(float);
        }

        public override object ReadJson(
            JsonReader reader,
            Type objectType,
            object existingValue,
            JsonSerializer serializer)
        {
            var underlyingType = Nullable.GetUnderlyingType(objectType);

            // Numeric JSON tokens arrive as double, long or decimal and are converted to the
            // unwrapped target type.
            if (reader.Value is double dble)
            {
                return Convert.ChangeType(dble, underlyingType ?? objectType);
            }

            if (reader.Value is long lng)
            {
                return Convert.ChangeType(lng, underlyingType ?? objectType);
            }

            if (reader.Value is decimal dec)
            {
                return Convert.ChangeType(dec, underlyingType ?? objectType);
            }

            var str = Convert.ToString(reader.Value, CultureInfo.InvariantCulture);
            // Every comma becomes a point before parsing, so " 2,75 " is parsed as 2.75.
            str = str?.Trim().Replace(',', '.');

            var nullable = underlyingType != null;
            var handleNull = (NullValueHandling ?? serializer.NullValueHandling) == Newtonsoft.Json.NullValueHandling.Ignore;

            // A JSON null comes through here as an empty string.
            if (string.IsNullOrEmpty(str))
            {
                if (nullable)
                    return null;

                if (handleNull)
                    return existingValue;

                throw new JsonReaderException($"{reader.Path}: Unable to convert 'null' to type '{objectType.Name}'", reader.Path, 1, 1, null);
            }

            // The parse uses NumberStyles.Any with the invariant culture, so signs, exponents and
            // surrounding whitespace are accepted.
            if (double.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out var val))
                return Convert.ChangeType(val, underlyingType ?? objectType);

            throw new JsonReaderException($"{reader.Path}: Unable to parse value '{reader.Value}' to '{objectType.Name}'", reader.Path, 1, 1, null);
        }

        public override void WriteJson(
            JsonWriter writer,
            object value,
            JsonSerializer serializer)
        {
            writer.WriteValue(value);
        }
    }
}
