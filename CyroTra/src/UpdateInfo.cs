/*
 * Defines two Newtonsoft.Json data shapes used in update checking, with snake_case JSON names
 * mapped onto properties by attributes. ReqUpdateModel carries version, platform, channel and
 * pre-release fields. UpdateInfo carries a version, notes, download locations, checksums and a
 * size.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace CyroTra
{
    public class UpdateInfo
    {
        [JsonProperty("force_update")]
        public bool ForceUpdate { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("release_note")]
        public string ReleaseNote { get; set; }

        /// <summary>
        /// DownloadUrls deserializes to null, not an empty list, when the field is absent from the
        /// JSON.
        /// </summary>
        [JsonProperty("download_urls")]
        public List<string> DownloadUrls { get; set; }

        [JsonProperty("web_url")]
        public string WebUrl { get; set; }

        [JsonProperty("md5")]
        public string Md5 { get; set; }

        [JsonProperty("crc32")]
        public string Crc32 { get; set; }

        /// <summary>
        /// Missing JSON fields keep their defaults: an absent size reads as 0 and an absent
        /// force_update as false.
        /// </summary>
        [JsonProperty("size")]
        public long Size { get; set; }

        [JsonProperty("desc")]
        public string Desc { get; set; }
    }

    public class ReqUpdateModel
    {
        [JsonProperty("timestamp")]
        public long Timestamp { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("os")]
        public string Os { get; set; }

        [JsonProperty("arch")]
        public string Arch { get; set; }

        [JsonProperty("app_id")]
        public string AppID { get; set; }

        [JsonProperty("channel")]
        public string Channel { get; set; }

        [JsonProperty("request_from")]
        public string RequestFrom { get; set; }

        /// <summary>
        /// Serialized as a JSON boolean; when deserializing, a missing value leaves it false.
        /// </summary>
        [JsonProperty("allow_pre_release")]
        public bool AllowPreRelease { get; set; }
    }
}
