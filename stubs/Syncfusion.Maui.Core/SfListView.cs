// Stand-in for Syncfusion.Maui.ListView.SfListView: builds its group headers and items from the templates as real
// child views in a stack, rebuilt when the source, a template, the data source or a group's expand state changes.
using System.Collections;
using System.Collections.Specialized;
using Syncfusion.Maui.DataSource.Extensions;
using DataSourceType = Syncfusion.Maui.DataSource.DataSource;

namespace Syncfusion.Maui.ListView;

public enum Orientation { Vertical, Horizontal }
public enum AutoFitMode { None, Height, DynamicHeight }
public enum ListViewSelectionMode { None, Single, SingleDeselect, Multiple }
public enum ItemType { Record, GroupHeader }

public class ItemTappedEventArgs : EventArgs
{
    /// <summary>The tapped item, or the group for a group header.</summary>
    public object DataItem { get; init; }
    public object Item => DataItem;
    /// <summary>The group the item is in (a GroupResult, or the source's own group when IsGrouped).</summary>
    public object Group { get; init; }
    public ItemType ItemType { get; init; }
    /// <summary>Set true to stop the list's own reaction (expand/collapse, selection).</summary>
    public bool Handled { get; set; }
}

public class SfListView : ContentView
{
    public static readonly BindableProperty ItemsSourceProperty = Create(nameof(ItemsSource), typeof(IEnumerable), null, OnItemsSourceChanged);
    public static readonly BindableProperty ItemTemplateProperty = Create(nameof(ItemTemplate), typeof(DataTemplate), null, Rebuild);
    public static readonly BindableProperty GroupHeaderTemplateProperty = Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), null, Rebuild);
    public static readonly BindableProperty IsGroupedProperty = Create(nameof(IsGrouped), typeof(bool), false, Rebuild);
    /// <summary>
    /// IsStickyGroupHeader is never read here, while in Syncfusion's SfListView it keeps the
    /// current group header pinned at the top during scrolling.
    /// </summary>
    public static readonly BindableProperty IsStickyGroupHeaderProperty = Create(nameof(IsStickyGroupHeader), typeof(bool), false, null);
    public static readonly BindableProperty AllowGroupExpandCollapseProperty = Create(nameof(AllowGroupExpandCollapse), typeof(bool), false, null);
    public static readonly BindableProperty SelectionModeProperty = Create(nameof(SelectionMode), typeof(ListViewSelectionMode), ListViewSelectionMode.Single, null);
    public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfListView), null, BindingMode.TwoWay);
    public static readonly BindableProperty ItemSizeProperty = Create(nameof(ItemSize), typeof(double), -1d, Rebuild);
    public static readonly BindableProperty AutoFitModeProperty = Create(nameof(AutoFitMode), typeof(AutoFitMode), AutoFitMode.None, Rebuild);
    public static readonly BindableProperty OrientationProperty = Create(nameof(Orientation), typeof(Orientation), Orientation.Vertical,
        (b, o, n) => ((SfListView)b).panel.Orientation = (Orientation)n == Orientation.Horizontal ? StackOrientation.Horizontal : StackOrientation.Vertical);

    private static BindableProperty Create(string name, Type type, object defaultValue, BindableProperty.BindingPropertyChangedDelegate changed) =>
        BindableProperty.Create(name, type, typeof(SfListView), defaultValue, propertyChanged: changed);

    /// <summary>
    /// The stack sits in no ScrollView and every item gets its own view, so this stub neither
    /// scrolls nor recycles views as Syncfusion's SfListView does.
    /// </summary>
    private readonly StackLayout panel = new();
    private DataSourceType dataSource;
    private List<Section> sections = new();

    /// <summary>A group header (Group null when the list is not grouped) and the items shown under it.</summary>
    private sealed record Section(object Group, List<object> Items);

    public SfListView()
    {
        DataSource = new DataSourceType();
        Content = panel;
    }

    public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    /// <summary>A DataTemplate or a DataTemplateSelector.</summary>
    public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
    public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
    /// <summary>True: each ItemsSource element is itself a group (an IEnumerable of items, expanded per its IsExpanded property if it has one).</summary>
    public bool IsGrouped { get => (bool)GetValue(IsGroupedProperty); set => SetValue(IsGroupedProperty, value); }
    public bool IsStickyGroupHeader { get => (bool)GetValue(IsStickyGroupHeaderProperty); set => SetValue(IsStickyGroupHeaderProperty, value); }
    public bool AllowGroupExpandCollapse { get => (bool)GetValue(AllowGroupExpandCollapseProperty); set => SetValue(AllowGroupExpandCollapseProperty, value); }
    public ListViewSelectionMode SelectionMode { get => (ListViewSelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
    public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
    /// <summary>Height (vertical) or width (horizontal) of each item when AutoFitMode is None.</summary>
    public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }
    public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }
    public Orientation Orientation { get => (Orientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }

    public DataSourceType DataSource
    {
        get => dataSource;
        set
        {
            if (dataSource != null) dataSource.Changed -= RefreshView;
            dataSource = value;
            dataSource.Changed += RefreshView;
            RefreshView();
        }
    }

    public event EventHandler<ItemTappedEventArgs> ItemTapped;

    /// <summary>Rebuilds the shown views from the source.</summary>
    public void RefreshView()
    {
        sections = MakeSections();
        panel.Children.Clear();
        foreach (var section in sections)
        {
            if (section.Group != null)
            {
                panel.Children.Add(MakeView(GroupHeaderTemplate, section.Group, false));
                if (!IsExpanded(section.Group)) continue;
            }
            foreach (var item in section.Items)
                panel.Children.Add(MakeView(ItemTemplate, item, true));
        }
    }

    public void ExpandGroup(object group) => SetExpanded(group, true);
    public void CollapseGroup(object group) => SetExpanded(group, false);
    public void ExpandAll() => sections.Where(s => s.Group != null).ToList().ForEach(s => SetExpanded(s.Group, true));
    public void CollapseAll() => sections.Where(s => s.Group != null).ToList().ForEach(s => SetExpanded(s.Group, false));

    /// <summary>A tap on an item or a group header: raises ItemTapped, then toggles the group or selects the item.</summary>
    public void RaiseItemTapped(object item)
    {
        var header = sections.FirstOrDefault(s => s.Group != null && Equals(s.Group, item));
        var args = new ItemTappedEventArgs
        {
            DataItem = item,
            ItemType = header != null ? ItemType.GroupHeader : ItemType.Record,
            Group = header?.Group ?? sections.FirstOrDefault(s => s.Items.Contains(item))?.Group,
        };
        ItemTapped?.Invoke(this, args);
        if (args.Handled) return;
        if (header != null)
        {
            if (AllowGroupExpandCollapse) SetExpanded(item, !IsExpanded(item));
        }
        else if (SelectionMode != ListViewSelectionMode.None)
        {
            // Multiple mode acts like Single here and keeps only one SelectedItem, whereas
            // Syncfusion's SfListView adds each tapped item to its SelectedItems collection.
            SelectedItem = SelectionMode == ListViewSelectionMode.SingleDeselect && Equals(SelectedItem, item) ? null : item;
        }
    }

    private List<Section> MakeSections()
    {
        var source = ItemsSource;
        if (IsGrouped)
            return (source?.Cast<object>() ?? Enumerable.Empty<object>())
                .Select(g => new Section(g, dataSource.Apply(g as IEnumerable).ToList())).ToList();
        var items = dataSource.Apply(source);
        if (dataSource.GroupDescriptors.Count > 0)
            return dataSource.Group(items).Select(g => new Section(g, g.Items)).ToList();
        return new List<Section> { new(null, items.ToList()) };
    }

    private View MakeView(DataTemplate template, object context, bool isItem)
    {
        if (template is DataTemplateSelector selector) template = selector.SelectTemplate(context, this);
        var content = template?.CreateContent();
        var view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = context?.ToString() };
        view.BindingContext = context;
        if (isItem && ItemSize > 0 && AutoFitMode == AutoFitMode.None)
        {
            if (Orientation == Orientation.Horizontal) view.WidthRequest = ItemSize; else view.HeightRequest = ItemSize;
        }
        view.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => RaiseItemTapped(context)) });
        return view;
    }

    private static bool IsExpanded(object group) => group switch
    {
        GroupResult result => result.IsExpand,
        _ => group.GetType().GetProperty("IsExpanded")?.GetValue(group) as bool? ?? true,
    };

    private void SetExpanded(object group, bool expanded)
    {
        if (group is GroupResult result) result.IsExpand = expanded;
        else group.GetType().GetProperty("IsExpanded")?.SetValue(group, expanded);
        RefreshView();
    }

    private static void Rebuild(BindableObject bindable, object oldValue, object newValue) => ((SfListView)bindable).RefreshView();

    private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var list = (SfListView)bindable;
        if (oldValue is INotifyCollectionChanged oldCollection) oldCollection.CollectionChanged -= list.OnCollectionChanged;
        if (newValue is INotifyCollectionChanged newCollection) newCollection.CollectionChanged += list.OnCollectionChanged;
        list.RefreshView();
    }

    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => RefreshView();
}
