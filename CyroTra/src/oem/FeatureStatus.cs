/*
 * JSON shapes for server-sent configuration. FeatureStatus maps the "show" and "enable" flags, and
 * InitValues maps a common cache time.
 */
using Newtonsoft.Json;

namespace CyroTra.oem
{
    /// <summary>
    /// serve配置信息，控制show和enable的
    /// </summary>
    public class FeatureStatus
    {
        [JsonProperty(PropertyName = "show")]
        public bool Show { get; set; }

        [JsonProperty(PropertyName = "enable")]
        public bool Enable { get; set; }
    }

    public class InitValues
    {
        [JsonProperty(PropertyName = "common_cache_time")]
        public int CommonCacheTime { get; set; } = 1;
    }
}
