/*
 * Holds one function argument for JSON, mapping snake_case keys onto these properties.
 */
using Newtonsoft.Json;

namespace CyroTra
{
    public class FuncArgs
    {
        [JsonProperty(PropertyName = "arg_name")]
        public string ArgName { get; set; }

        [JsonProperty(PropertyName = "arg_desc")]
        public string ArgDesc { get; set; }

        [JsonProperty(PropertyName = "arg_type")]
        public string ArgType { get; set; }

        /// <summary>
        /// Typed object, so Json.NET leaves nested objects or arrays as JToken values.
        /// </summary>
        [JsonProperty(PropertyName = "arg_value")]
        public object ArgValue { get; set; }
    }
}
