// Stand-in for CommunityToolkit.Maui.Views.Popup (v1 API) and its Page.ShowPopup/ShowPopupAsync extensions.
// While open, the popup is an Overlay on Stubs.DeviceScreen.Overlays.
using CommunityToolkit.Maui.Core;
using LayoutAlignment = Microsoft.Maui.Primitives.LayoutAlignment;
using Stubs;

namespace CommunityToolkit.Maui.Core
{
    public class PopupOpenedEventArgs : EventArgs
    {
    }

    public class PopupClosedEventArgs : EventArgs
    {
        public PopupClosedEventArgs(object result, bool wasDismissedByTappingOutsideOfPopup)
        {
            Result = result;
            WasDismissedByTappingOutsideOfPopup = wasDismissedByTappingOutsideOfPopup;
        }

        public object Result { get; }
        public bool WasDismissedByTappingOutsideOfPopup { get; }
    }
}

namespace CommunityToolkit.Maui.Views
{
    [ContentProperty(nameof(Content))]
    public class Popup : Element
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Popup),
            propertyChanged: (b, o, n) =>
            {
                var popup = (Popup)b;
                if (o is View old) popup.RemoveLogicalChild(old);
                // A logical child gets the popup as parent, so the popup's binding context flows into it.
                if (n is View view) popup.AddLogicalChild(view);
            });

        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(Popup), Colors.White);
        public static readonly BindableProperty SizeProperty = BindableProperty.Create(nameof(Size), typeof(Size), typeof(Popup), default(Size));
        public static readonly BindableProperty CanBeDismissedByTappingOutsideOfPopupProperty =
            BindableProperty.Create(nameof(CanBeDismissedByTappingOutsideOfPopup), typeof(bool), typeof(Popup), true);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutAlignment), typeof(Popup), LayoutAlignment.Center);
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutAlignment), typeof(Popup), LayoutAlignment.Center);

        TaskCompletionSource<object> result;
        Overlay overlay;

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public Size Size { get => (Size)GetValue(SizeProperty); set => SetValue(SizeProperty, value); }
        public bool CanBeDismissedByTappingOutsideOfPopup
        {
            get => (bool)GetValue(CanBeDismissedByTappingOutsideOfPopupProperty);
            set => SetValue(CanBeDismissedByTappingOutsideOfPopupProperty, value);
        }
        public LayoutAlignment VerticalOptions { get => (LayoutAlignment)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public LayoutAlignment HorizontalOptions { get => (LayoutAlignment)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }

        /// <summary>What ShowPopupAsync returns when the user dismisses the popup by tapping outside.</summary>
        public object ResultWhenUserTapsOutsideOfPopup { get; set; }

        public event EventHandler<PopupOpenedEventArgs> Opened;
        public event EventHandler<PopupClosedEventArgs> Closed;

        internal Task<object> Open(Page page)
        {
            if (overlay != null) return result.Task;
            Parent = page;
            result = new TaskCompletionSource<object>();
            // Closing from the Device (tap outside / back) obeys CanBeDismissedByTappingOutsideOfPopup.
            overlay = new Overlay { Owner = this, Content = Content, Close = DismissFromOutside };
            DeviceScreen.Overlays.Add(overlay);
            DeviceScreen.RaiseChanged();
            Opened?.Invoke(this, new PopupOpenedEventArgs());
            return result.Task;
        }

        void DismissFromOutside()
        {
            if (CanBeDismissedByTappingOutsideOfPopup) Finish(ResultWhenUserTapsOutsideOfPopup, true);
        }

        public void Close(object result = null) => Finish(result, false);

        public Task CloseAsync(object result = null, CancellationToken token = default)
        {
            // The token is ignored and the returned task is already complete, since closing
            // happens at once here; the toolkit's CloseAsync waits for the platform popup to
            // close.
            Finish(result, false);
            return Task.CompletedTask;
        }

        void Finish(object value, bool outside)
        {
            if (overlay == null) return;
            DeviceScreen.Overlays.Remove(overlay);
            overlay = null;
            DeviceScreen.RaiseChanged();
            Closed?.Invoke(this, new PopupClosedEventArgs(value, outside));
            result.TrySetResult(value);
        }
    }

    public static class PopupExtensions
    {
        public static void ShowPopup(this Page page, Popup popup) => popup.Open(page);

        /// <summary>Completes when the popup closes, with the result it was closed with.</summary>
        public static Task<object> ShowPopupAsync(this Page page, Popup popup) => popup.Open(page);
    }
}
