// Stand-in for MetroLog.Maui / MetroLog.Net6 (not served here): only the members this app calls.
namespace MetroLog.MicrosoftExtensions;

/// <summary>Settings of the streaming file logger registered by AddStreamingFileLogger.</summary>
public class StreamingFileLoggerOptions
{
    /// <summary>
    /// Folder that receives the log files (one file a day, "Log-yyyyMMdd.log"). The default does
    /// not need MAUI Essentials, so it works off-device; the app may point it elsewhere, e.g.
    /// under FileSystem.CacheDirectory.
    /// </summary>
    public string FolderPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "logs");

    /// <summary>Log files last written more than this many days ago are deleted.</summary>
    public int RetainDays { get; set; } = 30;
}
