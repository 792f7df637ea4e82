/*
 * Plain holder for one cached entry: name, version, content with length and CRC32 text, optional
 * expiry and timestamps, with no logic of its own.
 */
using System;
using System.Data.SQLite;

namespace CyroTra
{
    public class CacheInfo
    {
        public int Id { get; set; }
        public bool IsExpired { get; set; } = false;
        public string CacheName { get; set; }
        public string Version { get; set; }
        public string Content { get; set; }
        /// <summary>
        /// Set by callers; it is not derived from Content.
        /// </summary>
        public int ContentLength { get; set; } = 0;
        public string Crc32 { get; set; }
        public DateTime? ExpireTime { get; set; } = null;
        public string ExtraInfo { get; set; }
        public DateTime Created { get; set; }
        public DateTime LastUpdated { get; set; }
    }
}
