// Stand-in for the phone's platform part of MAUI Essentials: file-backed Preferences and
// SecureStorage, app and device info, folders, the launcher and the media picker, plugged in
// through Essentials' own SetDefault/SetCurrent seams; a file result (a picked photo) opens the
// file as the platform part would.
using System.Reflection;
using HarmonyLib;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;

namespace MauiHost;

/// <summary>A JSON file of string values, saved on every change.</summary>
class JsonFileStore(string path)
{
    readonly Dictionary<string, string> _values = File.Exists(path)
        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new()
        : new();

    public bool TryGet(string key, out string value)
    {
        lock (_values) return _values.TryGetValue(key, out value!);
    }

    public void Set(string key, string value) { lock (_values) { _values[key] = value; Save(); } }

    public bool Remove(string key) { lock (_values) { var removed = _values.Remove(key); Save(); return removed; } }

    public void RemoveWhere(Func<string, bool> match)
    {
        lock (_values) { foreach (var key in _values.Keys.Where(match).ToList()) _values.Remove(key); Save(); }
    }

    void Save() => File.WriteAllText(path, JsonSerializer.Serialize(_values));
}

class FilePreferences(JsonFileStore store) : IPreferences
{
    static string Key(string key, string? sharedName) => sharedName is null ? key : $"{sharedName}/{key}";

    public bool ContainsKey(string key, string? sharedName = null) => store.TryGet(Key(key, sharedName), out _);

    public void Remove(string key, string? sharedName = null) => store.Remove(Key(key, sharedName));

    public void Clear(string? sharedName = null) =>
        store.RemoveWhere(k => sharedName is null ? !k.Contains('/') : k.StartsWith(sharedName + "/"));

    /// <summary>
    /// Any JSON-serializable type is accepted here, whereas MAUI's Preferences throws
    /// NotSupportedException for types outside its fixed list of primitives.
    /// </summary>
    public void Set<T>(string key, T value, string? sharedName = null) =>
        store.Set(Key(key, sharedName), JsonSerializer.Serialize(value));

    public T Get<T>(string key, T defaultValue, string? sharedName = null) =>
        store.TryGet(Key(key, sharedName), out var json) ? JsonSerializer.Deserialize<T>(json)! : defaultValue;
}

class FileSecureStorage(JsonFileStore store) : ISecureStorage
{
    /// <summary>
    /// Values sit as plain text in the JSON file, whereas MAUI's SecureStorage encrypts them with
    /// the platform key store.
    /// </summary>
    public Task<string?> GetAsync(string key) => Task.FromResult(store.TryGet(key, out var v) ? v : null);

    public Task SetAsync(string key, string value) { store.Set(key, value); return Task.CompletedTask; }

    public bool Remove(string key) => store.Remove(key);

    public void RemoveAll() => store.RemoveWhere(_ => true);
}

class HostAppInfo(string version) : IAppInfo
{
    public string PackageName => "com.ixviro.mobile";
    public string Name => "IXVIRO";
    public string VersionString => version;
    public Version Version => new(version);
    /// <summary>
    /// The build number and the light theme are fixed here, whereas MAUI reads them from the
    /// installed package and the system settings.
    /// </summary>
    public string BuildString => "1";
    public void ShowSettingsUI() => Console.WriteLine("[phone] app settings opened");
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
}

class HostDeviceInfo : IDeviceInfo
{
    public string Model => "MauiHost";
    public string Manufacturer => "MauiHost";
    public string Name => Environment.MachineName;
    /// <summary>
    /// This always reports Android 14 on a virtual phone, whatever the machine actually runs.
    /// </summary>
    public string VersionString => "14";
    public Version Version => new(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;
}

class HostFileSystem(string root) : IFileSystem
{
    public string CacheDirectory { get; } = Directory.CreateDirectory(Path.Combine(root, "cache")).FullName;
    public string AppDataDirectory { get; } = Directory.CreateDirectory(Path.Combine(root, "files")).FullName;

    /// <summary>
    /// This reads from the host's output folder, whereas MAUI opens the file from the app package's
    /// bundled assets.
    /// </summary>
    public Task<Stream> OpenAppPackageFileAsync(string filename) =>
        Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

    public Task<bool> AppPackageFileExistsAsync(string filename) =>
        Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}

/// <summary>Opening a URL or file is printed and remembered; the phone has no browser here.</summary>
class HostLauncher(HostLog log) : ILauncher
{
    /// <summary>
    /// Any URI counts as openable here, whereas on the platform this asks whether an installed app
    /// handles it.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
    public Task<bool> OpenAsync(Uri uri) { log.Write($"[phone] opened {uri}"); return Task.FromResult(true); }
    public Task<bool> OpenAsync(OpenFileRequest request) { log.Write($"[phone] opened file {request.File?.FullPath}"); return Task.FromResult(true); }
    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
}

/// <summary>The camera and the gallery hand back the next file given with the photo command.</summary>
class HostMediaPicker(HostLog log) : IMediaPicker
{
    readonly Queue<string> _next = new();

    public void Enqueue(string path) { lock (_next) _next.Enqueue(Path.GetFullPath(path)); }

    Task<FileResult?> Next(string what)
    {
        string? path;
        lock (_next) _next.TryDequeue(out path);
        log.Write(path is null ? $"[phone] {what}: cancelled (no photo given)" : $"[phone] {what}: {path}");
        return Task.FromResult(path is null ? null : new FileResult(path));
    }

    public bool IsCaptureSupported => true;
    public Task<FileResult?> PickPhotoAsync(MediaPickerOptions? options = null) => Next("gallery");
    public Task<FileResult?> CapturePhotoAsync(MediaPickerOptions? options = null) => Next("camera");
    public async Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions? options = null) =>
        await Next("gallery") is { } f ? [f] : [];
    public Task<FileResult?> PickVideoAsync(MediaPickerOptions? options = null) => Next("video gallery");
    public Task<FileResult?> CaptureVideoAsync(MediaPickerOptions? options = null) => Next("video camera");
    public async Task<List<FileResult>> PickVideosAsync(MediaPickerOptions? options = null) =>
        await Next("video gallery") is { } f ? [f] : [];
}

/// <summary>FileBase has no seam for reading: its platform part is patched to open the file.</summary>
static class HostFileRead
{
    public static void Install() =>
        new Harmony("MauiHost.FileRead").Patch(AccessTools.Method(typeof(FileBase), "PlatformOpenReadAsync"),
            prefix: new HarmonyMethod(typeof(HostFileRead), nameof(OpenPrefix)));

    static bool OpenPrefix(FileBase __instance, ref Task<Stream> __result)
    {
        __result = Task.FromResult<Stream>(File.OpenRead(__instance.FullPath));
        return false;
    }
}

static class Essentials
{
    /// <summary>Essentials keeps its seams internal; they are called by name.</summary>
    static void Plug(Type type, string method, object implementation) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!
            .Invoke(null, [implementation]);

    public static void PlugIn(string dataFolder, string appVersion, HostLog log, HostMediaPicker mediaPicker)
    {
        Directory.CreateDirectory(dataFolder);
        Plug(typeof(Preferences), "SetDefault", new FilePreferences(new JsonFileStore(Path.Combine(dataFolder, "preferences.json"))));
        Plug(typeof(SecureStorage), "SetDefault", new FileSecureStorage(new JsonFileStore(Path.Combine(dataFolder, "securestorage.json"))));
        Plug(typeof(AppInfo), "SetCurrent", new HostAppInfo(appVersion));
        Plug(typeof(DeviceInfo), "SetCurrent", new HostDeviceInfo());
        Plug(typeof(FileSystem), "SetCurrent", new HostFileSystem(dataFolder));
        Plug(typeof(Launcher), "SetDefault", new HostLauncher(log));
        Plug(typeof(MediaPicker), "SetDefault", mediaPicker);
    }
}
