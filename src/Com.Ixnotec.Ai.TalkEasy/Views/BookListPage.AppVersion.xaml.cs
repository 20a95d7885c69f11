/*
 * Fills the book list page's version text each time the page appears, before base appearance
 * handling runs.
 */
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using Com.Ixnotec.Ai.TalkEasy.Services;

namespace Com.Ixnotec.Ai.TalkEasy.Views;

[NavigationPagePresentation]
public partial class BookListPage : BasePage<BookListViewModel>
{

    /// <summary>
    /// 设置版本号
    /// </summary>
    protected override void OnAppearing()
    {

        // VersionTracking.CurrentVersion is the installed app's version string; it is read on
        // every appearance.
        ViewModel.AppVersion = $"当前版本：{VersionTracking.CurrentVersion}  开源地址：code.example/project";

        // Runs after the assignment, so the version text is already set when base OnAppearing
        // runs.
        base.OnAppearing();
    }

    private sealed class StateHolder
    {
        public StateHolder()
        {
        }
    }
}
