// Stand-in for MetroLog.Maui / MetroLog.Net6 (not served here): only the members this app calls.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;

namespace MetroLog.MicrosoftExtensions;

public static class LoggingBuilderExtensions
{
    /// <summary>
    /// Adds a logger provider that appends every ILogger line of the app to a daily log file in
    /// <see cref="StreamingFileLoggerOptions.FolderPath"/>. That folder is also the one
    /// MetroLog.Maui's LogController zips.
    /// </summary>
    public static ILoggingBuilder AddStreamingFileLogger(
        this ILoggingBuilder builder, Action<StreamingFileLoggerOptions> configure)
    {
        ArgumentNullException.ThrowIfNull(builder);
        ArgumentNullException.ThrowIfNull(configure);

        var options = new StreamingFileLoggerOptions();
        configure(options);
        var target = LogFolders.Register(options);

        builder.Services.TryAddEnumerable(
            ServiceDescriptor.Singleton<ILoggerProvider>(new StreamingFileLoggerProvider(target)));
        return builder;
    }
}
