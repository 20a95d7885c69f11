/*
 * Lets the user edit a book search (free text plus chip filters) held in the shared
 * BookListViewModel, and runs the view model's search command when the popup closes. On opening it
 * records the current search text and resets the modified flag. Chip selection changes and
 * clearing set that flag. On close, a search runs if the flag is set or the text differs from the
 * recorded value.
 */
using System.ComponentModel;
using Com.Ixnotec.Ai.TalkEasy.Controls;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using Microsoft.Maui.Devices;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Chips;
using Syncfusion.Maui.Popup;

namespace Com.Ixnotec.Ai.TalkEasy.Views;

public partial class SearchBooksPopup : SfPopup
{
    public static readonly BindableProperty HelpIsOpenProperty =
         BindableProperty.Create(nameof(HelpIsOpen), typeof(bool), typeof(SearchBooksPopup), default(bool), BindingMode.OneWay);

    /// <summary>
    /// Gets or sets the HelpIsOpen value.
    /// </summary>
    public bool HelpIsOpen
    {
        get => (bool)GetValue(HelpIsOpenProperty);
        set => SetValue(HelpIsOpenProperty, value);
    }
    private const double DefaultHeight = 46.0;
    /// <summary>
    /// Chip groups register here as they load, so all of their selections can be reset at once.
    /// </summary>
    private List<SfChipGroup> filterGroupList = new();
    private BookListViewModel bookListViewModel;
    private bool modified;
    private string defaultText = string.Empty;

    public SearchBooksPopup(BookListViewModel viewmodel)
    {
        InitializeComponent();
        WidthRequest = DeviceDisplay.Current.MainDisplayInfo.Width;
        HeightRequest = DefaultHeight;
        bookListViewModel = viewmodel;
        this.Closed += SearchBooksPopup_Closed;
        this.Opening += SearchBooksPopup_Opening;

    }

    private void SearchBooksPopup_Opening(object? sender, CancelEventArgs e)
    {
        defaultText = bookListViewModel.SearchText;
        modified = false;
        // If the filter list was emptied elsewhere, the chips are deselected so they match it.
        if (bookListViewModel.FilterList.Count == 0)
        {
           filterGroupList.ForEach(x => x.SelectedItem = null);
        }
    }

    private void SearchBooksPopup_Closed(object sender, EventArgs e)
    {

        // Example: opened with "cats", edited to "dogs", then closed with no chip change still
        // searches.
        if (modified|| defaultText != bookListViewModel.SearchText)
        {

            ExecuteSearch();
        }
    }
    private void DeleteContent_Tapped(object sender, EventArgs e)
    {
        ClearSearchItems();
    }
    private void SearchContentTapped(object sender, EventArgs e)
    {
        // Dismissing raises Closed, which decides whether a search runs.
        Dismiss();
    }
    private void sfChipGroup_SelectionChanged(object? sender, Syncfusion.Maui.Core.Chips.SelectionChangedEventArgs? e)
    {
       
        if (e.AddedItem is SfChip sfChip)
        {
            bookListViewModel.FilterList.Add(sfChip.Text);
            modified = true;
            // A switch in a single-selection group also carries the removed chip, handled below.
        }
        if (e.RemovedItem is SfChip removedItem)
        {
            bookListViewModel.FilterList.Remove(removedItem.Text);
            modified = true;
        }
    }

    private void sfChipGroup_Loaded(object? sender, EventArgs e)
    {
        if (sender is SfChipGroup chipGroup)
        {
            // Duplicates are skipped, so a repeated Loaded leaves one entry per group.
            if (!filterGroupList.Contains(chipGroup))
            {
                filterGroupList.Add(chipGroup);
            }
        }
    }

    private void Filter_Clicked(object sender, EventArgs e)
    {
        HelpIsOpen = !HelpIsOpen;
        // Collapsed uses the default height; expanded uses a taller fixed height to show the
        // filters.
        if (HelpIsOpen == false)
        {
            HeightRequest = DefaultHeight;
        }
        else
        {
            HeightRequest = 131;
        }
    }
    private void ExecuteSearch()
    {
        HelpIsOpen = false;
        HeightRequest = DefaultHeight;
        bookListViewModel.SearchBookCommand.Execute(null);
    }

    private void ClearSearchItems()
    {
        bookListViewModel.SearchText = string.Empty;
        // Chips are reset only when filters exist; a cleared text alone is caught by the
        // comparison on close.
        if (bookListViewModel.FilterList.Count > 0)
        {
            bookListViewModel.FilterList.Clear();
            filterGroupList.ForEach(x => x.SelectedItem = null);
            this.modified = true;
        }
    }
}
