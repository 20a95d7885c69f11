using Microsoft.Maui.Controls.Xaml;
using Com.Ixnotec.Ai.TalkEasy.Controls;
using Com.Ixnotec.Ai.TalkEasy.Models;
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.Utils;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;

namespace Com.Ixnotec.Ai.TalkEasy.Views;

/// <summary>
/// 书籍列表页面
/// </summary>
[NavigationPagePresentation]
public partial class BookListPage : BasePage<BookListViewModel>
{
}
