/*
 * Builds a toggle switch from a Grid that stacks a BoxView track under a Button knob. A change to
 * IsToggled recolors the track and the knob's text, slides the knob to one end, and then raises
 * ToggledChanged. Clicking the knob flips IsToggled while the control is enabled. ArrangeOverride
 * makes the knob two-thirds of the control's width and moves it to the right end when the switch
 * is on. A change to OnColor or OffColor is stored but is only shown while the switch is in the
 * matching state.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Com.Ixnotec.Ai.TalkEasy.Controls
{
    /// <summary>
    /// 自定义switch controls
    /// </summary>
    public class SwitchButton : ContentView
    {
        #region 属性

        /// <summary>
        /// The sliding knob. Its TranslationX is its position along the track, and its text color
        /// follows the current state color.
        /// </summary>
        private readonly Button button;

        /// <summary>
        /// The track behind the knob, filled with OnColor or OffColor depending on the state.
        /// </summary>
        private readonly BoxView backgroundView;

        /// <summary>
        /// Single-cell grid holding both views. The order they are added in puts the track
        /// underneath the knob.
        /// </summary>
        private readonly Grid contentView;

        //是否选中
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(
                                   nameof(IsToggled),
                                   typeof(bool),
                                   typeof(SwitchButton),
                                   false,
                                   propertyChanged: (obj, oldVal, newVal) =>
                                   {
                                       // Runs when IsToggled takes a new value. The state method
                                       // is async void and is not awaited, so ToggledChanged
                                       // handlers may run while the knob is still sliding.
                                       if ((bool)newVal)
                                       {
                                           ((SwitchButton)obj).SetOnState();
                                       }
                                       else
                                       {
                                           ((SwitchButton)obj).SetOffState();
                                       }
                                       ((SwitchButton)obj).ToggledChanged?.Invoke(obj, (bool)newVal);
                                   });

        //选中时的颜色
        public static readonly BindableProperty OnColorProperty = BindableProperty.Create(
                                   nameof(OnColor),
                                   typeof(Color),
                                   typeof(SwitchButton),
                                   Color.FromRgb(255, 75, 6),
                                   propertyChanged: (obj, oldVal, newVal) =>
                                   {
                                       var control = (SwitchButton)obj;
                                       // A color for the state not currently shown is only stored.
                                       // It takes effect the next time SetOnState reads OnColor.
                                       if (control.IsToggled)
                                       {
                                           control.SetColor((Color)newVal);
                                       }
                                   });

        //未选中时的颜色
        public static readonly BindableProperty OffColorProperty = BindableProperty.Create(
                                   nameof(OffColor),
                                   typeof(Color),
                                   typeof(SwitchButton),
                                   Colors.Gray,
                                   propertyChanged: (obj, oldVal, newVal) =>
                                   {
                                       var control = (SwitchButton)obj;
                                       // As with OnColor, the new value only shows while the
                                       // switch is off. Otherwise SetOffState picks it up on the
                                       // next toggle.
                                       if (!control.IsToggled)
                                       {
                                           control.SetColor((Color)newVal);
                                       }
                                   });

        //显示文本
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
                                   nameof(Text),
                                   typeof(string),
                                   typeof(SwitchButton),
                                   string.Empty,
                                   propertyChanged: (obj, oldVal, newVal) =>
                                   {
                                       var control = (SwitchButton)obj;
                                       // A null value leaves the knob with null text.
                                       control.button.Text = newVal?.ToString();
                                   });

        //圆角
        public static readonly BindableProperty
                            CornerRadiusProperty = BindableProperty.Create(
                                   nameof(CornerRadius),
                                   typeof(int),
                                   typeof(SwitchButton),
                                   5,
                                   propertyChanged: (obj, oldVal, newVal) =>
                                   {
                                       // The knob sits 2 units inside the track because of its
                                       // Margin, so its radius is 2 smaller. A value of 5 gives a
                                       // track radius of 5 and a knob radius of 3, and any value
                                       // of 2 or less gives the knob square corners.
                                       var radius = System.Convert.ToInt32(newVal);
                                       var control = (SwitchButton)obj;
                                       control.backgroundView.CornerRadius = radius;
                                       control.button.CornerRadius = radius > 2 ? radius - 2 : 0;
                                   });

        //字体大小
        public static readonly BindableProperty
                            FontSizeProperty = BindableProperty.Create(
                                   nameof(FontSize),
                                   typeof(double),
                                   typeof(SwitchButton),
                                   0d,
                                   propertyChanged: (obj, oldVal, newVal) =>
                                   {
                                       // Copies the value straight to the knob's font size, with
                                       // no range check.
                                       var size = System.Convert.ToDouble(newVal);
                                       var control = (SwitchButton)obj;
                                       control.button.FontSize = size;
                                   });

        //块颜色
        public static readonly BindableProperty
                            BlockColorProperty = BindableProperty.Create(
                                   nameof(BlockColor),
                                   typeof(Color),
                                   typeof(SwitchButton),
                                   Colors.White,
                                   propertyChanged: (obj, oldVal, newVal) =>
                                   {
                                      ((SwitchButton)obj).button.Background = (Color)newVal;
                                   });

        //按钮切换动画
        public static readonly BindableProperty IsAnimationProperty = BindableProperty.Create(
                                   nameof(IsAnimation),
                                   typeof(bool),
                                   typeof(SwitchButton),
                                   true);

        /// <summary>
        /// 选中时的颜色
        /// </summary>
        public Color OnColor
        {
            get => (Color)GetValue(OnColorProperty);
            set => SetValue(OnColorProperty, value);
        }

        /// <summary>
        /// 未选中时的颜色
        /// </summary>
        public Color OffColor
        {
            get => (Color)GetValue(OffColorProperty);
            set => SetValue(OffColorProperty, value);
        }

        /// <summary>
        /// 块颜色
        /// </summary>
        public Color BlockColor
        {
            get => (Color)GetValue(BlockColorProperty);
            set => SetValue(BlockColorProperty, value);
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsToggled
        {
            get => (bool)GetValue(IsToggledProperty);
            set => SetValue(IsToggledProperty, value);
        }

        /// <summary>
        /// 显示文本
        /// </summary>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// 圆角大小
        /// </summary>
        public int CornerRadius
        {
            get => (int)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        /// <summary>
        /// 字体大小
        /// </summary>
        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        /// <summary>
        /// 按钮切换动画
        /// </summary>
        public bool IsAnimation
        {
            get => (bool)GetValue(IsAnimationProperty);
            set => SetValue(IsAnimationProperty, value);
        }

        /// <summary>
        /// Raised after each change of IsToggled, with the new state as the argument.
        /// </summary>
        public event System.EventHandler<bool> ToggledChanged;

        #endregion

        #region 构造函数

        /// <summary>
        /// No property-changed callback has run at this point, so every appearance value is read
        /// from its default and copied in by hand. The knob starts at translation 0 in the off
        /// colors, matching IsToggled's default of false.
        /// </summary>
        public SwitchButton()
        {
            button = new Button
            {
                BackgroundColor = BlockColor,
                CornerRadius = CornerRadius > 2 ? CornerRadius - 2 : 0,
                TextColor = OffColor,
                HorizontalOptions = LayoutOptions.Start,
                Padding = new Thickness(10, 0),
                Margin = 2
            };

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

            // Flipping IsToggled here goes through its property callback, which moves the knob and
            // raises ToggledChanged.
            button.Clicked += (s, e) =>
            {
                // While the control is disabled, clicks are ignored. Setting IsToggled from code
                // still works.
                if (this.IsEnabled)  //控件可用
                    IsToggled = !IsToggled;
            };

            contentView.Children.Add(backgroundView);
            contentView.Children.Add(button);

            Content = contentView;
        }

        #endregion

        #region 重写方法及属性设置

        protected override Size MeasureOverride(double widthConstraint, double heightConstraint)
        {
            return base.MeasureOverride(widthConstraint, heightConstraint);
        }

        protected override Size ArrangeOverride(Rect bounds)
        {
            var size = base.ArrangeOverride(bounds);
            // The knob takes two-thirds of the arranged width. For example, a width of 90 gives a
            // 60-wide knob and leaves 30 for it to travel.
            button.WidthRequest = size.Width / 3 * 2;
            // A switch turned on before its first layout had no widths yet, so the knob is put at
            // the right end here.
            if (IsToggled)
                button.TranslationX = size.Width - 4.5 - button.WidthRequest;
            // Returns the base size unchanged; only the knob's width and offset are adjusted.
            return size;
        }

        #endregion

        #region 方法

        /// <summary>
        /// Moves the knob to the right end in the on color. The animation is awaited only inside
        /// this method, never by its caller.
        /// </summary>
        private async void SetOnState()
        {
            SetColor(OnColor);

            // The offset keeps the knob 4.5 units from the right edge. With Width 90 and a knob 60
            // wide, x = 90 - 4.5 - 60 = 25.5. It uses the knob's actual Width, so it needs a
            // completed layout to give a correct value.
            double x = this.Width - 4.5 - button.Width;
            // IsAnimation is read at toggle time, so changing it affects only later toggles.
            // TranslateTo slides the knob over 50 milliseconds; otherwise the knob jumps straight
            // to x.
            if (IsAnimation)
                await button.TranslateTo(x, 0, 50);
            else
                button.TranslationX = x;
        }

        /// <summary>
        /// Returns the knob to translation 0, the left edge, in the off color. It uses the same
        /// 50-millisecond slide or jump as SetOnState.
        /// </summary>
        private async void SetOffState()
        {
            SetColor(OffColor);

            if (IsAnimation)
                await button.TranslateTo(0, 0, 50);
            else
                button.TranslationX = 0;
        }

        /// <summary>
        /// The knob's text and the track always share one color, so the label appears in the state
        /// color on the BlockColor knob.
        /// </summary>
        private void SetColor(Color color)
        {
            button.TextColor = color;
            backgroundView.Color = color;
        }

        #endregion
    }
}
