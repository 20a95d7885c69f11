using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using CommunityToolkit.Mvvm.Input;
using System.Windows.Input;

namespace Com.Ixnotec.SmartDialog.Student.Controls {
    /// <summary>
    /// Shows a tappable "x N" label until tapped, then swaps to a -/entry/+ editor; both frames
    /// share one Grid cell and only one is visible at a time.
    /// </summary>
    public class CustomStepper : Grid {
        public static readonly BindableProperty NumberProperty =
       BindableProperty.Create(
           nameof(Number),
           typeof(int),
           typeof(CustomStepper),
           1, BindingMode.TwoWay,
           propertyChanged: (BindableObject obj, object oldVal, object newVal) => {
               try {
                   // Every accepted change publishes the new quantity; Convert.ToInt16 throws
                   // above 32767, and the empty catch then drops the message silently.
                   AppService.GetService<IMessengerService>().Publish(new ChangeGoodsQtyMessage(Convert.ToInt16(newVal)));
               } catch { }
           },
           coerceValue: (BindableObject obj, object value) => {
               // Clamps into [Min, Max], so 0 becomes 1 and 12000 becomes 9999 with the defaults;
               // any failure, such as a value that won't convert, falls back to 1.
               try {
                   int valueInt = Convert.ToInt32(value);
                   // Min and Max are plain properties, so changing them does not re-clamp a value
                   // that is already stored.
                   return Math.Min((obj as CustomStepper).Max, Math.Max(valueInt, (obj as CustomStepper).Min));
               } catch { }
               return 1;
           }
       );

        public int Number {
            get { return (int)GetValue(NumberProperty); }
            set { SetValue(NumberProperty, value); }
        }

        /// <summary>
        /// Read only when Number is coerced, so set these before Number is bound or assigned.
        /// </summary>
        public int Max { get; set; } = 9999;
        public int Min { get; set; } = 1;

        private ICommand? changeNumCommand;
        private ICommand? reduceNumCommand;
        private ICommand? addNumCommand;
        private RichBorder frame;
        private RichBorder frame1;

        public CustomStepper() {
            frame = new RichBorder {
                CornerRadius = 5,
                Stroke = Colors.WhiteSmoke,
                MinimumWidthRequest = 40,
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            var stackLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            stackLayout.HorizontalOptions = LayoutOptions.Center;
            stackLayout.VerticalOptions = LayoutOptions.Center;
            var x = new Label {
                Text = "x",
                FontSize = 18
            };
            x.VerticalOptions = LayoutOptions.Center;
            x.HorizontalOptions = LayoutOptions.Center;
            var label_quantity = new Label { FontSize = 18 };
            label_quantity.HorizontalOptions = LayoutOptions.Center;
            label_quantity.VerticalOptions = LayoutOptions.Center;
            // The binding source is this control itself, so the label follows Number whatever the
            // BindingContext is.
            label_quantity.SetBinding(Label.TextProperty, new Binding(nameof(Number), BindingMode.Default, null, null, null, this));
            stackLayout.Children.Add(x);
            stackLayout.Children.Add(label_quantity);
            frame.Content = stackLayout;
            frame.GestureRecognizers.Add(new TapGestureRecognizer() { Command = ChangeNumCommand });

            frame1 = new RichBorder {
                CornerRadius = 5,
                Stroke = Colors.WhiteSmoke,
                WidthRequest = 90,
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            var stackLayout2 = new StackLayout { Orientation = StackOrientation.Horizontal };
            stackLayout2.HorizontalOptions = LayoutOptions.Center;
            stackLayout2.VerticalOptions = LayoutOptions.Center;
            var value = new Entry();
            value.FontSize = 17;
            value.WidthRequest = 40;
            value.HorizontalTextAlignment = TextAlignment.Center;
            value.VerticalTextAlignment = TextAlignment.End;
            value.HorizontalOptions = LayoutOptions.Center;
            value.VerticalOptions = LayoutOptions.End;
            // The entry's text goes back into Number through the two-way binding; text that won't
            // convert ends up as 1 after coercion.
            value.SetBinding(Entry.TextProperty, new Binding(nameof(Number), BindingMode.Default, null, null, null, this));


            var reduce = new Label {
                Text = "-",
                FontSize = 16,
                TextColor = Colors.White,
                BackgroundColor = Colors.LightGray,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
                WidthRequest = 17,
                HeightRequest = 20
            };
            reduce.GestureRecognizers.Add(new TapGestureRecognizer() { Command = ReduceNumCommand });
            var add = new Label {
                Text = "+",
                FontSize = 16,
                TextColor = Colors.White,
                BackgroundColor = Colors.LightGray,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                WidthRequest = 17,
                HeightRequest = 20,
                HorizontalTextAlignment = TextAlignment.Center
            };
            add.GestureRecognizers.Add(new TapGestureRecognizer() { Command = AddNumCommand });
            stackLayout2.Children.Add(reduce);
            stackLayout2.Children.Add(value);
            stackLayout2.Children.Add(add);
            frame1.Content = stackLayout2;

            // The editor starts hidden and is shown only by a tap on the summary frame; nothing
            // here hides it again.
            frame1.IsVisible = false;

            Children.Add(frame);
            Children.Add(frame1);
        }


        //更改数量事件
        public ICommand ChangeNumCommand => changeNumCommand ??= new AsyncRelayCommand(async () => {
            frame.IsVisible = false;
            frame1.IsVisible = true;
            // Marks the bound goods item as selected when editing starts; any other context is
            // left alone.
            if (BindingContext is GoodsItem goodsItem) goodsItem.IsSelected = true;
        });
        //减少商品数量
        public ICommand ReduceNumCommand => reduceNumCommand ??= new AsyncRelayCommand(async () => {
            // Never steps below 1, even if Min is set to 0.
            if (Number > 1) Number -= 1;
        });

        //增加商品数量
        public ICommand AddNumCommand => addNumCommand ??= new AsyncRelayCommand(async () => {
            // Going past Max is clamped by coercion, so at 9999 the tap has no effect.
            Number += 1;
        });
    }
}
