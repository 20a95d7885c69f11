/*
 * A toggle switch built from a Button that serves as the sliding thumb, over a BoxView that serves
 * as the track, both inside a Grid. Clicking the thumb while enabled flips IsToggled. The
 * IsToggled callback paints the track and the thumb's text with OnColor or OffColor, slides the
 * thumb right or back to the left, then raises ToggledChanged. The color properties repaint only
 * when they match the current state. ArrangeOverride sets the thumb to two thirds of the arranged
 * width and, when already on, places it at the right.
 */
using Microsoft.Maui.Controls;

namespace Com.Ixnotec.SmartDialog.Student.Controls
{
    public class SwitchButton : ContentView
    {
        private readonly Button button;
        private readonly BoxView backgroundView;
        private readonly Grid contentView;

        /// <summary>
        /// Runs for clicks and for outside sets or bindings alike, so ToggledChanged reports both.
        /// SetOnState and SetOffState are async void, so the event fires as soon as the slide
        /// starts, not when it ends.
        /// </summary>
        public static readonly BindableProperty IsToggledProperty =
           BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(SwitchButton), false, propertyChanged: (obj, oldVal, newVal) =>
           {
               var view = (SwitchButton)obj;
               if ((bool)newVal)
               {
                   view.SetOnState();
               }
               else
               {
                   view.SetOffState();
               }

               view.ToggledChanged?.Invoke(obj, (bool)newVal);
           });

        /// <summary>
        /// While the switch is off, a new OnColor is only stored; it is painted the next time
        /// SetOnState runs.
        /// </summary>
        public static readonly BindableProperty OnColorProperty =
              BindableProperty.Create(nameof(OnColor), typeof(Color), typeof(SwitchButton), Color.FromRgb(255, 75, 6), propertyChanged: (obj, oldVal, newVal) =>
              {
                  var view = (SwitchButton)obj;
                  if (view.IsToggled)
                  {
                      view.SetColor((Color)newVal);
                  }
              });


        /// <summary>
        /// Mirrors OnColor: while the switch is on, the new color waits until the next SetOffState.
        /// </summary>
        public static readonly BindableProperty OffColorProperty =
            BindableProperty.Create(nameof(OffColor), typeof(Color), typeof(SwitchButton), Colors.Gray, propertyChanged: (obj, oldVal, newVal) =>
            {
                var view = (SwitchButton)obj;
                if (!view.IsToggled)
                {
                    view.SetColor((Color)newVal);
                }
            });

        public static readonly BindableProperty TextProperty =
          BindableProperty.Create(nameof(Text), typeof(string), typeof(SwitchButton), string.Empty, propertyChanged: (obj, oldVal, newVal) =>
          {
              var view = (SwitchButton)obj;
              view.button.Text = newVal?.ToString();
          });

        /// <summary>
        /// The thumb sits inside a 2-unit margin, so its radius is 2 less than the track's. For
        /// example, 5 gives a track of 5 and a thumb of 3, and any value of 2 or less gives the
        /// thumb 0.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty =
           BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(SwitchButton), 5, propertyChanged: (obj, oldVal, newVal) =>
           {
               var view = (SwitchButton)obj;
               var cornerRadius = Convert.ToInt32(newVal);
               view.backgroundView.CornerRadius = cornerRadius;
               view.button.CornerRadius = cornerRadius > 2 ? cornerRadius - 2 : 0;
           });

        /// <summary>
        /// The callback runs only on change, so the 0.0 default is never pushed and the button
        /// keeps its own font size until FontSize is set.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty =
             BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SwitchButton), 0.0, propertyChanged: (obj, oldVal, newVal) =>
             {
                 var view = (SwitchButton)obj;
                 var fontSize = Convert.ToDouble(newVal);
                 view.button.FontSize = fontSize;
             });

        /// <summary>
        /// Sets the thumb's fill as Background, while the constructor sets BackgroundColor from the
        /// same default.
        /// </summary>
        public static readonly BindableProperty BlockColorProperty =
            BindableProperty.Create(nameof(BlockColor), typeof(Color), typeof(SwitchButton), Colors.White, propertyChanged: (obj, oldVal, newVal) =>
            {
                var view = (SwitchButton)obj;
                view.button.Background = (Color)newVal;
            });

        /// <summary>
        /// Has no callback; it is read at each state change, so a new value affects only the next
        /// slide.
        /// </summary>
        public static readonly BindableProperty IsAnimationProperty =
            BindableProperty.Create(nameof(IsAnimation), typeof(bool), typeof(SwitchButton), true);

        /// <summary>
        /// Properties still hold their defaults here, so the first look is a white thumb with gray
        /// text and track. Later values arrive through the property callbacks.
        /// </summary>
        public SwitchButton()
        {
            // HorizontalOptions.Start pins the thumb to the left, which is the off position; the
            // on position is reached only through TranslationX.
            button = new Button
            {
                BackgroundColor = BlockColor,
                CornerRadius = CornerRadius > 2 ? CornerRadius - 2 : 0,
                TextColor = OffColor,
                HorizontalOptions = LayoutOptions.Start,
                Padding = new Thickness(10, 0),
                Margin = 2
            };

            // The track is drawn by Color; the transparent background keeps the corners outside
            // CornerRadius from showing.
            backgroundView = new BoxView
            {
                BackgroundColor = Colors.Transparent,
                CornerRadius = CornerRadius,
                Color = OffColor
            };

            contentView = new Grid
            {
                BackgroundColor = Colors.Transparent
            };

            // Writes through IsToggledProperty, so colors, sliding and the event all go through
            // that callback; clicks on a disabled switch change nothing.
            button.Clicked += (s, e) =>
            {
                if (IsEnabled)
                {
                    IsToggled = !IsToggled;
                }
            };


            // The Grid draws later children on top, so the track has to be added before the thumb.
            contentView.Children.Add(backgroundView);
            contentView.Children.Add(button);

            Content = contentView;
        }

        /// <summary>
        /// The argument is the new IsToggled value, and the sender is this SwitchButton.
        /// </summary>
        public event EventHandler<bool> ToggledChanged;

        public Color OnColor
        {
            get => (Color)GetValue(OnColorProperty);
            set => SetValue(OnColorProperty, value);
        }

        public Color OffColor
        {
            get => (Color)GetValue(OffColorProperty);
            set => SetValue(OffColorProperty, value);
        }

        public Color BlockColor
        {
            get => (Color)GetValue(BlockColorProperty);
            set => SetValue(BlockColorProperty, value);
        }

        public bool IsToggled
        {
            get => (bool)GetValue(IsToggledProperty);
            set => SetValue(IsToggledProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public int CornerRadius
        {
            get => (int)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public bool IsAnimation
        {
            get => (bool)GetValue(IsAnimationProperty);
            set => SetValue(IsAnimationProperty, value);
        }

        protected override Size MeasureOverride(double widthConstraint, double heightConstraint)
        {
            var size = base.MeasureOverride(widthConstraint, heightConstraint);
            return size;
        }

        protected override Size ArrangeOverride(Rect bounds)
        {
            var result = base.ArrangeOverride(bounds);
            // Recomputed on every arrange, so the thumb follows size changes; an arranged width of
            // 90 gives a thumb width of 60.
            button.WidthRequest = result.Width / 3 * 2;
            // A switch turned on before its first layout had no widths yet: put the thumb on the
            // right now.
            if (IsToggled)
            {
                // Uses WidthRequest because the thumb width was only just requested and the button
                // has not been laid out at that width yet.
                button.TranslationX = result.Width - 4.5 - button.WidthRequest;
            }
            return result;
        }


        private async void SetOnState()
        {
            // Paints before moving, so the color changes at once while the slide plays.
            SetColor(OnColor);
            // Resting offset on the right: Width 90 and a 60-wide thumb give 25.5. Both widths
            // come from layout; before the first one ArrangeOverride sets the offset.
            var translateX = Width - 4.5 - button.Width;
            // The slide takes 50 ms when animated; otherwise the thumb jumps to the end position.
            if (IsAnimation)
            {
                await button.TranslateTo(translateX, 0, 50);
            }
            else
            {
                button.TranslationX = translateX;
            }
        }

        private async void SetOffState()
        {
            SetColor(OffColor);
            if (IsAnimation)
            {
                // Zero is the left edge set by HorizontalOptions.Start.
                await button.TranslateTo(0, 0, 50);
            }
            else
            {
                button.TranslationX = 0;
            }
        }

        /// <summary>
        /// The thumb's text and the track share one color, so the label always matches the track.
        /// </summary>
        private void SetColor(Color color)
        {
            button.TextColor = color;
            backgroundView.Color = color;
        }
    }
}
