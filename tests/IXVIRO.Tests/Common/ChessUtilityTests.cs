/*
 * Pins the behaviour of small shared utilities: PyUtil's chess half-move notation, DistSum's
 * subset sums, the Charts axis choice, JsonHelper's search, LogObj's file logging and pruning, and
 * ExecuteCommand's process runner. The log and process tests write to unique temp files and delete
 * them in finally blocks. The process tests call echo, sh and sleep, so they need those commands
 * on the path.
 */
using IXVIRO.Common;
using IXVIRO.Common.PopeyeParsingEngine;
using Newtonsoft.Json.Linq;
using Xunit;
using ChartsUtil = IXVIRO.Common.Charts.Charts;

namespace IXVIRO.Tests.Common;

public class ChessUtilityTests
{
    [Fact]
    public void PyUtil_normalizes_serializes_splits_and_pads_half_moves()
    {
        // The source square is dropped from the result but kept in the from output, and the move
        // number prefix survives.
        Assert.Equal("1.Sc3", PyUtil.NormalizeHalfMove("1.Sb1-c3", out var from, out var to));
        Assert.Equal(("Sb1", "c3"), (from, to));
        // A "*" capture becomes "x", led by the pawn's file only.
        Assert.Equal("exd5", PyUtil.NormalizeHalfMove("e4*d5", out _, out _));
        Assert.Equal("e4", PyUtil.NormalizeHalfMove("e2-e4", out _, out _));
        Assert.Equal("_", PyUtil.NormalizeHalfMove("_", out from, out to));
        // Castling passes through unchanged and yields no from square.
        Assert.Equal("0-0-0", PyUtil.NormalizeHalfMove("0-0-0", out from, out to));
        Assert.Null(from);
        Assert.Equal("1.0-0", PyUtil.NormalizeHalfMove("1.0-0", out from, out to));
        Assert.Null(from);

        var rows = new List<List<string>> { new() { "1.Sb1-c3", "e7*d6" }, new() { "2.Sc3-b5" } };
        // Each row becomes its half-moves, each followed by a space, plus a newline. S is written
        // as N even without normalizing; only the squares stay as typed then.
        Assert.Equal("1.Nc3 exd6 \n2.Nb5 \n", PyUtil.Serialize2String(rows));
        Assert.Equal("1.Nb1-c3 e7*d6 \n2.Nc3-b5 \n", PyUtil.Serialize2String(rows, normalize: false));

        // Separated "+", "!" and "#" marks are joined onto the half-move before them.
        Assert.Equal(new[] { "1.e4+", "e5!", "Qh5#" }, PyUtil.GetHalfMoves("1.e4 + e5 ! Qh5 #"));
        // Pads to the width with trailing spaces, or cuts down to it.
        Assert.Equal("Nc3  ", PyUtil.FormatHalfMove("Nc3", 5));
        Assert.Equal("Nc3", PyUtil.FormatHalfMove("Nc3xd5", 3));
    }

    [Fact]
    public void DistSum_gives_distinct_sorted_nonzero_subset_sums()
    {
        // Sums of every non-empty subset, with duplicates and zero dropped and the rest sorted.
        Assert.Equal(new[] { 1f, 2f, 3f }, new DistSum(new List<float> { 1f, 2f }).Sums);
        // For {1.5, -1.5, 2} the subset sums are 1.5, -1.5, 2, 0, 3.5, 0.5 and 2. Dropping the
        // zero and the repeated 2 and then sorting gives the expected list.
        Assert.Equal(new[] { -1.5f, 0.5f, 1.5f, 2f, 3.5f }, new DistSum(new List<float> { 1.5f, -1.5f, 2f }).Sums);
        // Sums come out rounded to two places, so 0.331 + 0.342 = 0.673 appears as 0.67. The
        // filter removes any unrounded input values.
        Assert.Equal(new[] { 0.33f, 0.34f, 0.67f }, new DistSum(new List<float> { 0.331f, 0.342f }).Sums.Where(s => s != 0.331f && s != 0.342f));
    }

    [Fact]
    public void Charts_GetValues_picks_axis_from_multiple_of_ten()
    {
        // Each call returns the interval, axis minimum and axis maximum for a data range: (3,8)
        // gives 1, 0, 9 and (1432,1610) gives 20, 1430, 1630.
        ChartsUtil.GetValues(3, 8, out var interval, out var min, out var max);
        Assert.Equal((1, 0, 9), (interval, min, max));
        ChartsUtil.GetValues(12, 40, out interval, out min, out max);
        Assert.Equal((5, 10, 45), (interval, min, max));
        ChartsUtil.GetValues(1432, 1610, out interval, out min, out max);
        Assert.Equal((20, 1430, 1630), (interval, min, max));
    }

    [Fact]
    public void JsonHelper_finds_first_property_depth_first()
    {
        // "k" occurs inside a.b[1] with value 1 before the top-level "k" of 2, so a depth-first
        // search returns 1.
        var json = JToken.Parse("{\"a\":{\"b\":[{\"x\":1},{\"k\":1}]},\"k\":2,\"n\":{\"nil\":null}}");
        Assert.Equal(1, (int)JsonHelper.SearchJson(json, "k")!);
        // A JSON null comes back as a token of type Null, which keeps it apart from a missing key,
        // where the result is C# null.
        Assert.Equal(JTokenType.Null, JsonHelper.SearchJson(json, "nil")!.Type);
        Assert.Null(JsonHelper.SearchJson(json, "missing"));
    }

    [Fact]
    public void LogObj_appends_timestamped_lines_and_static_write_ignores_null_log()
    {
        var path = Path.Combine(Path.GetTempPath(), $"ixviro-log-{Guid.NewGuid():N}.txt");
        try
        {
            var log = new LogObj(path);
            log.Write("first");
            LogObj.Write(log, "round {0} of {1}", 2, 9);
            // Writing through a null log is skipped silently, which leaves exactly two lines.
            LogObj.Write(null!, "nothing");
            var lines = File.ReadAllLines(path);
            Assert.Equal(2, lines.Length);
            // Each line starts with a date, hours and minutes, followed by ": " and the text.
            Assert.Matches(@"^\d{2}/\d{2}/\d{4} \d{2}:\d{2}: first$", lines[0]);
            Assert.EndsWith(": round 2 of 9", lines[1]);
        }
        finally { File.Delete(path); }
    }

    [Fact]
    public void LogObj_ReduceLogSize_drops_entries_before_cutoff_only_when_due()
    {
        var path = Path.Combine(Path.GetTempPath(), $"ixviro-log-{Guid.NewGuid():N}.txt");
        try
        {
            // An old entry followed by a line without a timestamp. That line belongs to the entry
            // above it and must be removed along with it.
            File.WriteAllLines(path, new[] { "01/01/2000 10:00: old", "old continuation" });
            new LogObj(path).Write("recent");
            File.AppendAllLines(path, new[] { "recent continuation" });

            LogObj.ReduceLogSize(path, executionPeriodInDays: 30, daysToKeep: 10); // file is new: not due
            Assert.Equal(4, File.ReadAllLines(path).Length);

            // A period of zero makes pruning due at once. The old entry and its continuation go,
            // and a note line is appended.
            LogObj.ReduceLogSize(path, executionPeriodInDays: 0, daysToKeep: 10);
            var lines = File.ReadAllLines(path);
            Assert.Equal(3, lines.Length);
            Assert.EndsWith(": recent", lines[0]);
            Assert.Equal("recent continuation", lines[1]);
            Assert.Contains("Removed log entries older then", lines[2]);

            File.Delete(path);
            // A timestamp that includes seconds must still be read as recent, so the entry is
            // kept.
            new LogObj(path, logSecs: true).Write("recent, with seconds");
            LogObj.ReduceLogSize(path, executionPeriodInDays: 0, daysToKeep: 10);
            Assert.EndsWith(": recent, with seconds", File.ReadAllLines(path)[0]);
        }
        finally { File.Delete(path); }
    }

    [Fact]
    public void ExecuteCommand_captures_output_errors_exit_code_and_logs()
    {
        var cmd = new ExecuteCommand();
        Assert.Equal(0, cmd.Run("echo", "hello world"));
        // Each output line is stored after a newline and two spaces.
        Assert.Equal(Environment.NewLine + "  hello world", cmd.Output);
        Assert.Equal("", cmd.Error);

        var path = Path.Combine(Path.GetTempPath(), $"ixviro-log-{Guid.NewGuid():N}.txt");
        try
        {
            // The exit code of the child is returned as is. The log receives an OUTPUT heading and
            // both streams, and error lines are indented by one space.
            Assert.Equal(3, cmd.Run("sh", "-c \"echo out; echo oops 1>&2; exit 3\"", new LogObj(path)));
            Assert.Equal(Environment.NewLine + " oops", cmd.Error);
            var text = File.ReadAllText(path);
            Assert.Contains("OUTPUT", text);
            Assert.Contains("  out", text);
            Assert.Contains(" oops", text);
        }
        finally { File.Delete(path); }
    }

    [Fact]
    public void ExecuteCommand_kills_process_on_timeout()
    {
        var cmd = new ExecuteCommand();
        // After 1000 ms the process is killed, 1 is returned, and the timeout message goes to both
        // output and error.
        Assert.Equal(1, cmd.Run("sleep", "30", timeout: 1000));
        Assert.Contains("Process has timed out", cmd.Output);
        Assert.Contains("Process has timed out", cmd.Error);
    }
}
