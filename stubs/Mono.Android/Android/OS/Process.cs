// Stand-in for Mono.Android's Android.OS.Process (MyPid, KillProcess): the process id of this program, and killing it.
namespace Android.OS;

/// <summary>Process tools: the app kills its own process on a forced update or a refused permission.</summary>
public class Process : Java.Lang.Object
{
    /// <summary>
    /// Seam for a test or the phone stand-in: when set, KillProcess hands the pid to it instead of
    /// ending a process, so the caller can observe the kill. Null (the default) kills for real.
    /// </summary>
    public static Action<int>? KillHandler { get; set; }

    /// <summary>The id of this process.</summary>
    public static int MyPid() => Environment.ProcessId;

    /// <summary>
    /// Ends the process with that id at once, as Android does: this process exits (code 0) without
    /// running further app code; another pid is killed through the operating system.
    /// </summary>
    public static void KillProcess(int pid)
    {
        var handler = KillHandler;
        if (handler is not null)
        {
            handler(pid);
            return;
        }

        if (pid == Environment.ProcessId)
        {
            Environment.Exit(0);
        }

        try
        {
            using var other = System.Diagnostics.Process.GetProcessById(pid);
            other.Kill();
        }
        catch (ArgumentException)
        {
            // No such process: Android ignores the request as well.
        }
    }
}
