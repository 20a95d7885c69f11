// Stand-in for Android/Java packages the app only imports (`using` lines, no member called): one
// type of each keeps the namespace present.
namespace Java.Net { public sealed class URL : Java.Lang.Object { private URL() { } } }

namespace Java.Util { public sealed class UUID : Java.Lang.Object { private UUID() { } } }

namespace Android.Content.Res { public sealed class Resources : Java.Lang.Object { private Resources() { } } }

namespace Android.Webkit { public sealed class MimeTypeMap : Java.Lang.Object { private MimeTypeMap() { } } }

namespace Android.Icu.Text { public sealed class SimpleDateFormat : Java.Lang.Object { private SimpleDateFormat() { } } }

namespace Android.Net.Wifi.Aware { public sealed class WifiAwareManager : Java.Lang.Object { private WifiAwareManager() { } } }

namespace Org.W3c.Dom { public interface IDocument : Android.Runtime.IJavaObject { } }

namespace AndroidX.Core.View { public static class ViewCompat { } }
