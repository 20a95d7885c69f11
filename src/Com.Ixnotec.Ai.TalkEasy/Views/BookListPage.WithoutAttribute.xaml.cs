using Com.Ixnotec.Ai.TalkEasy.ViewModels;

namespace Com.Ixnotec.Ai.TalkEasy.Views;

public partial class BookListPage : BasePage<BookListViewModel>
{
}
