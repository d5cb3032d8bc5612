/*
 * Keeps values of any type in MAUI Preferences as JSON, each wrapped with a UTC expiry time. Save
 * writes the wrapper, and Load returns the value only until that time has passed, deleting the key
 * once it is found stale.
 */
using Microsoft.Maui.Storage;
using Newtonsoft.Json;

namespace IXVIRO.Mobile.Modules.Technician.Services
{
    public static class CacheHelper
    {
        public static void Save<T>(string key, T data, TimeSpan? expiration = null)
        {
            var entry = new CacheEntry<T>
            {
                Data = data,
                Expiration = DateTime.UtcNow + (expiration ?? TimeSpan.FromHours(24))
            };

            var json = JsonConvert.SerializeObject(entry);
            Preferences.Set(key, json);
        }

        public static T? Load<T>(string key)
        {
            if (!Preferences.ContainsKey(key))
                return default;

            var json = Preferences.Get(key, string.Empty);
            var entry = JsonConvert.DeserializeObject<CacheEntry<T>>(json);

            // A stored value that deserializes to null is removed just like an expired one, and
            // both return default(T).
            if (entry == null || DateTime.UtcNow > entry.Expiration)
            {
                Preferences.Remove(key); // Purge expired
                return default;
            }

            return entry.Data;
        }

        private class CacheEntry<T>
        {
            public T Data { get; set; }
            public DateTime Expiration { get; set; }
        }
    }
}
