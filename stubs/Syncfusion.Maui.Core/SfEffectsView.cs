// Stand-in for Syncfusion.Maui.Core.SfEffectsView: wraps content and runs LongPressedCommand on a long press.
using System.Windows.Input;

namespace Syncfusion.Maui.Core;

public enum SfEffects { None, Highlight, Ripple, Scale, Selection, Rotation }

public class SfEffectsView : ContentView
{
    /// <summary>
    /// This stub attaches no gesture and draws no effect, so the command runs only through
    /// RaiseLongPressed, while Syncfusion's SfEffectsView detects the press itself.
    /// </summary>
    public static readonly BindableProperty LongPressEffectsProperty = BindableProperty.Create(nameof(LongPressEffects), typeof(SfEffects), typeof(SfEffectsView), SfEffects.None);
    public static readonly BindableProperty LongPressedCommandProperty = BindableProperty.Create(nameof(LongPressedCommand), typeof(ICommand), typeof(SfEffectsView), null);
    public static readonly BindableProperty LongPressedCommandParameterProperty = BindableProperty.Create(nameof(LongPressedCommandParameter), typeof(object), typeof(SfEffectsView), null);

    public SfEffects LongPressEffects { get => (SfEffects)GetValue(LongPressEffectsProperty); set => SetValue(LongPressEffectsProperty, value); }
    public ICommand LongPressedCommand { get => (ICommand)GetValue(LongPressedCommandProperty); set => SetValue(LongPressedCommandProperty, value); }
    public object LongPressedCommandParameter { get => GetValue(LongPressedCommandParameterProperty); set => SetValue(LongPressedCommandParameterProperty, value); }

    /// <summary>The user holds a finger on the view (the Device's long press).</summary>
    public void RaiseLongPressed()
    {
        if (LongPressedCommand?.CanExecute(LongPressedCommandParameter) == true)
            LongPressedCommand.Execute(LongPressedCommandParameter);
    }
}
