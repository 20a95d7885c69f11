// Stand-in for the Android view, window and drawing types the app names (WaveView, the touch effect,
// MainActivity's window flags, the entry/picker mappers). The Device shows text, not pixels, so drawing
// calls draw nothing.
namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags { TurnScreenOn = 0x200000, TranslucentStatus = 0x4000000 }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
    }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions ActionMasked { get; init; }
    }

    public class View : Java.Lang.Object
    {
        public View(Android.Content.Context context) { Context = context; }
        /// <summary>
        /// The attribute set and the default style are ignored here, unlike Android, which applies
        /// them to the view.
        /// </summary>
        public View(Android.Content.Context context, Android.Util.IAttributeSet attrs) : this(context) { }
        public View(Android.Content.Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : this(context) { }

        public Android.Content.Context Context { get; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        public event EventHandler<TouchEventArgs> Touch;

        /// <summary>Places the view; its size is then right - left by bottom - top pixels.</summary>
        public void Layout(int l, int t, int r, int b)
        {
            // Only the size is kept here; unlike Android, no OnSizeChanged or OnLayout call
            // follows.
            Width = r - l;
            Height = b - t;
        }

        /// <summary>Asks for a redraw; nothing draws on this device.</summary>
        public void Invalidate() { }

        protected virtual void OnDraw(Android.Graphics.Canvas canvas) { }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum ImeFlags { NoExtractUi = 0x10000000 }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Android.Content.Context context) : base(context) { }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a = 255) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }
    }

    public class Paint : Java.Lang.Object
    {
        public Color Color { get; set; }
        public bool AntiAlias { get; set; }
        public float StrokeWidth { get; set; }
        public int Alpha { get; set; } = 255;
        public Style PaintStyle { get; private set; } = Style.Fill;
        public void SetStyle(Style style) => PaintStyle = style;

        public sealed class Style
        {
            private Style() { }
            public static Style Fill { get; } = new();
            public static Style Stroke { get; } = new();
        }
    }

    public class Path : Java.Lang.Object
    {
        public void Reset() { }
        public void MoveTo(float x, float y) { }
        public void LineTo(float x, float y) { }
    }

    public class Canvas : Java.Lang.Object
    {
        /// <summary>
        /// Always returns 1, and Restore does nothing, unlike Android, where Save returns the save
        /// count and Restore pops the saved state.
        /// </summary>
        public int Save() => 1;
        public void Restore() { }
        public void DrawRect(float left, float top, float right, float bottom, Paint paint) { }
        public void DrawPath(Path path, Paint paint) { }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object { }
}
