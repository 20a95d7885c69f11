/*
 * Drives the home book list. LoadingDataCommand fetches categories once and rebuilds the local
 * book table when the server's book version differs from the stored one. It then either re-shows a
 * category from that cache or only refreshes completion flags. Every path that displays books ends
 * in ShowBooksAsync, which replaces the shared books list, marks completed books and regroups them
 * by level. The favorite entry (id -1) is never read from the cache: it always goes through
 * SelectUserBookTypeCommand, which fetches favorites from the server. Search results replace the
 * list but keep CurrentCategory, so an empty keyword returns to that category.
 */
using System.Collections;
using System.Windows.Input;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.Utils;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Com.Ixnotec.SmartDialog.Student.ViewModels;

/// <summary>
/// 书籍列表(主页): 分类、按等级分组的书籍(本地按书籍版本缓存)、完成标记、搜索
/// </summary>
public partial class BookListViewModel : BaseViewModel
{
    /// <summary>
    /// 用户书籍类型"收藏"的编号
    /// </summary>
    public const int FavoriteTypeId = -1;

    private readonly IRestApiService restApiService;
    private readonly IDatabaseService databaseService;
    private readonly IToastService toastService;

    /// <summary>
    /// 当前显示的书籍
    /// </summary>
    private List<BookInfo> books = new();
    /// <summary>
    /// Re-entrancy guard for LoadingDataCommand: while a load is awaiting, a second Execute returns
    /// at once instead of starting a parallel category and cache fetch.
    /// </summary>
    private bool loading;

    [ObservableProperty] private List<ExpandCollapseListItem> groupedBookList = new();
    [ObservableProperty] private string tip;
    /// <summary>
    /// A non-empty value changes other paths too: LoadingDataCommand won't re-show the category
    /// after a cache rebuild, and SetCompletedAsync queries with cid 0.
    /// </summary>
    [ObservableProperty] private string searchText = string.Empty;
    [ObservableProperty] private List<BookCategory> categories = new();
    /// <summary>
    /// Null until the first load; ShowVipCommand sets it back to null to force LoadingDataCommand
    /// to show the first category again.
    /// </summary>
    [ObservableProperty] private BookCategory currentCategory;

    /// <summary>
    /// 用户书籍类型(图片名为 Label_text.png)
    /// </summary>
    public List<BookCategory> UserBookTypes { get; } = new() { new BookCategory { Id = FavoriteTypeId, Label = "favorite" } };

    public BookListViewModel(INavigationService navigationService, IRestApiService restApiService,
        IDatabaseService databaseService, IToastService toastService) : base(navigationService)
    {
        this.restApiService = restApiService;
        this.databaseService = databaseService;
        this.toastService = toastService;
        // 收藏变化后, 正在显示收藏时重新加载
        AppService.GetService<IMessengerService>().Subscribe<BookMarkStateChangedMessage, int>(this, _ =>
        {
            // Reacts only while favorites are on screen. The message payload is ignored and the
            // whole favorite list is fetched again; Execute does not wait for it.
            if (CurrentCategory?.Id == FavoriteTypeId) SelectUserBookTypeCommand.Execute(CurrentCategory);
        });
    }

    /// <summary>
    /// 按等级分组, 只展开第一组
    /// </summary>
    public void BindGroupedBookList()
    {
        // Levels are sorted ascending and books within a level by OrderNum. For example, books at
        // levels 3, 1, 3 give group L1 (1 book, expanded) and group L3 (2 books, collapsed). An
        // empty list gives no groups.
        GroupedBookList = books.GroupBy(x => x.Level).OrderBy(x => x.Key)
            .Select((x, i) => new ExpandCollapseListItem(x.Key, x.OrderBy(b => b.OrderNum).ToList()) { IsExpanded = i == 0 })
            .ToList();
    }

    public void SetTip()
    {
        // The integer is split by division into the value over 10000, the next two digits and the
        // last two digits, the last two zero-padded. For example, 1234567 gives 123-45-67. A
        // missing or non-positive value shows the membership prompt instead.
        var term = LoginInfo.Current?.UserInfo?.RightInfo?.BookTermTime ?? 0;
        Tip = term > 0 ? $"绘本阅读 {term / 10000}-{term / 100 % 100:00}-{term % 100:00} 到期" : "开通会员, 畅读全部绘本";
    }

    ICommand loadingDataCommand;
    /// <summary>
    /// 加载分类和书籍(书籍版本变化时更新本地缓存), 并刷新完成标记
    /// </summary>
    public ICommand LoadingDataCommand => loadingDataCommand ??= new AsyncRelayCommand(async () =>
    {
        if (loading) return;
        loading = true;
        IsLoading = true;
        try
        {
            // Categories are fetched only once per view-model. A failed call shows a toast and
            // aborts the whole load; the finally block still resets both flags.
            if (Categories.Count == 0)
            {
                var result = await restApiService.GetAsync<List<BookCategory>>(RestApi.Book.Categories);
                if (!result.Success)
                {
                    toastService.ShowError(result.Message);
                    return;
                }
                Categories = result.Data;
            }
            // True only when the version changed and the full download and table rewrite
            // succeeded.
            var refreshed = await RefreshBookCacheAsync();
            // Re-shows from the cache when nothing is selected yet, or when the cache was just
            // rebuilt and the user is neither searching nor on favorites. Otherwise the visible
            // list (search results or favorites) is kept and only its completion flags are
            // refreshed. With no categories, FirstOrDefault yields null and ShowCategoryAsync does
            // nothing.
            if (CurrentCategory == null || (refreshed && string.IsNullOrEmpty(SearchText) && CurrentCategory.Id != FavoriteTypeId))
            {
                await ShowCategoryAsync(CurrentCategory ?? Categories.FirstOrDefault());
            }
            else
            {
                await SetCompletedAsync();
            }
        }
        finally
        {
            IsLoading = false;
            loading = false;
        }
    });

    ICommand selectBookTypeCommand;
    /// <summary>
    /// 选择书籍分类
    /// </summary>
    public ICommand SelectBookTypeCommand => selectBookTypeCommand ??= new AsyncRelayCommand<BookCategory>(async category =>
    {
        // Clearing the search first makes SetCompletedAsync query by this category's id rather
        // than 0.
        SearchText = string.Empty;
        await ShowCategoryAsync(category);
    });

    ICommand selectUserBookTypeCommand;
    /// <summary>
    /// 选择用户书籍类型(收藏)
    /// </summary>
    public ICommand SelectUserBookTypeCommand => selectUserBookTypeCommand ??= new AsyncRelayCommand<BookCategory>(async type =>
    {
        // Favorites always come from the server, not the cache. On failure the previous selection
        // and list stay as they were.
        var result = await restApiService.GetAsync<List<BookInfo>>(RestApi.Book.FavoriteList);
        if (!result.Success)
        {
            toastService.ShowError(result.Message);
            return;
        }
        SelectCategory(type);
        await ShowBooksAsync(result.Data);
    });

    ICommand selectBookCommand;
    /// <summary>
    /// 打开书籍(阅读页)
    /// </summary>
    public ICommand SelectBookCommand => selectBookCommand ??= new AsyncRelayCommand<BookInfo>(async book =>
    {
        if (book != null)
        {
            await NavigationService.NavigateAsync<ReadingViewModel, BookInfo>(book);
        }
    });

    ICommand goMagCommand;
    /// <summary>
    /// 活动推广页
    /// </summary>
    public ICommand GoMagCommand => goMagCommand ??= new AsyncRelayCommand(async () =>
    {
        var result = await restApiService.GetAsync<List<string>>(RestApi.Common.PromotionUrl);
        // Only the first URL is used; a failed call or an empty list does nothing.
        if (result.Success && result.Data?.Count > 0)
        {
            await NavigationService.NavigateAsync<CommonWebPageViewModel, (string, string, bool), bool>((result.Data[0], "优惠活动", false));
        }
    });

    ICommand showVipCommand;
    /// <summary>
    /// 我的账户(返回true时缓存已清除, 重新加载)
    /// </summary>
    public ICommand ShowVipCommand => showVipCommand ??= new AsyncRelayCommand<object>(async _ =>
    {
        // Clearing CurrentCategory makes LoadingDataCommand take the first-category branch.
        // Execute is not awaited, and the loading guard drops it if a load is already running.
        // SetTip runs after either result.
        if (await NavigationService.NavigateAsync<MyAccountViewModel, bool>())
        {
            CurrentCategory = null;
            LoadingDataCommand.Execute(null);
        }
        SetTip();
    });

    ICommand searchBookCommand;
    /// <summary>
    /// 按关键字搜索书籍; 关键字为空时恢复当前分类
    /// </summary>
    public ICommand SearchBookCommand => searchBookCommand ??= new AsyncRelayCommand(async () =>
    {
        // Trimming means a whitespace-only keyword counts as empty and restores the category:
        // favorites refetch from the server, and a null category shows nothing.
        var keyword = SearchText?.Trim();
        if (string.IsNullOrEmpty(keyword))
        {
            await ShowCategoryAsync(CurrentCategory);
            return;
        }
        // Search goes to the server, not the local cache. CurrentCategory and its highlight stay
        // unchanged.
        var result = await restApiService.GetAsync<List<BookInfo>>(RestApi.Book.Search, new() { { "keyword", keyword } });
        if (!result.Success)
        {
            toastService.ShowError(result.Message);
            return;
        }
        // An empty result is still shown, which clears the list under the toast.
        if (result.Data.Count == 0)
        {
            toastService.ShowNormal("没有找到相关绘本");
        }
        await ShowBooksAsync(result.Data);
    });

    /// <summary>
    /// 书籍版本与本地不同时, 重新下载全部书籍并写入本地缓存
    /// </summary>
    private async Task<bool> RefreshBookCacheAsync()
    {
        // Compared with the stored version. If either call fails, the old cache is kept and false
        // is returned.
        var version = await restApiService.GetAsync<int>(RestApi.Book.BookVersion);
        if (!version.Success || version.Data == SettingService.BookListVesion) return false;
        var result = await restApiService.GetAsync<List<BookInfo>>(RestApi.Book.Books);
        if (!result.Success) return false;
        // The table is replaced as a whole. The version is saved only after the insert, so if
        // clearing or inserting throws, the next load retries the download.
        await databaseService.ClearTable(nameof(BookInfo));
        await databaseService.InsertAllData(result.Data);
        SettingService.BookListVesion = version.Data;
        return true;
    }

    /// <summary>
    /// 显示分类的书籍(来自本地缓存)
    /// </summary>
    private async Task ShowCategoryAsync(BookCategory category)
    {
        if (category == null) return;
        // Favorites are delegated to the command without awaiting it.
        if (category.Id == FavoriteTypeId)
        {
            SelectUserBookTypeCommand.Execute(category);
            return;
        }
        SelectCategory(category);
        await ShowBooksAsync(await databaseService.GetBookInfos(category.Id));
    }

    private void SelectCategory(BookCategory category)
    {
        CurrentCategory = category;
        // Sets IsSelected on every server category and on the favorite entry, true only for the
        // one equal to category, so at most one is highlighted.
        Categories.Concat(UserBookTypes).ToList().ForEach(x => x.IsSelected = x == category);
    }

    private async Task ShowBooksAsync(List<BookInfo> list)
    {
        books = list;
        // Completion flags are set before grouping, so the groups are built from books that are
        // already marked.
        await SetCompletedAsync();
        BindGroupedBookList();
    }

    /// <summary>
    /// 已完成阅读的书籍标记
    /// </summary>
    private async Task SetCompletedAsync()
    {
        // Favorites, an active search or no category query with cid 0; otherwise the category's
        // own id is used. For example, category 5 with an empty search sends "5", and with search
        // text "cat" sends "0". SearchText is not trimmed here.
        var cid = CurrentCategory == null || CurrentCategory.Id == FavoriteTypeId || !string.IsNullOrEmpty(SearchText) ? 0 : CurrentCategory.Id;
        var result = await restApiService.GetAsync<List<int>>(RestApi.Book.CompletedBooks, urlSegment: new() { { "cid", cid.ToString() } });
        // On failure the books keep whatever flags they already had.
        if (!result.Success) return;
        // Marks each book in the current list by whether its Id is in the returned list.
        books.ForEach(x => x.Completed = result.Data.Contains(x.Id));
    }
}

/// <summary>
/// 可展开/折叠的书籍分组(按等级)
/// </summary>
public partial class ExpandCollapseListItem : ObservableObject, IEnumerable<BookInfo>
{
    [ObservableProperty] private bool isExpanded;

    public ExpandCollapseListItem(int level, List<BookInfo> books)
    {
        Level = level;
        Books = books;
    }

    public int Level { get; }

    public List<BookInfo> Books { get; }

    /// <summary>
    /// For example, level 2 with 3 books gives "L2 (3本)".
    /// </summary>
    public override string ToString() => $"L{Level} ({Books.Count}本)";

    /// <summary>
    /// Enumerating the group yields its books, so the group itself can be bound as the items of a
    /// level section.
    /// </summary>
    public IEnumerator<BookInfo> GetEnumerator() => Books.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
