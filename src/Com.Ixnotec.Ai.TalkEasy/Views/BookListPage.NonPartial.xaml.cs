/*
 * Declares BookListPage as a member-less BasePage over BookListViewModel, carrying the
 * NavigationPagePresentation attribute.
 */
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;

namespace Com.Ixnotec.Ai.TalkEasy.Views
{
    [NavigationPagePresentation]
    public class BookListPage : BasePage<BookListViewModel>
    {
    }
}
