/*
 * A quantity control built as a grid holding two stacked bordered views: a read-only label showing
 * "x" and the number, and an edit row with a minus button, a numeric entry and a plus button.
 * Tapping the label runs ChangeNumCommand, which hides the label, shows the edit row and raises
 * GotEditFocus. RemoveEditFocus switches back. Number is a two-way bindable property that coercion
 * clamps into [Min, Max], and each change tries to publish a ChangeGoodsQtyMessage through the
 * messenger service. The commands are created on first read and cached; the constructor reads
 * them, so the buttons and the tap use the same instances the public properties return.
 */
using System.Windows.Input;
using CommunityToolkit.Maui.Core.Platform;
using CommunityToolkit.Mvvm.Input;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;

namespace Com.Ixnotec.SmartDialog.Student.Controls;

public class CustomStepper : Grid
{
    /// <summary>
    /// Defaults to 1; the two-way mode lets a bound goods quantity follow edits made here.
    /// </summary>
    public static readonly BindableProperty NumberProperty = BindableProperty.Create(nameof(Number), typeof(int),
        typeof(CustomStepper), 1, BindingMode.TwoWay,
        propertyChanged: (obj, oldVal, newVal) =>
        {
            // Any exception from resolving the service or publishing is swallowed, so the new
            // value still stands.
            try
            {
                AppService.GetService<IMessengerService>().Publish(new ChangeGoodsQtyMessage(Convert.ToInt16(newVal)));
            }
            catch
            {
            }
        },
        coerceValue: (obj, value) =>
        {
            try
            {
                // Example with Min 1 and Max 9999: 0 becomes Max(0, 1) = 1, then Min(9999, 1) = 1;
                // 12000 becomes Min(9999, 12000) = 9999.
                var val = Convert.ToInt32(value);
                var stepper = obj as CustomStepper;

                return Math.Min(stepper.Max, Math.Max(val, stepper.Min));
            }
            catch
            {
            }

            // Reached when the value cannot be converted or obj is not a CustomStepper (the null
            // access throws inside the try).
            return 1;
        });

    /// <summary>
    /// Shares the grid cell with readOnlyFrame; the command and RemoveEditFocus keep exactly one of
    /// the two visible.
    /// </summary>
    private readonly RichBorder editFrame;
    private readonly RichBorder readOnlyFrame;
    private Entry editBox;
    private ICommand addNumCommand;
    private ICommand changeNumCommand;
    private ICommand reduceNumCommand;

    public CustomStepper()
    {
        var numberSpan = new Span();
        // Binds to this control rather than to BindingContext, so the label tracks Number even
        // though the item is the binding context.
        numberSpan.SetBinding(Span.TextProperty, new Binding(nameof(Number), source: this));

        readOnlyFrame = new RichBorder
        {
            CornerRadius = 5,
            Stroke = Colors.WhiteSmoke,
            StrokeThickness = 1,
            MinimumWidthRequest = 40,
            HeightRequest = 45,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Content = new Label
            {
                FontSize = 18,
                TextColor = Application.Current.Resources.MergedDictionaries.First()["Gray500"] as Color,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        new Span
                        {
                            Text = "x"
                        },
                        numberSpan
                    }
                }
            }
        };
        // Reading ChangeNumCommand here creates and caches the command before any tap.
        readOnlyFrame.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = ChangeNumCommand
        });

        editFrame = new RichBorder
        {
            CornerRadius = 3,
            Stroke = Colors.WhiteSmoke,
            StrokeThickness = 1,
            MinimumWidthRequest = 65,
            HeightRequest = 45,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };

        editBox = new Entry
        {
            FontSize = 16,
            TextColor = Application.Current.Resources.MergedDictionaries.First()["Gray500"] as Color,
            MinimumWidthRequest = 40,
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Keyboard = Keyboard.Numeric,
            ReturnType = ReturnType.Done
        };

        // Completed only hides the keyboard; the control stays in edit mode until RemoveEditFocus
        // is called.
        editBox.Completed += EditBox_Completed;
        // Entry.Text binds two-way by default, so typed digits flow back into Number, where
        // coercion clamps them.
        editBox.SetBinding(Entry.TextProperty, new Binding(nameof(Number), source: this));

        var reduceButton = new Button
        {
            Text = "-",
            FontSize = 15,
            TextColor = Colors.White,
            WidthRequest = 17,
            HeightRequest = 20,
            CornerRadius = 2,
            Padding = 0,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
            BackgroundColor = Application.Current.Resources.MergedDictionaries.First()["Gray300"] as Color,
            Command = ReduceNumCommand
        };

        var addButton = new Button
        {
            Text = "+",
            FontSize = 15,
            TextColor = Colors.White,
            WidthRequest = 17,
            HeightRequest = 20,
            CornerRadius = 2,
            Padding = 0,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
            BackgroundColor = Application.Current.Resources.MergedDictionaries.First()["Gray300"] as Color,
            Command = AddNumCommand
        };

        var editGrid = new Grid
        {
            Padding = 0,
            ColumnSpacing = 1,
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto }
            }
        };
        editGrid.Add(reduceButton, 0, 0);
        editGrid.Add(editBox, 1, 0);
        editGrid.Add(addButton, 2, 0);
        editFrame.Content = editGrid;
        // The control starts in read-only mode.
        editFrame.IsVisible = false;

        Children.Add(readOnlyFrame);
        Children.Add(editFrame);
    }

    public int Number
    {
        get => (int)GetValue(NumberProperty);
        set => SetValue(NumberProperty, value);
    }

    /// <summary>
    /// Max and Min are plain properties, not bindable, so changing them does not re-coerce the
    /// current Number; only the next assignment is clamped.
    /// </summary>
    public int Max { get; set; } = 9999;
    public int Min { get; set; } = 1;


    public ICommand ChangeNumCommand
    {
        get
        {
            // Creates the command on the first read and then returns the same instance.
            return changeNumCommand ?? (changeNumCommand = new AsyncRelayCommand(async () =>
            {
                readOnlyFrame.IsVisible = false;
                editFrame.IsVisible = true;
                // The binding context is passed as the event argument.
                GotEditFocus?.Invoke(this, BindingContext);
                // Marks the bound goods item as selected when editing starts.
                if (BindingContext is GoodsItem goodsItem) goodsItem.IsSelected = true;
            }));
        }
    }

    public ICommand ReduceNumCommand
    {
        get
        {
            return reduceNumCommand ?? (reduceNumCommand = new AsyncRelayCommand(async () =>
            {
                HideKeyboard();
                // The guard stops at 1, and coercion then applies Min; with Min 3, Number 3 drops
                // to 2 and is coerced back to 3.
                if (Number > 1) Number -= 1;
            }));
        }
    }

    public ICommand AddNumCommand
    {
        get
        {
            return addNumCommand ?? (addNumCommand = new AsyncRelayCommand(async () =>
            {
                HideKeyboard();
                // At Max the sum is coerced back, e.g. 9999 + 1 becomes 9999, so the value does
                // not change and no message is published.
                Number += 1;
            }));
        }
    }

    private void EditBox_Completed(object sender, EventArgs e)
    {
        if (sender is not Entry control) return;
        // Not awaited; the handler returns before the keyboard has closed.
        control.HideKeyboardAsync(CancellationToken.None);
    }


    public event EventHandler<object> GotEditFocus;

    /// <summary>
    /// The only shown path back from edit mode to the read-only label.
    /// </summary>
    public void RemoveEditFocus()
    {
        HideKeyboard();
        readOnlyFrame.IsVisible = true;
        editFrame.IsVisible = false;
    }

    private void HideKeyboard()
    {
        // Acts only while the entry has focus and its soft keyboard is showing; the hide call is
        // not awaited.
        if (editBox.IsFocused && editBox.IsSoftKeyboardShowing()) editBox.HideKeyboardAsync(CancellationToken.None);
    }
}
