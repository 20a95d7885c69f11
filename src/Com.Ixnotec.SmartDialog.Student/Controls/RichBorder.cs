/*
 * A Border with three extra bindable options. CornerRadius is applied to a RoundRectangle stroke
 * shape, HasShadow switches a fixed black shadow on and off, and AutoCornerRadius makes the
 * corners round to half the height at each size allocation. When AutoCornerRadius is on, layout
 * overwrites the corner radius on the shape, so the CornerRadius property value no longer matches
 * what is drawn.
 */
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace Com.Ixnotec.SmartDialog.Student.Controls {
    public class RichBorder : Border {
        /// <summary>
        /// No change callback; the setting takes effect at the next size allocation.
        /// </summary>
        public static readonly BindableProperty AutoCornerRadiusProperty =
        BindableProperty.Create(
            nameof(AutoCornerRadius),
            typeof(bool),
            typeof(RichBorder),
            false, BindingMode.OneWay);
        public static readonly BindableProperty HasShadowProperty =
        BindableProperty.Create(
            nameof(HasShadow),
            typeof(bool),
            typeof(RichBorder),
            false, BindingMode.OneWay,
            propertyChanged: (obj, oldVal, newVal) => {
                var richBorder = (RichBorder)obj;
                if ((bool)newVal) {
                    // A fixed dark shadow offset 2 units right and down; none of its values can be
                    // set from outside.
                    richBorder.Shadow = new Shadow() { Opacity = 0.9f, Brush = Brush.Black, Offset = new Point(2, 2), Radius = 1 };
                }
                else {
                    richBorder.Shadow = null;
                }
            });

        public static readonly BindableProperty CornerRadiusProperty =
        BindableProperty.Create(
            nameof(CornerRadius),
            typeof(CornerRadius),
            typeof(RichBorder),
            new CornerRadius(),
            BindingMode.OneWay,
            propertyChanged: (bindObj, oldValue, newValue) => {
                var borderView = (RichBorder)bindObj;
                // Any other stroke shape is replaced by a RoundRectangle so the radius can be
                // applied.
                var roundRectangle = borderView.StrokeShape as RoundRectangle;
                if (roundRectangle == null) {
                    roundRectangle = new RoundRectangle();
                    borderView.StrokeShape = roundRectangle;
                }
                roundRectangle.CornerRadius = (CornerRadius)newValue;
            });

        public bool AutoCornerRadius {
            get => (bool)GetValue(AutoCornerRadiusProperty);
            set => SetValue(AutoCornerRadiusProperty, value);
        }

        public bool HasShadow {
            get => (bool)GetValue(HasShadowProperty);
            set => SetValue(HasShadowProperty, value);
        }

        public CornerRadius CornerRadius {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        /// <summary>
        /// Runs after each size change, so the rounding follows the current height.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height) {
            base.OnSizeAllocated(width, height);
            if (AutoCornerRadius) {
                if (StrokeShape is not RoundRectangle roundRectangle) {
                    roundRectangle = new RoundRectangle();
                    StrokeShape = roundRectangle;
                }
                // Half the height gives a pill shape; for example, a height of 40 gives a radius
                // of 20.
                roundRectangle.CornerRadius = new CornerRadius(height / 2);
            }
        }
    }
}
