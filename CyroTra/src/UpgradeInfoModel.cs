/*
 * Holds upgrade details deserialized from JSON, mapping snake_case keys onto these properties.
 */
using Newtonsoft.Json;

namespace CyroTra
{
    public class UpgradeInfoModel
    {
        [JsonProperty("min_version")]
        public string MinVersion { get; set; }

        /// <summary>
        /// Skipped by JSON serialization, so only code can set this.
        /// </summary>
        [JsonIgnore]
        public string UpgradeRate { get; set; }

        [JsonProperty("upgrade_url")]
        public string UpgradeUrl { get; set; }
    }
}
