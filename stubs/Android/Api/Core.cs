// Stand-in for the Android platform types the app's start uses: Java objects, Context, Application,
// Activity, Bundle and the runtime's exception hook. Plain classes; no JNI behind them.
namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, string signature, string connector) { Name = name; Signature = signature; Connector = connector; }
        public string Name { get; }
        public string Signature { get; }
        public string Connector { get; }
        public bool DoNotGenerateAcw { get; set; }
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception) { Exception = exception; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        /// <summary>Raised by the host when an exception reaches the UI thread unhandled.</summary>
        public static bool RaiseUnhandled(Exception exception)
        {
            var args = new RaiseThrowableEventArgs(exception);
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }
    }

    public static class Extensions
    {
        /// <summary>Without JNI a Java object is already its managed type: a plain cast.</summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
            => (TResult)instance;
    }
}

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject
    {
        public Object() { }
        /// <summary>
        /// The ownership argument is ignored here, unlike Xamarin.Android, where it decides how the
        /// JNI handle is owned.
        /// </summary>
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { Handle = handle; }
        public IntPtr Handle { get; }
        /// <summary>
        /// Dispose does nothing here, while in Xamarin.Android it releases the object's JNI
        /// reference.
        /// </summary>
        public virtual void Dispose() { }
    }

    public class Throwable : System.Exception, Android.Runtime.IJavaObject
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public IntPtr Handle => IntPtr.Zero;
        public void Dispose() { }
        public void PrintStackTrace() => Console.Error.WriteLine(ToString());
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public interface IRunnable : Android.Runtime.IJavaObject
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        private readonly Action _action;
        public Runnable(Action handler) { _action = handler; }
        public void Run() => _action();
    }

    public class Thread : Object
    {
        private readonly IRunnable _runnable;
        public Thread(IRunnable runnable) { _runnable = runnable; }
        /// <summary>
        /// Runs as a background .NET thread, which won't keep the process alive; a Java thread
        /// started from the main thread is not a daemon and does.
        /// </summary>
        public void Start() => new System.Threading.Thread(_runnable.Run) { IsBackground = true }.Start();
    }

    public static class Math
    {
        public static int Max(int a, int b) => System.Math.Max(a, b);
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new();
        public void PutString(string key, string value) => _values[key] = value;
        public string GetString(string key) => _values.TryGetValue(key, out var v) ? v as string : null;
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string DownloadService = "download";

        public Context() { }
        public Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        /// <summary>Every intent an activity was started with, oldest first (e.g. the APK install request).</summary>
        public static List<Intent> StartedIntents { get; } = new();

        /// <summary>The app's private data folder on the device (under the app data folder).</summary>
        internal static string DataFolder => Path.Combine(Stubs.Essentials.DataFolder ?? Stubs.DeviceScreen.OutputFolder, "android");

        public Java.IO.File FilesDir => Java.IO.File.Folder(Path.Combine(DataFolder, "files"));
        public Java.IO.File CacheDir => Java.IO.File.Folder(Path.Combine(DataFolder, "cache"));
        public Java.IO.File GetExternalFilesDir(string type)
            => Java.IO.File.Folder(Path.Combine(DataFolder, "external", type ?? ""));

        public virtual Java.Lang.Object GetSystemService(string name)
            => name == DownloadService ? Android.App.DownloadManager.Instance : null;

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        /// <summary>Records the intent; an intent naming an activity class creates that activity and runs its OnCreate.</summary>
        public virtual void StartActivity(Intent intent)
        {
            lock (StartedIntents) StartedIntents.Add(intent);
            // Only an intent naming an Activity subclass goes beyond being recorded, and its
            // OnCreate runs synchronously within this call; Android starts the activity later on
            // the main thread with its full lifecycle, and resolves implicit intents such as
            // ActionView to other apps.
            if (intent.ActivityType != null && typeof(Android.App.Activity).IsAssignableFrom(intent.ActivityType))
            {
                var activity = (Android.App.Activity)Activator.CreateInstance(intent.ActivityType);
                activity.Intent = intent;
                activity.PerformCreate(null);
            }
        }
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}

namespace Android.App
{
    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Name { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool Exported { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Application : Android.Content.ContextWrapper
    {
        public Application() { }
        public Application(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public static Android.Content.Context Context { get; internal set; }
        public virtual void OnCreate() { Context = this; }
    }

    public class Activity : Android.Content.ContextWrapper
    {
        public Android.Views.Window Window { get; } = new();
        public Android.Content.Intent Intent { get; set; }

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Android.Content.Intent data) { }
        public virtual void OnBackPressed() { }
        /// <summary>
        /// Finish only sets IsFinishing and no OnDestroy follows, unlike Android, which tears the
        /// activity down.
        /// </summary>
        public virtual void Finish() { IsFinishing = true; }
        public bool IsFinishing { get; private set; }

        /// <summary>What Android does when it starts the activity: calls OnCreate.</summary>
        public void PerformCreate(Android.OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400, SmallestScreenSize = 0x800
    }

    public enum ScreenOrientation { Portrait = 1 }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatDelegate
    {
        public const int ModeNightNo = 1;
        public static int DefaultNightMode { get; set; } = -1;
        public int LocalNightMode { get; private set; } = -100;
        public void SetLocalNightMode(int mode) => LocalNightMode = mode;
    }

    public class AppCompatActivity : Android.App.Activity
    {
        public AppCompatDelegate Delegate { get; } = new();
    }
}
