using System;
using System.Threading;
using System.Threading.Tasks;

namespace IXVIRO.Common.Interfaces;

/// <summary>
/// Defines a minimal, storage-agnostic abstraction over cache operations used across IXVIRO components.
/// </summary>
/// <remarks>
/// <para>
/// <b>Purpose:</b> Standardize how services read and write cached data across technologies
/// (e.g., <i>Blazor WebAssembly</i> uses <c>IMemoryCache</c>, while edge and server hosts may use
/// <i>Redis</i>) so handlers and controllers remain portable and testable.
/// </para>
/// <para>
/// <b>Conventions:</b> Keys are case-insensitive; prefer consistent key prefixes per concern
/// (e.g., <c>"part:{guid}"</c>, <c>"parts:list"</c>).
/// </para>
/// <para>
/// <b>Invalidation:</b> This interface exposes a generic <see cref="InvalidateAsync" /> function
/// so callers can perform coordinated invalidation without knowing where the
/// data came from: local in-memory (Blazor) or remote distributed store like redis.
/// </para>
/// </remarks>
public interface IAppCache
{
    /// <summary>
    /// Returns the cached value for <paramref name="key" />, or <c>default(T)</c> if not present.
    /// </summary>
    /// <typeparam name="T">The type of the cached value.</typeparam>
    /// <param name="key">Cache key (case-insensitive).</param>
    /// <param name="ct">Cancellation token (default supported).</param>
    Task<T?> GetAsync<T>(string key, CancellationToken ct = default);

    /// <summary>
    /// Stores <paramref name="value" /> at <paramref name="key" />.
    /// </summary>
    /// <typeparam name="T">The type of the cached value.</typeparam>
    /// <param name="key">Cache key (case-insensitive).</param>
    /// <param name="value">Object to cache.</param>
    /// <param name="absolute">Optional absolute expiration (time from now).</param>
    /// <param name="sliding">Optional sliding expiration window.</param>
    /// <param name="ct">Cancellation token (default supported).</param>
    Task SetAsync<T>(string key, T value, TimeSpan? absolute = null, TimeSpan? sliding = null, CancellationToken ct = default);

    /// <summary>
    /// Atomic-ish “get or create” for read-through caching patterns.
    /// </summary>
    /// <typeparam name="T">The type of the cached value.</typeparam>
    /// <param name="key">Cache key (case-insensitive).</param>
    /// <param name="factory">Delegate that returns the value if the cache is cold.</param>
    /// <param name="absolute">Optional absolute expiration (time from now).</param>
    /// <param name="sliding">Optional sliding expiration window.</param>
    /// <param name="ct">Cancellation token (default supported).</param>
    Task<T> GetOrCreateAsync<T>(string key, Func<CancellationToken, Task<T>> factory,
        TimeSpan? absolute = null, TimeSpan? sliding = null, CancellationToken ct = default);

    /// <summary>
    /// Removes a single key (if present).
    /// </summary>
    /// <param name="key">Cache key (case-insensitive).</param>
    /// <param name="ct">Cancellation token (default supported).</param>
    Task RemoveAsync(string key, CancellationToken ct = default);

    /// <summary>
    /// Invalidates the cached item associated with the specified key.
    /// </summary>
    /// <param name="key">The cache key identifying the item to invalidate. Cannot be null or empty.</param>
    /// <param name="reason">A short reason or context for the invalidation. Used for logging and tracing.</param>
    /// <param name="ct">An optional cancellation token to support async cancellation.</param>
    Task InvalidateAsync(string key, string reason, CancellationToken ct = default);
}
