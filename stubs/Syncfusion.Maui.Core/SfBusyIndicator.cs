// Stand-in for Syncfusion.Maui.Core.SfBusyIndicator: a spinner with its title while IsRunning.
namespace Syncfusion.Maui.Core;

public enum AnimationType { CircularMaterial, LinearMaterial, Cupertino, SingleCircle, DoubleCircle }

public class SfBusyIndicator : ContentView
{
    public static readonly BindableProperty IsRunningProperty = BindableProperty.Create(nameof(IsRunning), typeof(bool), typeof(SfBusyIndicator), false, propertyChanged: Update);
    public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(SfBusyIndicator), null, propertyChanged: Update);
    /// <summary>
    /// AnimationType is stored but never read: this stub always shows the platform
    /// ActivityIndicator, whereas Syncfusion's SfBusyIndicator draws the animation this property
    /// names.
    /// </summary>
    public static readonly BindableProperty AnimationTypeProperty = BindableProperty.Create(nameof(AnimationType), typeof(AnimationType), typeof(SfBusyIndicator), AnimationType.CircularMaterial);
    public static readonly BindableProperty IndicatorColorProperty = BindableProperty.Create(nameof(IndicatorColor), typeof(Color), typeof(SfBusyIndicator), null);
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfBusyIndicator), null);
    public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SfBusyIndicator), 14d);

    private readonly ActivityIndicator spinner = new();
    private readonly Label title = new() { HorizontalOptions = LayoutOptions.Center };

    public SfBusyIndicator()
    {
        spinner.SetBinding(ActivityIndicator.ColorProperty, new Binding(nameof(IndicatorColor), source: this));
        title.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
        title.SetBinding(Label.FontSizeProperty, new Binding(nameof(FontSize), source: this));
        Content = new VerticalStackLayout { VerticalOptions = LayoutOptions.Center, Children = { spinner, title } };
        Update(this, null, null);
    }

    public bool IsRunning { get => (bool)GetValue(IsRunningProperty); set => SetValue(IsRunningProperty, value); }
    public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    public AnimationType AnimationType { get => (AnimationType)GetValue(AnimationTypeProperty); set => SetValue(AnimationTypeProperty, value); }
    public Color IndicatorColor { get => (Color)GetValue(IndicatorColorProperty); set => SetValue(IndicatorColorProperty, value); }
    public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }

    private static void Update(BindableObject bindable, object oldValue, object newValue)
    {
        var b = (SfBusyIndicator)bindable;
        if (b.spinner == null) return;
        b.spinner.IsRunning = b.spinner.IsVisible = b.IsRunning;
        b.title.Text = b.Title;
        b.title.IsVisible = b.IsRunning && !string.IsNullOrEmpty(b.Title);
    }
}
