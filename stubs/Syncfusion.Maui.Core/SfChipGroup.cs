// Stand-in for Syncfusion.Maui.Core.SfChipGroup and SfChip: chips as tappable labels; Filter chips toggle, Choice chips select one.
using System.Collections.ObjectModel;
using Syncfusion.Maui.Core.Chips;
using SelectionChangedEventArgs = Syncfusion.Maui.Core.Chips.SelectionChangedEventArgs;

namespace Syncfusion.Maui.Core
{
    [ContentProperty(nameof(Items))]
    public class SfChipGroup : ContentView
    {
        public static readonly BindableProperty ChipTypeProperty = BindableProperty.Create(nameof(ChipType), typeof(SfChipsType), typeof(SfChipGroup), SfChipsType.Input);
        /// <summary>
        /// SelectionIndicatorColor, ChipBackground and ChipTextColor are stored but never applied
        /// to any chip in this stub, while Syncfusion's SfChipGroup paints its chips with them.
        /// </summary>
        public static readonly BindableProperty SelectionIndicatorColorProperty = BindableProperty.Create(nameof(SelectionIndicatorColor), typeof(Color), typeof(SfChipGroup), null);
        public static readonly BindableProperty ChipBackgroundProperty = BindableProperty.Create(nameof(ChipBackground), typeof(Color), typeof(SfChipGroup), null);
        public static readonly BindableProperty ChipTextColorProperty = BindableProperty.Create(nameof(ChipTextColor), typeof(Color), typeof(SfChipGroup), null);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfChipGroup), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => { if (n == null) ((SfChipGroup)b).ClearSelection(); });

        private readonly FlexLayout panel = new() { Wrap = Microsoft.Maui.Layouts.FlexWrap.Wrap };

        public SfChipGroup()
        {
            Content = panel;
            Items.CollectionChanged += (s, e) =>
            {
                panel.Children.Clear();
                foreach (var chip in Items) { chip.Group = this; panel.Children.Add(chip); }
            };
        }

        public ObservableCollection<SfChip> Items { get; } = new();
        public SfChipsType ChipType { get => (SfChipsType)GetValue(ChipTypeProperty); set => SetValue(ChipTypeProperty, value); }
        public Color SelectionIndicatorColor { get => (Color)GetValue(SelectionIndicatorColorProperty); set => SetValue(SelectionIndicatorColorProperty, value); }
        public Color ChipBackground { get => (Color)GetValue(ChipBackgroundProperty); set => SetValue(ChipBackgroundProperty, value); }
        public Color ChipTextColor { get => (Color)GetValue(ChipTextColorProperty); set => SetValue(ChipTextColorProperty, value); }
        /// <summary>The selected chip (Choice) or the list of selected chips (Filter); null clears the selection.</summary>
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        /// <summary>
        /// Taps on Input and Action chips do nothing in this stub, whereas in Syncfusion's
        /// SfChipGroup a tap on an Action chip runs the group's Command.
        /// </summary>
        internal void Toggle(SfChip chip)
        {
            if (ChipType == SfChipsType.Filter)
            {
                chip.IsSelected = !chip.IsSelected;
                SelectedItem = Items.Where(x => x.IsSelected).ToList();
                SelectionChanged?.Invoke(this, chip.IsSelected ? new() { AddedItem = chip } : new() { RemovedItem = chip });
            }
            else if (ChipType == SfChipsType.Choice && !chip.IsSelected)
            {
                var old = Items.FirstOrDefault(x => x.IsSelected);
                if (old != null) old.IsSelected = false;
                chip.IsSelected = true;
                SelectedItem = chip;
                SelectionChanged?.Invoke(this, new() { AddedItem = chip, RemovedItem = old });
            }
        }

        private void ClearSelection()
        {
            foreach (var chip in Items.Where(x => x.IsSelected).ToList())
            {
                chip.IsSelected = false;
                SelectionChanged?.Invoke(this, new() { RemovedItem = chip });
            }
        }
    }

    public class SfChip : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfChip), null, propertyChanged: (b, o, n) => ((SfChip)b).Update());
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SfChip), 14d);
        /// <summary>
        /// ShowSelectionIndicator is never read, so a selected chip always gets the check mark
        /// here, while in Syncfusion's SfChip setting it false hides the indicator.
        /// </summary>
        public static readonly BindableProperty ShowSelectionIndicatorProperty = BindableProperty.Create(nameof(ShowSelectionIndicator), typeof(bool), typeof(SfChip), true);

        private readonly Label label = new() { Margin = new Thickness(8, 4) };
        private bool isSelected;

        public SfChip()
        {
            label.SetBinding(Label.FontSizeProperty, new Binding(nameof(FontSize), source: this));
            Content = label;
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Group?.Toggle(this)) });
        }

        internal SfChipGroup Group { get; set; }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public bool ShowSelectionIndicator { get => (bool)GetValue(ShowSelectionIndicatorProperty); set => SetValue(ShowSelectionIndicatorProperty, value); }

        /// <summary>Selected chips show a check mark before their text.</summary>
        public bool IsSelected { get => isSelected; internal set { isSelected = value; Update(); } }

        private void Update() => label.Text = (IsSelected ? "✓" : "") + Text;
    }
}

namespace Syncfusion.Maui.Core.Chips
{
    public enum SfChipsType { Input, Choice, Filter, Action }

    public class SelectionChangedEventArgs : EventArgs
    {
        public object AddedItem { get; init; }
        public object RemovedItem { get; init; }
    }
}
