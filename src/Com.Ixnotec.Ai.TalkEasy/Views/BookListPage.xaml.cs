/*
 * Part of the book list page, typed to BookListViewModel through BasePage, adding a private nested
 * type that holds a BookLevel alongside a boolean flag.
 */
using Com.Ixnotec.Ai.TalkEasy.Entity;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using CommunityToolkit.Maui.Alerts;
using Newtonsoft.Json;
using Com.Ixnotec.Ai.TalkEasy.Services;

// 导入 Microsoft.Maui.Graphics 命名空间中的颜色类，用于在C#代码中使用颜色类。
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;
using Colors = Microsoft.Maui.Graphics.Colors;
using Syncfusion.Maui.ListView;


namespace Com.Ixnotec.Ai.TalkEasy.Views
{
    [NavigationPagePresentation]
    public partial class BookListPage : BasePage<BookListViewModel>
    {
        private sealed class LevelFilter
        {
            public BookLevel Level { get; set; }

            /// <summary>
            /// Independent of Level, since the class has no constructor or checks linking the two
            /// properties.
            /// </summary>
            public bool IsAll { get; set; }


        }
    }
}
