// Stand-in for the phone's platform part that MAUI's portable build leaves out: minimal handlers
// for the window and its pages, the dialogs shown on the terminal, the permission dialog, and a
// count of the HTTP requests under way.
using System.Diagnostics;
using HarmonyLib;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Handlers;

namespace MauiHost;

sealed class HostWindowHandler() : ElementHandler<IWindow, object>(new PropertyMapper<IWindow, HostWindowHandler>())
{
    protected override object CreatePlatformElement() => new();
}

/// <summary>
/// A page's handler. A navigation page asks its handler to carry out each push and pop; here it
/// is done at once.
/// </summary>
sealed class HostPageHandler() : ViewHandler<IView, object>(new PropertyMapper<IView, HostPageHandler>(), new CommandMapper<IView, HostPageHandler>
{
    [nameof(IStackNavigation.RequestNavigation)] = (_, view, request) =>
        ((IStackNavigation)view).NavigationFinished(((NavigationRequest)request!).NavigationStack)
})
{
    protected override object CreatePlatformView() => new();
}

/// <summary>The app's services, plus the dialog delegates MAUI looks up by key.</summary>
sealed class HostServices(IServiceProvider inner, Dictionary<string, object> keyed) : IKeyedServiceProvider
{
    public object? GetService(Type serviceType) => inner.GetService(serviceType);

    public object? GetKeyedService(Type serviceType, object? serviceKey) =>
        serviceKey is string key && keyed.TryGetValue(key, out var value) && serviceType.IsInstanceOfType(value)
            ? value
            : (inner as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);

    public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
        GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service {serviceType} for {serviceKey}");
}

/// <summary>
/// The phone's permission dialog. Off-device MAUI's permission classes throw, so their platform
/// part is patched at run time: a request is granted unless the person denies.
/// </summary>
static class PermissionGate
{
    static readonly Dictionary<Type, PermissionStatus> _statuses = new();

    public static bool Deny { get; set; }

    public static HostLog? Log { get; set; }

    public static void Reset() { lock (_statuses) _statuses.Clear(); }

    public static void Install()
    {
        var harmony = new Harmony("MauiHost.Permissions");
        var type = typeof(Permissions.BasePlatformPermission);
        harmony.Patch(AccessTools.Method(type, nameof(Permissions.BasePlatformPermission.CheckStatusAsync)),
            prefix: new HarmonyMethod(typeof(PermissionGate), nameof(CheckPrefix)));
        harmony.Patch(AccessTools.Method(type, nameof(Permissions.BasePlatformPermission.RequestAsync)),
            prefix: new HarmonyMethod(typeof(PermissionGate), nameof(RequestPrefix)));
        harmony.Patch(AccessTools.Method(type, nameof(Permissions.BasePlatformPermission.ShouldShowRationale)),
            prefix: new HarmonyMethod(typeof(PermissionGate), nameof(RationalePrefix)));
    }

    static bool CheckPrefix(object __instance, ref Task<PermissionStatus> __result)
    {
        lock (_statuses)
            __result = Task.FromResult(_statuses.GetValueOrDefault(__instance.GetType(), PermissionStatus.Unknown));
        return false;
    }

    static bool RequestPrefix(object __instance, ref Task<PermissionStatus> __result)
    {
        var status = Deny ? PermissionStatus.Denied : PermissionStatus.Granted;
        lock (_statuses) _statuses[__instance.GetType()] = status;
        Log?.Write($"[phone] permission {__instance.GetType().Name}: {status}");
        __result = Task.FromResult(status);
        return false;
    }

    static bool RationalePrefix(ref bool __result)
    {
        __result = false;
        return false;
    }
}

/// <summary>Counts the app's HTTP requests that have not yet come back.</summary>
sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object?>>
{
    int _inFlight;

    public int InFlight => Volatile.Read(ref _inFlight);

    public HttpWatch() => DiagnosticListener.AllListeners.Subscribe(this);

    public void OnNext(DiagnosticListener listener)
    {
        if (listener.Name == "HttpHandlerDiagnosticListener")
            listener.Subscribe(this);
    }

    public void OnNext(KeyValuePair<string, object?> value)
    {
        if (value.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref _inFlight);
        else if (value.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref _inFlight);
    }

    public void OnCompleted() { }

    public void OnError(Exception error) { }
}
