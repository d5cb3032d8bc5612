// Stand-in for MetroLog.Maui (not served here): only the members this app calls.
using System.IO.Compression;

namespace MetroLog.Maui;

/// <summary>Gives the app its log files for sharing.</summary>
public class LogController
{
    /// <summary>
    /// A zip of every log file in the folders the streaming file logger writes to (the default
    /// folder if none was registered), positioned at its start. Empty zip when there are no logs.
    /// </summary>
    public async Task<MemoryStream> GetCompressedLogs()
    {
        var zip = new MemoryStream();
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, leaveOpen: true))
        {
            foreach (var target in LogFolders.Current())
            {
                if (!Directory.Exists(target.FolderPath))
                    continue;
                foreach (var file in Directory.GetFiles(target.FolderPath, StreamingFileTarget.FilePattern).Order())
                {
                    // Read under the target's gate so a line being written is not cut in two.
                    byte[] content;
                    lock (target.Gate)
                    {
                        if (!File.Exists(file))
                            continue; // pruned meanwhile
                        content = File.ReadAllBytes(file);
                    }
                    var entry = archive.CreateEntry(Path.GetFileName(file), CompressionLevel.Optimal);
                    entry.LastWriteTime = File.GetLastWriteTime(file);
                    await using var entryStream = entry.Open();
                    await entryStream.WriteAsync(content);
                }
            }
        }
        zip.Position = 0;
        return zip;
    }
}
