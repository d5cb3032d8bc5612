/*
 * Tests three services on their own: an async cache over a real MemoryCache, a synchronous
 * key-value cache with optional per-entry expiry, and a logging wrapper. Each cache test chains
 * calls on one instance, so each assertion depends on the state left by the earlier steps. The
 * logging test swaps in a capturing ILogger so it can inspect the level, formatted text, exception
 * and structured state of each entry.
 */
using IXVIRO.Common.Services;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Xunit;

namespace IXVIRO.Tests.Common;

public class ServicesTests
{
    [Fact]
    public async Task MemoryCacheService_set_get_get_or_create_and_remove()
    {
        using var mem = new MemoryCache(new MemoryCacheOptions());
        var cache = new MemoryCacheService(mem);

        await cache.SetAsync("part:1", "Carburetor");
        Assert.Equal("Carburetor", await cache.GetAsync<string>("part:1"));
        Assert.Null(await cache.GetAsync<string>("part:2"));

        var calls = 0;
        // The factory's result shows how many times it ran: the first call yields 42, and a second
        // call would yield 43.
        Task<int> Factory(CancellationToken _) { calls++; return Task.FromResult(41 + calls); }
        Assert.Equal(42, await cache.GetOrCreateAsync("n", Factory));
        Assert.Equal(42, await cache.GetOrCreateAsync("n", Factory));
        // The second lookup hit the cache, so the factory ran once; the call on part:1 below
        // raises calls to 2, producing 43.
        Assert.Equal(1, calls);

        // A cached value of another type is a miss and is overwritten.
        Assert.Equal(43, await cache.GetOrCreateAsync("part:1", Factory));
        Assert.Equal(43, await cache.GetAsync<int>("part:1"));

        await cache.RemoveAsync("n");
        await cache.InvalidateAsync("part:1", "edited");
        // Removed or invalidated keys read back as default(int), which is 0, rather than throwing.
        Assert.Equal(0, await cache.GetAsync<int>("n"));
        Assert.Equal(0, await cache.GetAsync<int>("part:1"));
    }

    [Fact]
    public void BlazorMemoryCacheService_set_get_try_get_and_remove()
    {
        IBlazorMemoryCacheService cache = new BlazorMemoryCacheService();
        cache.Set("user", "ada");
        // The lookup with "USER" finds the entry stored as "user", so keys compare without regard
        // to case.
        Assert.Equal("ada", cache.Get<string>("USER"));
        Assert.True(cache.TryGetValue("user", out string? v));
        Assert.Equal("ada", v);

        cache.Remove("user");
        Assert.False(cache.TryGetValue("user", out string? gone));
        Assert.Null(gone);
        Assert.Null(cache.Get<string>("user"));
    }

    [Fact]
    public void BlazorMemoryCacheService_expired_entry_is_gone_and_resetting_replaces_expiry()
    {
        var cache = new BlazorMemoryCacheService();
        cache.Set("a", 1, TimeSpan.FromMilliseconds(30));
        cache.Set("b", 2, TimeSpan.FromMilliseconds(30));
        cache.Set("b", 3); // replaces value and removes the expiry
        // Sleeping four times the 30 ms lifetime leaves room for timing imprecision before the
        // expiry is checked.
        Thread.Sleep(120);

        Assert.False(cache.TryGetValue("a", out int _));
        Assert.Equal(0, cache.Get<int>("a"));
        Assert.Equal(3, cache.Get<int>("b"));
    }

    /// <summary>
    /// Records each call so the test can check what LoggingService passed to ILogger; the cast of
    /// state throws if the state is not a list of key-value pairs.
    /// </summary>
    sealed class CapturingLogger : ILogger<LoggingService>
    {
        public List<(LogLevel Level, string Text, Exception? Ex, IReadOnlyList<KeyValuePair<string, object?>> State)> Entries { get; } = new();
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;
        public bool IsEnabled(LogLevel logLevel) => true;
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
            => Entries.Add((logLevel, formatter(state, exception), exception, (IReadOnlyList<KeyValuePair<string, object?>>)state!));
    }

    [Fact]
    public void LoggingService_writes_structured_messages_with_json_payload()
    {
        var logger = new CapturingLogger();
        var log = new LoggingService(logger);
        var boom = new InvalidOperationException("boom");

        log.LogInformation("Photos", "Upload", "sent", new { Id = 7 });
        log.LogWarning("Photos", "Upload", "slow");
        log.LogError("Photos", "Upload", "failed", null, boom);
        // LogDebug takes a message template and arguments instead of a source and operation.
        log.LogDebug("took {Ms} ms", 12);

        Assert.Equal(new[] { LogLevel.Information, LogLevel.Warning, LogLevel.Error, LogLevel.Debug }, logger.Entries.Select(e => e.Level));
        var info = logger.Entries[0];
        // Structured messages render as source::operation - message, followed by the payload
        // serialised as JSON.
        Assert.StartsWith("Photos::Upload - sent | Payload: {", info.Text);
        Assert.Contains("\"Id\": 7", info.Text);
        Assert.Equal("Photos", info.State.Single(kv => kv.Key == "Source").Value);
        // When no payload is given, the Payload state value is null.
        Assert.Null(logger.Entries[1].State.Single(kv => kv.Key == "Payload").Value);
        Assert.Same(boom, logger.Entries[2].Ex);
        Assert.Equal("took 12 ms", logger.Entries[3].Text);
    }
}
