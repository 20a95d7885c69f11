// Stand-in for Syncfusion.Maui.Sliders.SfSlider: shows its value and, with ShowLabels, a label per interval
// (text from LabelCreated); tapping a label moves the thumb there, which the user does (ValueChanged).
using System.Globalization;

namespace Syncfusion.Maui.Sliders;

public class SliderLabelStyle
{
    public FontAttributes ActiveFontAttributes { get; set; }
    public FontAttributes InactiveFontAttributes { get; set; }
}

public class SliderLabelCreatedEventArgs : EventArgs
{
    public string Text { get; set; }
    public SliderLabelStyle Style { get; } = new();
}

public class SliderValueChangedEventArgs : EventArgs
{
    public double OldValue { get; init; }
    public double NewValue { get; init; }
}

public class SfSlider : ContentView
{
    public static readonly BindableProperty MinimumProperty = Create(nameof(Minimum), 0d);
    public static readonly BindableProperty MaximumProperty = Create(nameof(Maximum), 1d);
    public static readonly BindableProperty IntervalProperty = Create(nameof(Interval), 0d);
    public static readonly BindableProperty StepSizeProperty = Create(nameof(StepSize), 0d);
    public static readonly BindableProperty ShowLabelsProperty = BindableProperty.Create(nameof(ShowLabels), typeof(bool), typeof(SfSlider), false, propertyChanged: Rebuild);
    /// <summary>
    /// ShowTicks has no effect in this stub, which draws no tick marks; Syncfusion's slider draws
    /// ticks when it is true.
    /// </summary>
    public static readonly BindableProperty ShowTicksProperty = BindableProperty.Create(nameof(ShowTicks), typeof(bool), typeof(SfSlider), false);
    public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(SfSlider), 0d, BindingMode.TwoWay,
        coerceValue: (b, v) => ((SfSlider)b).Coerce((double)v), propertyChanged: Rebuild);

    private static BindableProperty Create(string name, double defaultValue) =>
        BindableProperty.Create(name, typeof(double), typeof(SfSlider), defaultValue, propertyChanged: Rebuild);

    private readonly HorizontalStackLayout panel = new() { Spacing = 8 };
    private EventHandler<SliderLabelCreatedEventArgs> labelCreated;

    public SfSlider()
    {
        Content = panel;
        Build();
    }

    public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
    public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
    public double Interval { get => (double)GetValue(IntervalProperty); set => SetValue(IntervalProperty, value); }
    public double StepSize { get => (double)GetValue(StepSizeProperty); set => SetValue(StepSizeProperty, value); }
    public bool ShowLabels { get => (bool)GetValue(ShowLabelsProperty); set => SetValue(ShowLabelsProperty, value); }
    public bool ShowTicks { get => (bool)GetValue(ShowTicksProperty); set => SetValue(ShowTicksProperty, value); }
    public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

    /// <summary>Raised when the user moves the thumb, not when Value is set from code or a binding.</summary>
    public event EventHandler<SliderValueChangedEventArgs> ValueChanged;

    /// <summary>Raised for each label as it is made; the labels are made again when a handler is added.</summary>
    public event EventHandler<SliderLabelCreatedEventArgs> LabelCreated
    {
        add { labelCreated += value; Build(); }
        remove { labelCreated -= value; Build(); }
    }

    private double Coerce(double value)
    {
        value = Math.Clamp(value, Math.Min(Minimum, Maximum), Math.Max(Minimum, Maximum));
        return StepSize > 0 ? Minimum + Math.Round((value - Minimum) / StepSize) * StepSize : value;
    }

    private void Build()
    {
        panel.Children.Clear();
        panel.Children.Add(new Label { Text = Value.ToString("0.##", CultureInfo.InvariantCulture) });
        if (!ShowLabels || Interval <= 0) return;
        for (var v = Minimum; v <= Maximum + Interval / 1000; v += Interval)
        {
            var tick = v;
            var args = new SliderLabelCreatedEventArgs { Text = tick.ToString(CultureInfo.InvariantCulture) };
            labelCreated?.Invoke(this, args);
            var active = Math.Abs(tick - Value) < Interval / 1000;
            var label = new Label { Text = args.Text, FontAttributes = active ? args.Style.ActiveFontAttributes : args.Style.InactiveFontAttributes };
            label.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => MoveTo(tick)) });
            panel.Children.Add(label);
        }
    }

    private static void Rebuild(BindableObject bindable, object oldValue, object newValue) => ((SfSlider)bindable).Build();

    /// <summary>The user drags the thumb to a value.</summary>
    public void MoveTo(double value)
    {
        var old = Value;
        Value = value;
        if (Value != old) ValueChanged?.Invoke(this, new SliderValueChangedEventArgs { OldValue = old, NewValue = Value });
    }
}
