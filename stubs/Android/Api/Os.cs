// Stand-in for Android's intents, URIs, build info, storage folders, message handler, log and text helpers.
using Microsoft.Maui.Dispatching;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { GrantReadUriPermission = 0x1, ClearTop = 0x4000000, NewTask = 0x10000000 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action) { Action = action; }
        public Intent(Context packageContext, System.Type type) { ActivityType = type; }

        public string Action { get; }
        /// <summary>The activity class this intent starts, when it names one.</summary>
        public System.Type ActivityType { get; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string _text;
        private Uri(string text) { _text = text; }

        public static Uri Parse(string uriString) => new(uriString);
        public string Path => System.Uri.TryCreate(_text, UriKind.Absolute, out var u) ? (u.IsFile ? u.LocalPath : u.AbsolutePath) : _text;
        public override string ToString() => _text;
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes { P = 28, UpsideDownCake = 34 }

    public static class Build
    {
        public static string Serial => "unknown";

        public static class VERSION
        {
            /// <summary>
            /// The SDK level is fixed at 34 here, whatever the host, while on a device it reports
            /// the installed Android version.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
        }
    }

    /// <summary>The shared storage ("sdcard") of the device is the output folder.</summary>
    public static class Environment
    {
        public const string DirectoryDownloads = "Download";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
            => Java.IO.File.Folder(System.IO.Path.Combine(Stubs.DeviceScreen.OutputFolder, type));
    }

    public class Message : Java.Lang.Object
    {
        public int What { get; set; }
        public Java.Lang.Object Obj { get; set; }
    }

    /// <summary>Delivers messages on the thread that created it (the UI thread's dispatcher when there is one).</summary>
    public class Handler : Java.Lang.Object
    {
        private readonly Action<Message> _handler;
        private readonly IDispatcher _dispatcher = Dispatcher.GetForCurrentThread();

        public Handler(Action<Message> handler) { _handler = handler; }

        public bool SendMessage(Message msg)
        {
            // Without a dispatcher the handler runs at once on the caller's thread; Android's
            // Handler always queues the message for its looper, and creating one on a thread
            // without a looper throws.
            if (_dispatcher != null) return _dispatcher.Dispatch(() => _handler(msg));
            _handler(msg);
            return true;
        }
    }
}

namespace Android.Text
{
    public static class TextUtils
    {
        public static bool Equals(string a, string b) => string.Equals(a, b);
    }
}

namespace Android.Util
{
    public interface IAttributeSet { }

    /// <summary>Logcat is the console.</summary>
    public static class Log
    {
        public static int Error(string tag, string msg)
        {
            var line = $"E/{tag}: {msg}";
            Console.WriteLine(line);
            return line.Length;
        }
    }
}
