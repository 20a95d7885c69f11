// Stand-ins for MAUI Essentials on Android: preferences in a file under the app data folder,
// version tracking, connectivity (switchable by the Device), device and display info, app info,
// file system. Installed by MauiApplication.OnCreate through Essentials' internal setters.
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace Stubs;

public static class Essentials
{
    /// <summary>App data folder: env APP_DATA_DIR, else a folder under the user's local data.</summary>
    public static string DataFolder { get; private set; }

    public static HostConnectivity Connectivity { get; } = new();

    internal static void Install(Assembly appAssembly)
    {
        DataFolder = Environment.GetEnvironmentVariable("APP_DATA_DIR") is { Length: > 0 } dir ? dir
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), appAssembly.GetName().Name);
        Directory.CreateDirectory(DataFolder);
        var appInfo = new HostAppInfo(appAssembly);
        var preferences = new FilePreferences(Path.Combine(DataFolder, "preferences.json"));
        Set(typeof(Preferences), preferences);
        Set(typeof(AppInfo), appInfo);
        Set(typeof(FileSystem), new HostFileSystem());
        Set(typeof(Microsoft.Maui.Networking.Connectivity), Connectivity);
        Set(typeof(DeviceInfo), new HostDeviceInfo());
        Set(typeof(DeviceDisplay), new HostDeviceDisplay());
        // MAUI's own version tracking, on these preferences and this app info.
        var tracking = (IVersionTracking)Activator.CreateInstance(
            typeof(VersionTracking).Assembly.GetType("Microsoft.Maui.ApplicationModel.VersionTrackingImplementation")!,
            BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new object[] { preferences, appInfo }, null)!;
        Set(typeof(VersionTracking), tracking);
        tracking.Track();
    }

    private static void Set(Type essential, object implementation)
    {
        var setter = essential.GetMethod("SetCurrent", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                     ?? essential.GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
        setter!.Invoke(null, new[] { implementation });
    }
}

public sealed class FilePreferences : IPreferences
{
    private readonly string _file;
    private readonly Dictionary<string, string> _values;

    public FilePreferences(string file)
    {
        _file = file;
        _values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new();
    }

    private static string Key(string key, string sharedName) => string.IsNullOrEmpty(sharedName) ? key : sharedName + "/" + key;

    public bool ContainsKey(string key, string sharedName = null) { lock (_values) return _values.ContainsKey(Key(key, sharedName)); }

    public void Remove(string key, string sharedName = null) { lock (_values) { _values.Remove(Key(key, sharedName)); Save(); } }

    public void Clear(string sharedName = null)
    {
        lock (_values)
        {
            foreach (var k in _values.Keys.Where(k => string.IsNullOrEmpty(sharedName) ? !k.Contains('/') : k.StartsWith(sharedName + "/")).ToList())
                _values.Remove(k);
            Save();
        }
    }

    public void Set<T>(string key, T value, string sharedName = null)
    {
        lock (_values)
        {
            if (value == null) _values.Remove(Key(key, sharedName));
            else _values[Key(key, sharedName)] = JsonSerializer.Serialize(value);
            Save();
        }
    }

    public T Get<T>(string key, T defaultValue, string sharedName = null)
    {
        lock (_values)
            return _values.TryGetValue(Key(key, sharedName), out var json) ? JsonSerializer.Deserialize<T>(json) : defaultValue;
    }

    private void Save() => File.WriteAllText(_file, JsonSerializer.Serialize(_values));
}

public sealed class HostConnectivity : IConnectivity
{
    public NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;
    public IEnumerable<ConnectionProfile> ConnectionProfiles => NetworkAccess == NetworkAccess.Internet ? new[] { ConnectionProfile.WiFi } : Array.Empty<ConnectionProfile>();
    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

    /// <summary>The Device's `network on|off`: changes the state and raises the change on the UI thread.</summary>
    public void SetNetwork(bool on)
    {
        NetworkAccess = on ? NetworkAccess.Internet : NetworkAccess.None;
        UiThread.Post(() => ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles)));
    }
}

internal sealed class HostAppInfo : IAppInfo
{
    private readonly Assembly _app;
    public HostAppInfo(Assembly app) { _app = app; }
    public string PackageName => _app.GetName().Name!.ToLowerInvariant();
    public string Name => _app.GetName().Name;
    public string VersionString => Version.ToString(3);
    public Version Version => _app.GetName().Version ?? new Version(1, 0, 0);
    public string BuildString => Version.Revision > 0 ? Version.Revision.ToString() : "1";
    /// <summary>
    /// Does nothing here, unlike MAUI on Android, which opens the app's system settings page.
    /// </summary>
    public void ShowSettingsUI() { }
    /// <summary>
    /// Always Light here, whereas MAUI reports the system's current theme.
    /// </summary>
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
}

internal sealed class HostFileSystem : IFileSystem
{
    public string CacheDirectory => Directory.CreateDirectory(Path.Combine(Essentials.DataFolder, "cache")).FullName;
    public string AppDataDirectory => Directory.CreateDirectory(Path.Combine(Essentials.DataFolder, "files")).FullName;
    /// <summary>
    /// Package files are read from the host's output folder here, not from the app package's assets
    /// as on Android.
    /// </summary>
    public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}

internal sealed class HostDeviceInfo : IDeviceInfo
{
    public string Model => "Device";
    public string Manufacturer => "Stand-in";
    public string Name => "Stand-in Device";
    public string VersionString => "14";
    public Version Version => new(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;
}

internal sealed class HostDeviceDisplay : IDeviceDisplay
{
    public bool KeepScreenOn { get; set; }
    // A 1080 x 2400 phone at density 2.75 (about 393 x 873 device-independent units).
    public DisplayInfo MainDisplayInfo => new(1080, 2400, 2.75, DisplayOrientation.Portrait, DisplayRotation.Rotation0, 60);
    /// <summary>
    /// Handlers are dropped and the event never fires here, unlike MAUI, which raises it when the
    /// display's orientation or metrics change.
    /// </summary>
    public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
}
