using Com.Ixnotec.Ai.TalkEasy.Enums;
using Com.Ixnotec.Ai.TalkEasy.Models;
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.Services.Maui;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls.Shapes;
namespace Com.Ixnotec.Ai.TalkEasy.Views;
[Com.Ixnotec.Ai.TalkEasy.Services.NavigationPagePresentation]
public partial class BookListPage : BasePage<BookListViewModel>
{ }
