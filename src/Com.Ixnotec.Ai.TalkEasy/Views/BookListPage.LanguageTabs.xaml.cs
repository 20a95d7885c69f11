/*
 * Shows books in a waterfall list under language tabs and reloads the list when the chosen country
 * or tab changes. The constructor sizes each waterfall item from the screen width. The tap handler
 * finds the tapped book from the sender and passes it to the view model's detail command. The tab
 * and country handlers act only while the view model reports the Home page type, and the first tab
 * event also loads the default language once.
 */
using Com.Ixnotec.Ai.TalkEasy.Models;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using Syncfusion.Maui.TabView;
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.Constants;

namespace Com.Ixnotec.Ai.TalkEasy.Views;

[NavigationPagePresentation]
public partial class BookListPage : BasePage<BookListViewModel>
{
    /// <summary>
    /// 默认显示的第一种语言
    /// </summary>
    private string _defaultLanguage = "en";

    private string _currentLanguage = "en";
    public BookListPage()
	{
		InitializeComponent();
        SetWaterfallItemWidthRequestFunc = i =>
        {
            // Screen width in device-independent units, less 136 per side and 10 between columns,
            // split evenly: 1080 px at density 3 with 2 columns gives (360 − 272 − 10) / 2 = 39.
            var column = BookListView.ColumnCount;

            // 缩略图 + 内部padding + 外部padding
            return ((DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density - 2 * (8 + 128)) - 10 * (column - 1)) / column;
        };
    }

    /// <summary>
    /// Holds the last tapped book and is overwritten on each tap.
    /// </summary>
    BookInfo currentSelectedItem = null;
    /// <summary>
    /// item点击命令的实现函数
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void TapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        // Senders whose binding context is not a BookInfo leave the stored book null and run no
        // command.
        if (sender is Element element)
        {
            currentSelectedItem = element.BindingContext as BookInfo;

            if (currentSelectedItem != null)
            {
                ViewModel.bookDetailTappedCommand.Execute(currentSelectedItem);
            }
        }
        else if (sender is TabItem tabItem)
        {
            currentSelectedItem = tabItem.BindingContext as BookInfo;

            if (currentSelectedItem != null)
            {
                ViewModel.bookDetailTappedCommand.Execute(currentSelectedItem);
            }
        }
        else if (sender is BookInfo item)
        {
            currentSelectedItem = item;
            ViewModel.bookDetailTappedCommand.Execute(item);
        }
    }

    /// <summary>
    /// TabItem选择器修改事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void onSelectionChanged(object sender, Syncfusion.Maui.Inputs.SelectionChangedEventArgs e)
    {
        // Nothing happens when the view model is null or not on Home.
        if (e.NewValue is Country country && (ViewModel?.CurrentPageType == PageType.Home))
        {
            _currentLanguage = country.LanguageCode;
            ViewModel?.getBooksFirst(country.LanguageCode);
        }
    }

    /// <summary>
    /// Set on the first Home tab event and never reset.
    /// </summary>
    bool isSettedDefaultLanguage = false;
    /// <summary>
    /// TabItem被选中
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void onTabItemSelected(object sender, TabSelectionChangedEventArgs e)
    {
        //只处理首页的这个事件,其它页不需要处理
        if (ViewModel?.CurrentPageType != PageType.Home)
        {
            return;
        }
        //只处理首页
        if (e.NewIndex == 0)
        {
            if (ViewModel!.CurrentDisplayCountry is not null)
            {
                _currentLanguage = ViewModel!.CurrentDisplayCountry!.LanguageCode;
                ViewModel?.getBooksFirst(ViewModel!.CurrentDisplayCountry!.LanguageCode);
            }
        }

        // On the very first selection of tab 0, both this load and the one above run.
        if (!isSettedDefaultLanguage)
        {
            isSettedDefaultLanguage = true;
            //选中第一个tabItem时,不会触发后台数据的获取. 这样会导致数据显示错乱
            if (!string.IsNullOrWhiteSpace(_defaultLanguage))
            {
                ViewModel.getBooksFirst(_defaultLanguage);
            }
        }
    }
}
