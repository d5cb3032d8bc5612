// Stand-in for the phone: starts the app through MauiProgram.CreateMauiApp(), creates its window,
// does the platform's part (handlers, dialogs, Essentials, permissions, GPS fixes) and carries out
// a person's commands: show, tap, type, pick, item, back, draw, photo, gps, grant/deny, wait.
// It decides nothing for the app.
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using CommunityToolkit.Mvvm.Messaging;
using IXVIRO.Mobile;
using IXVIRO.Mobile.Models;
using IXVIRO.Mobile.Services;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;

namespace MauiHost;

public sealed class HostOptions
{
    /// <summary>Where the phone keeps the app's preferences, secure storage, files and logs.</summary>
    public string DataFolder { get; set; } = Path.Combine(Path.GetTempPath(), "ixviro-phone");

    /// <summary>The API environment chosen before the app starts, as in the environment settings.</summary>
    public string? Environment { get; set; }

    /// <summary>
    /// Where the chosen environment's API is, written into the app's settings before it reads
    /// them, as a build for this machine would have it; null keeps appsettings.json's address.
    /// </summary>
    public string? ApiUrl { get; set; }

    /// <summary>The installed app's version.</summary>
    public string AppVersion { get; set; } = "1.0.0";

    /// <summary>
    /// Host names the phone's web views reach on this machine, as a hosts file would: name to
    /// address, e.g. "tech.fieldservice.example" to "http://127.0.0.1:5080/". Others don't load.
    /// </summary>
    public Dictionary<string, string> Hosts { get; } = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>Answer the permission dialog with "deny".</summary>
    public bool DenyPermissions { get; set; }

    public TextWriter? Echo { get; set; } = Console.Out;
}

public sealed partial class PhoneHost
{
    static readonly object _startLock = new();
    static bool _installed;

    readonly UiThread _ui;
    readonly HttpWatch _http = new();
    readonly HostMediaPicker _media;
    readonly ItemViews _items = new();
    readonly HostBrowser _browser;
    Window _window = null!;
    Dialog? _dialog;
    MainActivity _activity = null!;

    public HostLog Log { get; }

    public MauiApp App { get; private set; } = null!;

    public string DataFolder { get; }

    /// <summary>Set once the app has ended its own process.</summary>
    public bool Exited { get; private set; }

    PhoneHost(HostOptions options)
    {
        Log = new HostLog(options.Echo);
        DataFolder = options.DataFolder;
        _ui = new UiThread(Log);
        _media = new HostMediaPicker(Log);
        _browser = new HostBrowser(options.Hosts, Log);
    }

    public static PhoneHost Start(HostOptions options)
    {
        var host = new PhoneHost(options);
        lock (_startLock)
        {
            if (!_installed)
            {
                PermissionGate.Install();
                HostFileRead.Install();
                _installed = true;
            }
        }
        PermissionGate.Reset();
        PermissionGate.Deny = options.DenyPermissions;
        PermissionGate.Log = host.Log;
        Android.OS.Process.KillHandler = _ =>
        {
            host.Exited = true;
            host.Log.Write("[phone] the app ended its process");
        };
        DispatcherProvider.SetCurrent(host._ui);
        // MainThread has no platform part here; its internal seam points it at the UI thread.
        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)!
            .Invoke(null, [new Func<bool>(() => host._ui.IsUiThread), new Action<Action>(host._ui.Enqueue)]);
        Essentials.PlugIn(options.DataFolder, options.AppVersion, host.Log, host._media);
        // A new app process: no activity of an earlier one hears the app's messages.
        WeakReferenceMessenger.Default.Reset();
        Android.App.NotificationManager.Changed = (notification, shown) => host.Log.Write(shown
            ? $"[phone] notification: {notification.ContentTitle}: {notification.ContentText}"
            : $"[phone] notification removed: {notification.ContentTitle}");

        host._ui.RunAsync(async () =>
        {
            // As Android does: the application object first, then the app, then its launcher activity.
            new MainApplication().OnCreate();
            host.App = MauiProgram.CreateMauiApp();
            if (options.Environment is not null && options.ApiUrl is not null)
                host.App.Services.GetRequiredService<IOptions<AppSettings>>().Value.ApiEnvironments[options.Environment] = options.ApiUrl;
            if (options.Environment is not null)
                await host.App.Services.GetRequiredService<IEnvironmentService>().SetEnvironmentAsync(options.Environment);
            host._activity = new MainActivity();
            host._activity.PerformCreate(null);
            host.CreateWindow();
        }).GetAwaiter().GetResult();
        host.WaitIdle();
        return host;
    }

    void CreateWindow()
    {
        var keyed = new Dictionary<string, object>
        {
            ["Microsoft.Maui.Controls.DisplayAlert"] = new Func<Page, AlertArguments, Task<bool>>(OnAlert),
            ["Microsoft.Maui.Controls.DisplayActionSheet"] = new Func<Page, ActionSheetArguments, Task<string>>(OnActionSheet),
            ["Microsoft.Maui.Controls.DisplayPrompt"] = new Func<Page, PromptArguments, Task<string>>(OnPrompt),
        };
        var context = new MauiContext(new HostServices(App.Services, keyed));
        var application = App.Services.GetRequiredService<IApplication>();
        _window = (Window)application.CreateWindow(new ActivationState(context));
        var handler = new HostWindowHandler();
        handler.SetMauiContext(context);
        _window.Handler = handler;
        // A new root page is shown as the platform would: the old one disappears, the new one
        // gets its handler and appears.
        _window.PropertyChanging += (_, e) =>
        {
            if (e.PropertyName == nameof(Window.Page))
                _window.Page?.SendDisappearing();
        };
        _window.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(Window.Page) && _window.Page is { } page)
            {
                AttachHandler(page);
                // A shell's platform part builds the page of its current content.
                if (page is Shell { CurrentItem.CurrentItem.CurrentItem: IShellContentController content })
                    content.GetOrCreateContent();
                page.SendAppearing();
            }
        };
        AttachHandler(_window.Page);
        // Each page gets a handler as it joins the window: until then MAUI holds its dialogs back.
        _window.DescendantAdded += (_, e) =>
        {
            if (e.Element is Page page)
                AttachHandler(page);
            else if (e.Element is WebView web)
                _browser.Attach(web, context);
        };
        foreach (var page in _window.GetVisualTreeDescendants().OfType<Page>())
            AttachHandler(page);
        ((IWindow)_window).Created();
        ((IWindow)_window).Activated();
    }

    void AttachHandler(Page? page)
    {
        if (page is null || page.Handler is not null)
            return;
        var handler = new HostPageHandler();
        handler.SetMauiContext(_window.Handler!.MauiContext!);
        page.Handler = handler;
    }

    /// <summary>The page the person sees: the top modal page, else the shell's or navigation page's current one.</summary>
    public Page CurrentPage => _ui.Invoke(() => Visible(_window.Page!));

    static Page Visible(Page page)
    {
        if (page.Navigation.ModalStack.Count > 0)
            return Visible(page.Navigation.ModalStack[^1]);
        return page switch
        {
            Shell shell when shell.CurrentPage is { } current => current,
            NavigationPage nav when nav.CurrentPage is { } current => current,
            _ => page
        };
    }

    /// <summary>Runs work on the UI thread and returns its result.</summary>
    public T OnUi<T>(Func<T> work) => _ui.Invoke(work);

    /// <summary>
    /// Waits until the UI thread is idle, no HTTP request is under way and nothing happened for a
    /// moment, or until a dialog waits for its answer.
    /// </summary>
    public void WaitIdle(int quietMs = 200, int timeoutMs = 30000)
    {
        var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        while (DateTime.UtcNow < until)
        {
            if (_dialog is not null)
                return;
            if (!_ui.IsBusy && _http.InFlight == 0 && (DateTime.UtcNow - _ui.LastActivityUtc).TotalMilliseconds >= quietMs)
                return;
            Thread.Sleep(20);
        }
    }

    /// <summary>Carries out one command line and returns what the phone printed meanwhile.</summary>
    public string Execute(string line)
    {
        var start = Log.Count;
        line = line.Trim();
        if (_dialog is { } dialog)
        {
            _dialog = null;
            _ui.Enqueue(() => dialog.Answer(line));
        }
        else if (line.Length > 0 && !line.StartsWith('#'))
        {
            try
            {
                Run(line);
            }
            catch (HostCommandException ex)
            {
                Log.Write($"[phone] {ex.Message}");
            }
        }
        WaitIdle();
        return string.Join(System.Environment.NewLine, Log.Since(start));
    }

    void Run(string line)
    {
        var (verb, rest) = Split(line);
        switch (verb.ToLowerInvariant())
        {
            case "show": _ui.Invoke(() => { Show(); return 0; }); break;
            case "tap": _ui.Invoke(() => { Tap(rest); return 0; }); break;
            case "hold":
                {
                    var (name, ms) = SplitLast(rest);
                    var button = _ui.Invoke(() => Find(name) as Button) ?? throw new HostCommandException($"no button {name}");
                    _ui.Invoke(() => { ((IButtonController)button).SendPressed(); return 0; });
                    Thread.Sleep(int.Parse(ms, CultureInfo.InvariantCulture));
                    _ui.Invoke(() => { ((IButtonController)button).SendReleased(); return 0; });
                    break;
                }
            case "type":
                {
                    var (name, text) = Split(rest);
                    _ui.Invoke(() => { Type(name, text); return 0; });
                    break;
                }
            case "pick":
                {
                    var (name, item) = Split(rest);
                    _ui.Invoke(() => { Pick(name, item); return 0; });
                    break;
                }
            case "item":
                {
                    // "item N" or "item L:N", item N of the page's list L.
                    var parts = rest.Split(':');
                    var l = parts.Length > 1 ? int.Parse(parts[0], CultureInfo.InvariantCulture) : 1;
                    _ui.Invoke(() => { SelectItem(int.Parse(parts[^1], CultureInfo.InvariantCulture), l); return 0; });
                    break;
                }
            case "back": _ui.Enqueue(() => _ = Back()); break;
            case "draw":
                {
                    var (name, points) = Split(rest);
                    _ui.Invoke(() => { Draw(name, points); return 0; });
                    break;
                }
            case "photo": _media.Enqueue(rest); Log.Write($"[phone] next photo: {rest}"); break;
            case "gps":
                {
                    var parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    var lat = double.Parse(parts[0], CultureInfo.InvariantCulture);
                    var lon = double.Parse(parts[1], CultureInfo.InvariantCulture);
                    var listeners = _ui.Invoke(() => Android.Locations.LocationManager.DeliverFix(lat, lon));
                    Log.Write($"[phone] gps fix {lat},{lon} to {listeners} listener(s)");
                    break;
                }
            case "deny": PermissionGate.Deny = true; Log.Write("[phone] permission requests will be denied"); break;
            case "grant": PermissionGate.Deny = false; Log.Write("[phone] permission requests will be granted"); break;
            case "wait": Thread.Sleep(int.Parse(rest, CultureInfo.InvariantCulture)); break;
            default: throw new HostCommandException($"unknown command: {verb}");
        }
    }

    /// <summary>The first word, or a "quoted name", and the rest.</summary>
    static (string, string) Split(string text)
    {
        if (text.StartsWith('"') && text.IndexOf('"', 1) is var end and > 0)
            return (text[1..end], text[(end + 1)..].Trim());
        var i = text.IndexOf(' ');
        return i < 0 ? (text, "") : (text[..i], text[(i + 1)..].Trim());
    }

    static (string, string) SplitLast(string text)
    {
        var i = text.LastIndexOf(' ');
        return i < 0 ? (text, "") : (text[..i].Trim(), text[(i + 1)..]);
    }

    async Task Back()
    {
        var page = Visible(_window.Page!);
        if (page.Navigation.ModalStack.Count > 0)
            await page.Navigation.PopModalAsync();
        else if (page.Navigation.NavigationStack.Count > 1)
            await page.Navigation.PopAsync();
        else
            Log.Write("[phone] nothing to go back to");
    }
}

sealed class HostCommandException(string message) : Exception(message);
