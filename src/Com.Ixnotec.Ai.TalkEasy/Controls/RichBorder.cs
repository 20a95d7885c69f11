/*
 * Extends Border with three bindable options: a fixed drop shadow toggled by HasShadow, a
 * CornerRadius applied through a RoundRectangle stroke shape, and AutoCornerRadius, which sets the
 * corner radius to half the height on each size allocation. Both radius paths replace a
 * StrokeShape that is not a RoundRectangle with a new one. The automatic radius overwrites any
 * CornerRadius value whenever layout runs.
 */
using Microsoft.Maui.Controls.Shapes;

namespace Com.Ixnotec.Ai.TalkEasy.Controls;

public class RichBorder : Border
{
    public bool AutoCornerRadius
    {
        get => (bool)GetValue(AutoCornerRadiusProperty);
        set => SetValue(AutoCornerRadiusProperty, value);
    }

    public bool HasShadow
    {
        get => (bool)GetValue(HasShadowProperty);
        set => SetValue(HasShadowProperty, value);
    }

    public CornerRadius CornerRadius
    {
        get => (CornerRadius)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }

    /// <summary>
    /// This property has no change callback, so turning it on takes effect at the next size
    /// allocation.
    /// </summary>
    public static readonly BindableProperty AutoCornerRadiusProperty
        = BindableProperty.Create(nameof(AutoCornerRadius), typeof(bool), typeof(RichBorder), false);

    public static readonly BindableProperty HasShadowProperty
        = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(RichBorder), false, propertyChanged: (obj, oldVal, newVal) =>
        {
            var border = (RichBorder)obj;
            if ((bool)newVal)
            {
                // Turning the flag on builds a new black shadow offset by 2,2; turning it off
                // removes any shadow, including one set directly.
                border.Shadow = new Shadow
                {
                    Opacity = 0.8f,
                    Brush = Brush.Black,
                    Offset = new Microsoft.Maui.Graphics.Point(2, 2),
                    Radius = 1.0f
                };
            }
            else
            {
                border.Shadow = null;
            }
        });

    public static readonly BindableProperty CornerRadiusProperty
        = BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(RichBorder), propertyChanged: (obj, oldVal, newVal) =>
        {
            var border = (RichBorder)obj;
            var round = border.StrokeShape as RoundRectangle;
            if (round == null)
            {
                round = new RoundRectangle();
                border.StrokeShape = round;
            }

            round.CornerRadius = (CornerRadius)newVal;
        });

    public RichBorder()
    {

    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        if (AutoCornerRadius)
        {
            var round = StrokeShape as RoundRectangle;
            if (round == null)
            {
                round = new RoundRectangle();
                StrokeShape = round;
            }

            // A height of 40 gives a radius of 20, so the ends form half circles.
            round.CornerRadius = height / 2.0d;
        }
    }
}
