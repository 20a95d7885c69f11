// Stand-in for Syncfusion.Maui.Popup.SfPopup: while open it is an overlay on the Device's screen whose content is
// built from ContentTemplate (or Message) and takes the popup's BindingContext; closing the overlay dismisses it.
using System.ComponentModel;
using System.Windows.Input;
using Stubs;

namespace Syncfusion.Maui.Popup;

public enum PopupRelativePosition { AlignTop, AlignLeft, AlignRight, AlignBottom, AlignTopLeft, AlignTopRight, AlignBottomLeft, AlignBottomRight }
public enum PopupAutoSizeMode { None, Height, Width, Both }

public class PopupStyle
{
    public Color MessageBackground { get; set; }
    public Color Stroke { get; set; }
    public double StrokeThickness { get; set; }
    public CornerRadius CornerRadius { get; set; }
}

public class SfPopup : ContentView
{
    public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPopup), false, BindingMode.TwoWay,
        propertyChanged: (b, o, n) => { if ((bool)n) ((SfPopup)b).Open(); else ((SfPopup)b).Close(); });
    public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(SfPopup), null);
    public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(string), typeof(SfPopup), null);
    public static readonly BindableProperty HeaderTitleProperty = BindableProperty.Create(nameof(HeaderTitle), typeof(string), typeof(SfPopup), null);
    public static readonly BindableProperty ShowHeaderProperty = BindableProperty.Create(nameof(ShowHeader), typeof(bool), typeof(SfPopup), true);
    public static readonly BindableProperty ShowFooterProperty = BindableProperty.Create(nameof(ShowFooter), typeof(bool), typeof(SfPopup), false);
    public static readonly BindableProperty AcceptButtonTextProperty = BindableProperty.Create(nameof(AcceptButtonText), typeof(string), typeof(SfPopup), "确定");
    public static readonly BindableProperty AcceptCommandProperty = BindableProperty.Create(nameof(AcceptCommand), typeof(ICommand), typeof(SfPopup), null);
    /// <summary>
    /// This stub stores StaysOpen but never reads it. Syncfusion's popup uses it to keep the popup
    /// open when the user taps outside.
    /// </summary>
    public static readonly BindableProperty StaysOpenProperty = BindableProperty.Create(nameof(StaysOpen), typeof(bool), typeof(SfPopup), false);
    /// <summary>
    /// AutoSizeMode and PopupStyle are stored but never applied to the overlay here, whereas
    /// Syncfusion's popup sizes and styles itself by them.
    /// </summary>
    public static readonly BindableProperty AutoSizeModeProperty = BindableProperty.Create(nameof(AutoSizeMode), typeof(PopupAutoSizeMode), typeof(SfPopup), PopupAutoSizeMode.None);
    public static readonly BindableProperty PopupStyleProperty = BindableProperty.Create(nameof(PopupStyle), typeof(PopupStyle), typeof(SfPopup), null);

    private Overlay overlay;

    public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
    public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }
    /// <summary>Text shown when there is no ContentTemplate.</summary>
    public string Message { get => (string)GetValue(MessageProperty); set => SetValue(MessageProperty, value); }
    public string HeaderTitle { get => (string)GetValue(HeaderTitleProperty); set => SetValue(HeaderTitleProperty, value); }
    public bool ShowHeader { get => (bool)GetValue(ShowHeaderProperty); set => SetValue(ShowHeaderProperty, value); }
    public bool ShowFooter { get => (bool)GetValue(ShowFooterProperty); set => SetValue(ShowFooterProperty, value); }
    public string AcceptButtonText { get => (string)GetValue(AcceptButtonTextProperty); set => SetValue(AcceptButtonTextProperty, value); }
    /// <summary>Run by the footer's button, which then dismisses the popup.</summary>
    public ICommand AcceptCommand { get => (ICommand)GetValue(AcceptCommandProperty); set => SetValue(AcceptCommandProperty, value); }
    public bool StaysOpen { get => (bool)GetValue(StaysOpenProperty); set => SetValue(StaysOpenProperty, value); }
    public PopupAutoSizeMode AutoSizeMode { get => (PopupAutoSizeMode)GetValue(AutoSizeModeProperty); set => SetValue(AutoSizeModeProperty, value); }
    public PopupStyle PopupStyle { get => (PopupStyle)GetValue(PopupStyleProperty); set => SetValue(PopupStyleProperty, value); }

    public event EventHandler<CancelEventArgs> Opening;
    public event EventHandler Opened;
    public event EventHandler<CancelEventArgs> Closing;
    public event EventHandler Closed;

    public void Show() => IsOpen = true;
    public void Dismiss() => IsOpen = false;

    /// <summary>The phone's screen has no layout here, so the popup opens as any other.</summary>
    public void ShowRelativeToView(View relativeView, PopupRelativePosition position) => Show();
    public void ShowRelativeToView(View relativeView, PopupRelativePosition position, double absoluteX, double absoluteY) => Show();

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        if (overlay != null) SetInheritedBindingContext(overlay.Content, BindingContext);
    }

    private void Open()
    {
        if (overlay != null) return;
        var opening = new CancelEventArgs();
        Opening?.Invoke(this, opening);
        if (opening.Cancel) { IsOpen = false; return; }
        overlay = new Overlay { Owner = this, Content = BuildContent(), Close = Dismiss };
        DeviceScreen.Overlays.Add(overlay);
        Opened?.Invoke(this, EventArgs.Empty);
        DeviceScreen.RaiseChanged();
    }

    private void Close()
    {
        if (overlay == null) return;
        var closing = new CancelEventArgs();
        Closing?.Invoke(this, closing);
        if (closing.Cancel) { IsOpen = true; return; }
        DeviceScreen.Overlays.Remove(overlay);
        overlay = null;
        Closed?.Invoke(this, EventArgs.Empty);
        DeviceScreen.RaiseChanged();
    }

    private View BuildContent()
    {
        var body = ContentTemplate?.CreateContent() as View ?? new Label { Text = Message };
        View root = body;
        if ((ShowHeader && !string.IsNullOrEmpty(HeaderTitle)) || ShowFooter)
        {
            var stack = new VerticalStackLayout();
            if (ShowHeader && !string.IsNullOrEmpty(HeaderTitle)) stack.Children.Add(new Label { Text = HeaderTitle, FontAttributes = FontAttributes.Bold });
            stack.Children.Add(body);
            if (ShowFooter)
                stack.Children.Add(new Button
                {
                    Text = AcceptButtonText,
                    Command = new Command(() =>
                    {
                        if (AcceptCommand?.CanExecute(null) == true) AcceptCommand.Execute(null);
                        Dismiss();
                    }),
                });
            root = stack;
        }
        // Parented to the popup for its resources; the binding context follows the popup's.
        root.Parent = this;
        SetInheritedBindingContext(root, BindingContext);
        return root;
    }
}
