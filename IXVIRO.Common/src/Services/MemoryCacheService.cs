/*
 * Exposes IMemoryCache through the async IAppCache interface; all work runs synchronously and
 * returns completed tasks. GetOrCreateAsync reads first, and on a miss runs the factory and stores
 * the result through SetAsync with the same expiry options.
 */
using Microsoft.Extensions.Caching.Memory;
using IXVIRO.Common.Interfaces;

namespace IXVIRO.Common.Services
{
    public class MemoryCacheService : IAppCache
    {
        private readonly IMemoryCache _mem;
        public MemoryCacheService(IMemoryCache mem) => _mem = mem;

        public Task<T?> GetAsync<T>(string key, CancellationToken ct = default)
            => Task.FromResult(_mem.TryGetValue(key, out var v) ? (T?)v : default);

        public Task SetAsync<T>(string key, T value, TimeSpan? absolute = null, TimeSpan? sliding = null, CancellationToken ct = default)
        {
            var opts = new MemoryCacheEntryOptions
            {
                AbsoluteExpirationRelativeToNow = absolute,
                SlidingExpiration = sliding
            };
            _mem.Set(key, value, opts);
            return Task.CompletedTask;
        }

        public async Task<T> GetOrCreateAsync<T>(string key, Func<CancellationToken, Task<T>> factory, TimeSpan? absolute = null, TimeSpan? sliding = null, CancellationToken ct = default)
        {
            // A cached null, or a value of another type, fails the pattern check, so the factory
            // runs again; nothing locks here, so concurrent misses each run it.
            if (_mem.TryGetValue(key, out var cached) && cached is T t) return t;
            var created = await factory(ct);
            await SetAsync(key, created, absolute, sliding, ct);
            return created;
        }

        public Task RemoveAsync(string key, CancellationToken ct = default)
        {
            _mem.Remove(key);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The reason is not used; invalidation is a plain removal.
        /// </summary>
        public Task InvalidateAsync(string key, string reason, CancellationToken ct = default) => RemoveAsync(key, ct);
    }
}
