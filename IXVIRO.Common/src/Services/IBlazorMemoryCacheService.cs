using System;

namespace IXVIRO.Common.Services;

/// <summary>
/// Defines methods for managing cached data used by host applications.
/// </summary>  
/// <remarks>
/// Encapsulates operations related to retrieving, storing, and removing cached data by a key value for efficient
/// data access in host applications. Implementations typically interact with an underlying cache system by IMemoryCache.
/// </remarks>
public interface IBlazorMemoryCacheService
{
    /// <summary>
    /// Retrieves data associated with the specified key from the cache. Returns null if the key does not exist.
    /// </summary>
    /// <typeparam name="T">The type of the cached data.</typeparam>
    /// <param name="key">The case-insensitive key identifying the data to retrieve from the cache. Cannot be null.</param>
    /// <returns>The data stored in the cache for the given key, or null if not found.</returns>
    T Get<T>(string key);

    /// <summary>Attempts to retrieve a value from the cache by the specified key.</summary>
    /// <typeparam name="T">The type of the cached data.</typeparam>
    /// <param name="key">The case-insensitive key identifying the data to retrieve from the cache. Cannot be null.</param>
    /// <param name="value">
    /// (via out variable) The <typeparamref name="T"/> data stored in the cache for the given key, if found; otherwise, the
    /// default value for type <typeparamref name="T"/>.
    /// </param>
    /// <returns>True if the value is found; otherwise false.</returns>
    bool TryGetValue<T>(string key, out T? value);

    /// <summary>
    /// Stores the specified value in the cache under the given key, with optional expiration.
    /// </summary>
    /// <param name="key">The cache key under which to store the value. Cannot be null or empty.</param>
    /// <param name="value">The value to store in the cache. Can be null.</param>
    /// <param name="absoluteExpiration">The absolute time after which the cached value expires. If null, the value does not expire.</param>
    void Set(string key, object? value, TimeSpan? absoluteExpiration = null);

    /// <summary>
    /// Removes the cached item associated with the specified key from the cache.
    /// </summary>
    /// <remarks>If the specified key does not exist in the cache, the method performs no action. This
    /// method does not throw an exception if the key is not found.</remarks>
    void Remove(string key);
}
