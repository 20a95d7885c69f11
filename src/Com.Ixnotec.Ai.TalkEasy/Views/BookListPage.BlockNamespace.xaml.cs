using Com.Ixnotec.Ai.TalkEasy.Enums;
using Com.Ixnotec.Ai.TalkEasy.Models;
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.Utils;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using Syncfusion.Maui.ListView.Helpers;

namespace Com.Ixnotec.Ai.TalkEasy.Views
{
    [NavigationPagePresentation]
    public partial class BookListPage : BasePage<BookListViewModel>
    {
    }
}
