/*
 * Keeps values of type T in memory under string keys, each with an absolute deadline, a sliding
 * window or both. Add computes an expiry time when the entry is stored. TryGetValue drops an
 * expired entry on read and, for sliding entries, swaps in a renewed copy. A timer also sweeps
 * expired entries in the background. Dispose stops the timer and is also called from the
 * finalizer.
 */
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;

namespace CyroTra
{
    public class MemoryCache<T> : IDisposable
    {
        /// <summary>
        /// Entries are read-only, so renewing an expiry means replacing the whole entry in the
        /// dictionary.
        /// </summary>
        private class CacheItem
        {
            public DateTime ExpireTime { get; }
            public T Content { get; }

            public TimeSpan? SlidingExpiration { get; }

            public DateTime CreateTime { get; } = DateTime.UtcNow;


            public DateTime? AbsoluteExpiration { get; }

            public CacheItem(T content, DateTime expireTime, TimeSpan? slidingExpiration, DateTime? absoluteExpiration)
            {
                Content = content;
                ExpireTime = expireTime;
                SlidingExpiration = slidingExpiration;
                AbsoluteExpiration = absoluteExpiration;
            }
        }


        private readonly ConcurrentDictionary<string, CacheItem> _cache = new ConcurrentDictionary<string, CacheItem>();
        /// <summary>
        /// Only TryGetValue takes this lock; Add, Remove, Clear and the sweep rely on the
        /// dictionary's own thread safety.
        /// </summary>
        private readonly object _lock = new object();
        private readonly Timer _cleanupTimer;
        private bool _disposed = false;

        public MemoryCache(TimeSpan? cleanupInterval = null) 
        {
            try
            {
                // A due time of zero runs the first sweep right away, then every cleanupInterval,
                // or every minute when none is given.
                _cleanupTimer = new Timer(
                    _ => CleanExpiredEntries(),
                    null,
                    TimeSpan.Zero,
                    cleanupInterval ?? TimeSpan.FromMinutes(1));
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to initialize cleanup timer.");
                throw;
            }
        }

        public void Add(string key, T value,
            DateTime? absoluteExpiration = null,
            TimeSpan? slidingExpiration = null)
        {
            // Throws ArgumentException before anything is stored, so a bad call leaves the cache
            // unchanged.
            ValidateExpirationParams(ref absoluteExpiration, ref slidingExpiration);

            var expireTime = CalculateExpiration(absoluteExpiration, slidingExpiration);
            var item = new CacheItem(value, expireTime, slidingExpiration, absoluteExpiration);

            // An existing key is overwritten, not merged.
            _cache.AddOrUpdate(key, item, (k, old) => item);
        }

        public bool TryGetValue(string key, out T value)
        {
            value = default;
            if (!_cache.TryGetValue(key, out var item))
                return false;
            lock (_lock)
            {
                // 检查过期
                if (DateTime.UtcNow > item.ExpireTime)
                {
                    _cache.TryRemove(key, out _);
                    return false;
                }

                // 更新滑动过期时间
                if (item.SlidingExpiration.HasValue)
                {
                    // Items are immutable, so renewal swaps in a new item; with a 5 minute sliding
                    // window a read at 10:00 moves expiry to 10:05, or to the absolute limit if earlier.
                    var newItem = new CacheItem(
                        item.Content,
                        CalculateExpiration(item.AbsoluteExpiration, item.SlidingExpiration),
                        item.SlidingExpiration,
                        item.AbsoluteExpiration);
                    // TryUpdate only succeeds if the entry is still the one read above; if an Add
                    // replaced it in the meantime, the newer entry is kept.
                    _cache.TryUpdate(key, newItem, item);
                }

                value = item.Content;
                return true;
            }
        }

        public bool Remove(string key) => _cache.TryRemove(key, out _);

        public void Clear() => _cache.Clear();

        private DateTime CalculateExpiration(DateTime? absoluteExpiration, TimeSpan? slidingExpiration)
        {
            var now = DateTime.UtcNow;
            // A missing limit counts as DateTime.MaxValue, so it never wins the comparison below.
            var absolute = absoluteExpiration ?? DateTime.MaxValue;
            var sliding = slidingExpiration.HasValue ?
                now.Add(slidingExpiration.Value) :
                DateTime.MaxValue;

            // With an absolute limit three minutes ahead and a five-minute window, the earlier
            // time, three minutes ahead, becomes the expiry.
            return absolute < sliding ? absolute : sliding;
        }

        private void ValidateExpirationParams(
            ref DateTime? absoluteExpiration,
            ref TimeSpan? slidingExpiration)
        {
            // Rules: at least one policy, an absolute time not already past in UTC, and a sliding
            // window greater than zero.
            if (!absoluteExpiration.HasValue && !slidingExpiration.HasValue)
                throw new ArgumentException("必须指定至少一种过期策略");

            if (absoluteExpiration.HasValue &&
                absoluteExpiration.Value < DateTime.UtcNow)
                throw new ArgumentException("绝对过期时间不能早于当前时间");

            if (slidingExpiration.HasValue &&
                slidingExpiration.Value <= TimeSpan.Zero)
                throw new ArgumentException("滑动过期时间必须大于零");
        }

        private void CleanExpiredEntries()
        {
            try
            {
                var now = DateTime.UtcNow;
                // Iterates over a snapshot list, so removals do not disturb the enumeration.
                foreach (var kvp in _cache.ToList())
                {
                    if (now > kvp.Value.ExpireTime)
                    {
                        _cache.TryRemove(kvp.Key, out _);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so an exception does not escape the timer
                // callback.
                Log.Error(ex, "Error during cache cleanup.");
            }
        }

        public void Dispose()
        {
            // The flag makes repeated Dispose calls, including the one from the finalizer, dispose
            // the timer only once.
            if (!_disposed)
            {
                _cleanupTimer?.Dispose();
                _disposed = true;
            }
            GC.SuppressFinalize(this);
        }

        ~MemoryCache() { Dispose(); }
    }
}
