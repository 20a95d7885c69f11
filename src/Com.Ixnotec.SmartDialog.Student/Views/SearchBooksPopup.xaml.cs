/*
 * Code-behind for a full-width search popup that edits the search text of a shared
 * BookListViewModel and runs its SearchBookCommand when the search content is tapped or the entry
 * is completed. The constructor stores the search text as it was at opening, so the Closed handler
 * can tell whether it changed. A help row can be toggled open or shut, and the popup grows or
 * shrinks by the same 104 units.
 */
using Com.Ixnotec.SmartDialog.Student.Controls;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Primitives;
using LayoutAlignment = Microsoft.Maui.Primitives.LayoutAlignment;

namespace Com.Ixnotec.SmartDialog.Student.Views;

public partial class SearchBooksPopup : Popup
{
    public static readonly BindableProperty HelpIsOpenProperty = BindableProperty.Create(nameof(HelpIsOpen),
                                                                                            typeof(bool),
                                                                                            typeof(AnimateContentButton),
                                                                                            false);

    public bool HelpIsOpen
    {
        get
        {
            return (bool)GetValue(HelpIsOpenProperty);
        }
        set
        {
            SetValue(HelpIsOpenProperty, value);
        }
    }

    private BookListViewModel bookListViewModel { get; set; }

    private const double DefaultHeight = 42;
    /// <summary>
    /// Fixed once in the constructor so both help states keep the same width.
    /// </summary>
    private readonly double PageWidth;
    private readonly string lastSearchText;

    public SearchBooksPopup(BookListViewModel viewmodel)
	{
        InitializeComponent();
        bookListViewModel = viewmodel;

		var mainDisplayInfo = DeviceDisplay.Current.MainDisplayInfo;
		// Converts pixels to device-independent units, e.g. 1080 px at density 2.625 gives about
		// 411.4.
		PageWidth = mainDisplayInfo.Width / mainDisplayInfo.Density;
		
		Size = new Size(PageWidth, DefaultHeight);
		VerticalOptions = LayoutAlignment.Fill;
        CanBeDismissedByTappingOutsideOfPopup = true;

        // Snapshot compared on close to see whether the search text changed while the popup was
        // open.
        lastSearchText = bookListViewModel.SearchText;
        Closed += SearchBooksPopup_Closed;
    }

    private void SearchBooksPopup_Closed(object sender, PopupClosedEventArgs e)
    {
        // Unchanged text runs nothing; a change to a non-empty value also runs nothing here.
        if (bookListViewModel.SearchText.Equals(lastSearchText)) return;

        if (string.IsNullOrEmpty(bookListViewModel.SearchText))
        {
            bookListViewModel.SearchBookCommand.Execute(null);
        }
    }

    private void SearchContentTapped(object sender, EventArgs e)
    {
        bookListViewModel.SearchBookCommand.Execute(null);
    }

    private void _entry_Completed(object sender, EventArgs e)
    {
        // An empty entry closes the popup instead of searching, leaving the Closed handler to
        // decide.
        if (string.IsNullOrEmpty(bookListViewModel.SearchText))
        {
            this.Close();
        }
        else
        {
            bookListViewModel.SearchBookCommand.Execute(null);
        }
    }

    private void HelpTapped(object sender, TappedEventArgs e)
    {
        HelpIsOpen = !HelpIsOpen;
        if (HelpIsOpen == false)
        {
            // Collapsing row 0 and restoring the 42-unit height keeps the popup sized to the
            // search bar alone.
            _content.RowDefinitions[0].Height = 0;
            Size = new Size(PageWidth, DefaultHeight);
        }
        else
        {
            _content.RowDefinitions[0].Height = 104;
            Size = new Size(PageWidth, DefaultHeight + 104);
        }
    }

    private void DeleteContent_Tapped(object sender, EventArgs e)
    {
        bookListViewModel.SearchText = string.Empty;
    }
}
