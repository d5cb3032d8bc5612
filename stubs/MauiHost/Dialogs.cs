// Part of the phone stand-in: the app's alerts, action sheets and prompts are printed on the
// terminal, and the next line typed is the person's answer.
using System.Globalization;
using Microsoft.Maui.Controls.Internals;

namespace MauiHost;

sealed class Dialog(Action<string> answer)
{
    public void Answer(string line) => answer(line);
}

public sealed partial class PhoneHost
{
    Task<bool> OnAlert(Page page, AlertArguments args)
    {
        var result = new TaskCompletionSource<bool>();
        var buttons = args.Accept is null ? $"[{args.Cancel}]" : $"[{args.Accept}] [{args.Cancel}]";
        Open($"[alert] {args.Title}: {args.Message} {buttons}", line =>
            result.TrySetResult(args.Accept is not null &&
                (line.Equals(args.Accept, StringComparison.OrdinalIgnoreCase) || line is "y" or "yes")));
        return result.Task;
    }

    Task<string> OnActionSheet(Page page, ActionSheetArguments args)
    {
        var result = new TaskCompletionSource<string>();
        var buttons = args.Buttons.ToList();
        // The Destruction button is never listed or returned here, whereas MAUI shows it and
        // returns its text when tapped.
        var choices = string.Join(" ", buttons.Select((b, i) => $"{i + 1}) {b}"));
        Open($"[choose] {args.Title}: {choices} [{args.Cancel}]", line =>
        {
            var chosen = int.TryParse(line, NumberStyles.None, CultureInfo.InvariantCulture, out var n) && n >= 1 && n <= buttons.Count
                ? buttons[n - 1]
                : buttons.FirstOrDefault(b => b.Equals(line, StringComparison.OrdinalIgnoreCase)) ?? args.Cancel;
            result.TrySetResult(chosen);
        });
        return result.Task;
    }

    Task<string> OnPrompt(Page page, PromptArguments args)
    {
        var result = new TaskCompletionSource<string>();
        // The initial value and MaxLength are ignored here, whereas MAUI pre-fills the entry and
        // caps its length.
        Open($"[prompt] {args.Title}: {args.Message} (type the answer, or {args.Cancel})", line =>
            result.TrySetResult(line.Equals(args.Cancel, StringComparison.OrdinalIgnoreCase) ? null! : line));
        return result.Task;
    }

    void Open(string text, Action<string> answer)
    {
        Log.Write(text);
        _dialog = new Dialog(answer);
    }
}
