// Part of the phone stand-in: what the phone shows or says goes to the terminal, and is kept for
// whoever drives the host from code.
namespace MauiHost;

public sealed class HostLog(TextWriter? echo)
{
    readonly List<string> _lines = new();

    public void Write(string line)
    {
        lock (_lines) _lines.Add(line);
        echo?.WriteLine(line);
    }

    /// <summary>The lines written since the given count.</summary>
    public IReadOnlyList<string> Since(int count) { lock (_lines) return _lines.Skip(count).ToList(); }

    public int Count { get { lock (_lines) return _lines.Count; } }
}
