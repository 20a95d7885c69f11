using Android;
using Java.Util;
using Microsoft.Maui.Controls.Shapes;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.ListView;
using Com.Ixnotec.Ai.TalkEasy.Controls;
using Com.Ixnotec.Ai.TalkEasy.Events;
using Com.Ixnotec.Ai.TalkEasy.Models.Dtos;
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;

namespace Com.Ixnotec.Ai.TalkEasy.Views;


[NavigationPagePresentation]
public partial class BookListPage : BasePage<BookListViewModel>
{
}
