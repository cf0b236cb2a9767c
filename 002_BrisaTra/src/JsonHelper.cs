using System.Json;

namespace BrisaTra
{
    /// <summary>
    /// Reads one value of a JSON object, giving the default when the object doesn't hold the key
    /// or its value is null.
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// With convertValue a number or bool is given as its JSON text, e.g. 1042 as "1042";
        /// without it only a JSON string is taken.
        /// </summary>
        public static string ValueOrDefault(JsonValue json, string key, string defaultValue, bool convertValue)
        {
            if (json.ContainsKey(key) && json[key] != null)
            {
                JsonValue value = json[key];
                if (value.JsonType == JsonType.String)
                {
                    return (string)value;
                }
                if (convertValue && value is JsonPrimitive)
                {
                    return value.ToString();
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// A number is rounded, and a string is parsed; text that is not a number throws.
        /// </summary>
        public static int ValueOrDefault(JsonValue json, string key, int defaultValue)
        {
            if (json.ContainsKey(key) && json[key] != null)
            {
                return (int)json[key];
            }
            return defaultValue;
        }

        public static double ValueOrDefault(JsonValue json, string key, double defaultValue)
        {
            if (json.ContainsKey(key) && json[key] != null)
            {
                return (double)json[key];
            }
            return defaultValue;
        }
    }
}
