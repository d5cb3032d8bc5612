/*
 * Keeps objects in an in-process dictionary with case-insensitive keys, each with an optional
 * absolute expiry fixed when Set is called. Reads go through TryGetValue, which returns live
 * entries and drops expired ones on the spot, so stale items stay in memory until they are read,
 * replaced or removed.
 */
using System;
using System.Collections.Generic;

namespace IXVIRO.Common.Services
{
    public class BlazorMemoryCacheService : IBlazorMemoryCacheService
    {
        private readonly Dictionary<string, CacheItem> _cache = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Returns the default (null for reference types) when the key is missing or its entry has
        /// expired.
        /// </summary>
        public T Get<T>(string key)
        {
            if (TryGetValue(key, out T? value))
            {
                return value!;
            }

            return default!;
        }

        public bool TryGetValue<T>(string key, out T? value)
        {
            value = default;

            if (_cache.TryGetValue(key, out var item))
            {
                // An entry set with a five-minute expiry is returned until five minutes after Set;
                // the first read after that removes it and reports a miss.
                if (item.Expiration == null || item.Expiration > DateTimeOffset.UtcNow)
                {
                    // The cast throws if the stored object is not a T.
                    value = (T)item.Value!;
                    return true;
                }

                // Expired
                _cache.Remove(key);
            }

            return false;
        }

        public void Set(string key, object value, TimeSpan? absoluteExpiration = null)
        {
            // With no expiration given, the entry never expires and stays until it is overwritten
            // or removed.
            DateTimeOffset? expiration = absoluteExpiration.HasValue
                ? DateTimeOffset.UtcNow.Add(absoluteExpiration.Value)
                : null;

            _cache[key] = new CacheItem
            {
                Value = value,
                Expiration = expiration
            };
        }

        public void Remove(string key)
        {
            _cache.Remove(key);
        }

        private class CacheItem
        {
            public object? Value { get; set; }
            public DateTimeOffset? Expiration { get; set; }
        }
    }
}
