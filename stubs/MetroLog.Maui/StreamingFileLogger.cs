// Stand-in for MetroLog.Maui / MetroLog.Net6 (not served here): only the members this app calls.
// The file target behind AddStreamingFileLogger and the registry LogController reads.
using System.Text;
using MetroLog.MicrosoftExtensions;
using Microsoft.Extensions.Logging;

namespace MetroLog;

/// <summary>One log folder: appends lines to the day's file and prunes old files.</summary>
internal sealed class StreamingFileTarget
{
    const string FilePrefix = "Log-";
    internal const string FilePattern = FilePrefix + "*.log";

    readonly int _retainDays;
    DateTime _prunedOn;

    public StreamingFileTarget(string folderPath, int retainDays)
    {
        FolderPath = Path.GetFullPath(folderPath);
        _retainDays = retainDays;
    }

    public string FolderPath { get; }

    /// <summary>Held while a line is written or while the files are read for zipping.</summary>
    public object Gate { get; } = new();

    public void Write(string text)
    {
        var now = DateTime.Now;
        lock (Gate)
        {
            Directory.CreateDirectory(FolderPath);
            if (_prunedOn != now.Date)
            {
                _prunedOn = now.Date;
                Prune(now);
            }
            var path = Path.Combine(FolderPath, FilePrefix + now.ToString("yyyyMMdd") + ".log");
            File.AppendAllText(path, text, Encoding.UTF8);
        }
    }

    void Prune(DateTime now)
    {
        if (_retainDays <= 0)
            return;
        foreach (var file in Directory.EnumerateFiles(FolderPath, FilePattern))
        {
            if (File.GetLastWriteTime(file) < now.Date.AddDays(-_retainDays))
            {
                try { File.Delete(file); }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
        }
    }
}

/// <summary>The folders the app's file loggers write to, for LogController.</summary>
internal static class LogFolders
{
    static readonly List<StreamingFileTarget> Targets = new();

    public static StreamingFileTarget Register(StreamingFileLoggerOptions options)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(options.FolderPath);
        var folder = Path.GetFullPath(options.FolderPath);
        lock (Targets)
        {
            // Two registrations of one folder share a target so their lines do not interleave
            // mid-write.
            var target = Targets.FirstOrDefault(t => t.FolderPath == folder);
            if (target is null)
            {
                target = new StreamingFileTarget(folder, options.RetainDays);
                Targets.Add(target);
            }
            return target;
        }
    }

    /// <summary>Registered targets; without a registration, the default folder.</summary>
    public static IReadOnlyList<StreamingFileTarget> Current()
    {
        lock (Targets)
        {
            if (Targets.Count > 0)
                return Targets.ToArray();
        }
        var defaults = new StreamingFileLoggerOptions();
        return new[] { new StreamingFileTarget(defaults.FolderPath, defaults.RetainDays) };
    }
}

internal sealed class StreamingFileLoggerProvider(StreamingFileTarget target) : ILoggerProvider
{
    public ILogger CreateLogger(string categoryName) => new StreamingFileLogger(categoryName, target);

    public void Dispose() { }
}

internal sealed class StreamingFileLogger(string category, StreamingFileTarget target) : ILogger
{
    public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;

    public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None;

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception,
        Func<TState, Exception?, string> formatter)
    {
        if (!IsEnabled(logLevel))
            return;
        ArgumentNullException.ThrowIfNull(formatter);

        var line = new StringBuilder()
            .Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")).Append('|')
            .Append(LevelName(logLevel)).Append('|')
            .Append(Environment.CurrentManagedThreadId).Append('|')
            .Append(category).Append('|')
            .Append(formatter(state, exception));
        if (exception is not null)
            line.Append('|').Append(exception);
        line.AppendLine();
        target.Write(line.ToString());
    }

    static string LevelName(LogLevel level) => level switch
    {
        LogLevel.Trace => "TRACE",
        LogLevel.Debug => "DEBUG",
        LogLevel.Information => "INFO",
        LogLevel.Warning => "WARN",
        LogLevel.Error => "ERROR",
        _ => "FATAL",
    };
}
