/*
 * Builds the book list page, a BasePage bound to BookListViewModel, by loading its XAML markup.
 */
using Com.Ixnotec.Ai.TalkEasy.Models;
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using Syncfusion.Maui.ListView;

namespace Com.Ixnotec.Ai.TalkEasy.Views;

[NavigationPagePresentation]
public partial class BookListPage : BasePage<BookListViewModel>
{
	public BookListPage()
	{
		// Controls declared in the XAML stay null until this call runs.
		InitializeComponent();
	}
}
