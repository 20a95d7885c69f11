/*
 * Opens a book for reading once the server grants permission. It makes sure the book's resource
 * package is downloaded and extracted locally, then shows the pages and reads paragraphs aloud
 * through a hidden media player. Initialize runs the steps in order: permission check, fresh
 * details, PrepareResourceAsync, LoadPages, then creating the player. Turning a page sets
 * PageIndex; its change handler shows the page, stops single-page or single-sentence reading and
 * reports completion on the last page. Playback state lives in PlayStatus and playingIndex.
 * StartPlaying and PlayParagraph start a clip, the player's end event calls PlayNext, and
 * StopPlaying resets the state.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Xml.Serialization;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ICSharpCode.SharpZipLib.Zip;

namespace Com.Ixnotec.SmartDialog.Student.ViewModels;

/// <summary>
/// 阅读书籍: 阅读权限、资源下载解压、翻页、朗读、翻译、收藏
/// </summary>
public partial class ReadingViewModel : BaseViewModel<BookInfo>
{
    private readonly IRestApiService restApiService;
    private readonly IAlertService alertService;
    private readonly IDatabaseService dbService;
    private readonly ILocalFileService localFileService;
    private readonly IFileDownloadService downloadService;
    private readonly IMessengerService messengerService;

    /// <summary>
    /// 列表传入的书籍
    /// </summary>
    private BookInfo book;

    /// <summary>
    /// 书籍资源解压目录
    /// </summary>
    private string resourceFolder;

    /// <summary>
    /// 当前页正在朗读的段落序号
    /// </summary>
    private int playingIndex;

    /// <summary>
    /// True while a completion report is in flight or after one has succeeded. A failed report
    /// resets it so a later attempt can try again.
    /// </summary>
    private bool readingReported;

    [ObservableProperty] private BookInfo readingInfo;
    [ObservableProperty] private bool isDefault = true;
    [ObservableProperty] private ObservableCollection<BookPageInfo> readingPages = new();
    [ObservableProperty] private BookPageInfo bookPageInfo;
    [ObservableProperty] private int pageIndex;
    [ObservableProperty] private int pageNumber;
    [ObservableProperty] private int pageCount;
    [ObservableProperty] private PlayStatus playStatus;
    [ObservableProperty] private bool showTrans;

    /// <summary>
    /// 音频播放器(书籍有音频时由页面加入视图)
    /// </summary>
    public MediaElement Player { get; private set; }

    /// <summary>
    /// 选中(朗读)的句子改变, 页面滚动到该句
    /// </summary>
    public Action<Paragraph> SelectedSentenceChanged { get; set; }

    public ReadingViewModel(INavigationService navigationService, IRestApiService restApiService, IAlertService alertService,
        IDatabaseService dbService, ILocalFileService localFileService, IFileDownloadService downloadService, IMessengerService messengerService)
        : base(navigationService)
    {
        this.restApiService = restApiService;
        this.alertService = alertService;
        this.dbService = dbService;
        this.localFileService = localFileService;
        this.downloadService = downloadService;
        this.messengerService = messengerService;
    }

    public override void Prepare(BookInfo parameter)
    {
        // The book is only stored here; all server calls wait for Initialize.
        book = parameter;
    }

    public override async Task Initialize()
    {
        await base.Initialize();
        IsLoading = true;
        try
        {
            // 先检查阅读权限, 没有权限不打开
            var permission = await restApiService.GetAsync<GrantedInfo>(RestApi.Account.HasReadingPermission, urlSegment: new() { { "bid", book.Id.ToString() } });
            // A failed request counts as no permission, and so does a Granted flag that is null or
            // false.
            if (!permission.Success || permission.Data?.Granted != true)
            {
                await alertService.DisplayAlertAsync("提示", permission.Success ? "您还没有阅读该书籍的权限，请先充值开通" : permission.Message, "确定");
                await CloseAsync();
                return;
            }

            // 取最新的书籍信息(版本、收藏)
            var details = await restApiService.GetAsync<BookInfo>(RestApi.Book.BookDetails, urlSegment: new() { { "id", book.Id.ToString() } });
            // Falls back to the passed-in book when the details request fails, so that failure
            // does not stop reading.
            var info = details.Success && details.Data != null ? details.Data : book;
            // The completion flag always comes from the passed-in book, whatever the details
            // response holds.
            info.Completed = book.Completed;

            // A book without a resource file switches to the non-default layout and has no pages,
            // so PageCount stays 0.
            if (!string.IsNullOrEmpty(info.ResourceFileName))
            {
                var error = await PrepareResourceAsync(info);
                if (error != null)
                {
                    await alertService.DisplayAlertAsync("提示", error, "确定");
                    await CloseAsync();
                    return;
                }
                LoadPages(info);
            }
            else
            {
                IsDefault = false;
            }

            if (info.HasAudio)
            {
                Player = new MediaElement { IsVisible = false, ShouldAutoPlay = false };
                // PlayNext changes bound properties, so it runs on the main thread.
                Player.MediaEnded += (s, e) => MainThread.BeginInvokeOnMainThread(PlayNext);
            }
            ReadingInfo = info;
            // When there is nothing to page through (no resource, or at most one page), opening
            // the book counts as reading it. Books with more pages report when the last page is
            // shown.
            if (!IsDefault || PageCount <= 1)
            {
                await ReportReadingAsync();
            }
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// 资源未下载或版本改变时下载并解压, 返回错误信息
    /// </summary>
    private async Task<string> PrepareResourceAsync(BookInfo info)
    {
        resourceFolder = localFileService.GetReadingBookResourcePath(info.Id.ToString());
        var local = await dbService.GetReadingBookResource(info.Id);
        // The extracted folder is reused only when the database marks the book as downloaded, the
        // version matches and the config file is on disk. Any other case downloads and extracts
        // the package again.
        if (local != null && local.IsDownload && local.ResourceVersion == info.ResourceVersion
            && File.Exists(Path.Combine(resourceFolder, info.ResourceConfigFile)))
        {
            return null;
        }

        var url = await restApiService.GetAsync<string>(RestApi.Book.BookDownloadUrl, urlSegment: new() { { "id", info.Id.ToString() } });
        if (!url.Success || string.IsNullOrEmpty(url.Data))
        {
            return url.Message ?? "获取资源地址失败";
        }

        var zipFile = localFileService.GetReadingBookResourcePath(info.ResourceFileName);
        // The download service reports through a callback, so a TaskCompletionSource makes the
        // result awaitable. A null message means success.
        var completed = new TaskCompletionSource<string>();
        await downloadService.StartDownloadFileAsync(url.Data, localFileService.GetReadingBookResourcePath(), info.ResourceFileName,
            downloadCompletedCallback: (u, message) => completed.TrySetResult(message));
        var downloadError = await completed.Task;
        if (downloadError != null)
        {
            return "资源下载失败: " + downloadError;
        }

        try
        {
            await Task.Run(() =>
            {
                if (Directory.Exists(resourceFolder))
                {
                    // The old folder is deleted first so files from an earlier version cannot
                    // remain beside the new ones.
                    Directory.Delete(resourceFolder, true);
                }
                // An empty password is passed as null, so the archive is opened without a
                // password.
                new FastZip { Password = string.IsNullOrEmpty(info.ResourceFilePassword) ? null : info.ResourceFilePassword }
                    .ExtractZip(zipFile, resourceFolder, null);
                // The zip is deleted only after extraction succeeds. An exception skips this step
                // and the catch returns the error text.
                File.Delete(zipFile);
            });
        }
        catch (Exception ex)
        {
            return "资源解压失败: " + ex.Message;
        }

        // Marking the book as downloaded and saving it is what lets the next open skip the
        // download.
        info.IsDownload = true;
        await dbService.InsertOrUpdate(info);
        return null;
    }

    /// <summary>
    /// 读取书籍配置XML为页面和段落
    /// </summary>
    private void LoadPages(BookInfo info)
    {
        ReadingConfig config;
        using (var stream = File.OpenRead(Path.Combine(resourceFolder, info.ResourceConfigFile)))
        {
            config = (ReadingConfig)new XmlSerializer(typeof(ReadingConfig)).Deserialize(stream);
        }
        foreach (var page in config.PageList ?? new())
        {
            if (!string.IsNullOrEmpty(page.PageImage))
            {
                // Image names in the config are relative to the extracted folder and are made
                // absolute here. Pages without an image keep their empty value.
                page.PageImage = Path.Combine(resourceFolder, page.PageImage);
            }
        }
        ReadingPages = new ObservableCollection<BookPageInfo>(config.PageList ?? new());
        PageCount = ReadingPages.Count;
        PageIndex = 0;
        // If PageIndex is already 0, the generated setter raises no change, so the handler is
        // called directly to show the first page. ReadingInfo is still null at this point, so this
        // call never reports completion.
        OnPageIndexChanged(0);
    }

    partial void OnPageIndexChanged(int value)
    {
        // Indexes outside the page list are ignored, and that includes every index when there are
        // no pages.
        if (value < 0 || value >= ReadingPages.Count)
        {
            return;
        }
        PageNumber = value + 1;
        BookPageInfo = ReadingPages[value];
        // 手动翻页停止单句/单页朗读, 整体朗读继续
        if (PlayStatus is PlayStatus.PlayOneSentence or PlayStatus.PlaySinglePage)
        {
            StopPlaying();
        }
        // Reaching the last page reports completion once ReadingInfo is set. The call is not
        // awaited, and readingReported prevents duplicate reports.
        if (ReadingInfo != null && value == ReadingPages.Count - 1)
        {
            _ = ReportReadingAsync();
        }
    }

    /// <summary>
    /// 读到最后一页时上报阅读完成
    /// </summary>
    private async Task ReportReadingAsync()
    {
        if (readingReported)
        {
            return;
        }
        // Set before the await, so another page change during the request does not post a second
        // report.
        readingReported = true;
        var result = await restApiService.PostAsync<UserRightInfo>(RestApi.Book.Reading, new() { { "book_id", ReadingInfo.Id.ToString() } });
        if (result.Success)
        {
            // Both the shown info and the passed-in book are updated, so the book object seen by
            // other pages also shows it as completed.
            ReadingInfo.Completed = true;
            book.Completed = true;
            messengerService.Publish(new BookReadingFinishMessage(ReadingInfo.Id));
        }
        else
        {
            readingReported = false;
        }
    }

    /// <summary>
    /// 朗读/停止当前页
    /// </summary>
    public ICommand PlayCurrentPageCommand => playCurrentPageCommand ??= new RelayCommand(() =>
    {
        // A tap during any kind of playback stops it; otherwise the current page is read from its
        // first paragraph.
        if (PlayStatus != PlayStatus.Stop)
        {
            StopPlaying();
            return;
        }
        StartPlaying(PlayStatus.PlaySinglePage, 0);
    });

    ICommand playCurrentPageCommand;

    /// <summary>
    /// 从当前页开始朗读全部/停止
    /// </summary>
    public ICommand PlayAllCommand => playAllCommand ??= new RelayCommand(() =>
    {
        if (PlayStatus != PlayStatus.Stop)
        {
            StopPlaying();
            return;
        }
        StartPlaying(PlayStatus.PlayAll, 0);
    });

    ICommand playAllCommand;

    /// <summary>
    /// 点选句子: 选中并朗读该句
    /// </summary>
    public ICommand SelectSentenceCommand => selectSentenceCommand ??= new RelayCommand<object>(args =>
    {
        // Takes either a tap event whose Item is a Paragraph or a Paragraph passed directly.
        var paragraph = (args as ItemTappedEventArgs)?.Item as Paragraph ?? args as Paragraph;
        var index = BookPageInfo?.ParagraphsList.IndexOf(paragraph) ?? -1;
        // A null argument, or a paragraph that is not on the current page, gives -1 and is
        // ignored.
        if (index < 0)
        {
            return;
        }
        StopPlaying();
        if (ReadingInfo?.HasAudio == true)
        {
            // With audio the tapped sentence plays on its own; without audio it is only
            // highlighted.
            StartPlaying(PlayStatus.PlayOneSentence, index);
        }
        else
        {
            SelectParagraph(paragraph);
        }
    });

    ICommand selectSentenceCommand;

    public ICommand ShowTranslationCommand => showTranslationCommand ??= new RelayCommand(() => ShowTrans = !ShowTrans);

    ICommand showTranslationCommand;

    /// <summary>
    /// 收藏/取消收藏
    /// </summary>
    public ICommand CollectChangedCommand => collectChangedCommand ??= new AsyncRelayCommand(async () =>
    {
        if (ReadingInfo == null)
        {
            return;
        }
        // The request asks for the opposite of the current state. The server's reply, not the
        // request, sets IsCollect afterwards.
        var result = await restApiService.PostAsync<bool>(RestApi.Book.Favorite, new()
        {
            { "book_id", ReadingInfo.Id.ToString() },
            { "favorite", ReadingInfo.IsCollect ? "0" : "1" }
        });
        if (!result.Success)
        {
            await alertService.DisplayAlertAsync("提示", result.Message, "确定");
            return;
        }
        ReadingInfo.IsCollect = result.Data;
        book.IsCollect = result.Data;
        messengerService.Publish(new BookMarkStateChangedMessage(ReadingInfo.Id));
    });

    ICommand collectChangedCommand;

    /// <summary>
    /// 进入AI对话
    /// </summary>
    public ICommand SelectTypeCommand => selectTypeCommand ??= new AsyncRelayCommand(async () =>
    {
        if (ReadingInfo == null)
        {
            return;
        }
        // Audio is stopped before leaving for the next page.
        StopPlaying();
        await NavigationService.NavigateAsync<AiDialogViewModel, BookInfo>(ReadingInfo);
    });

    ICommand selectTypeCommand;

    /// <summary>
    /// 书籍目录弹窗
    /// </summary>
    public ICommand ShowContentCommand => showContentCommand ??= new AsyncRelayCommand(async () =>
    {
        if (ReadingInfo == null)
        {
            return;
        }
        var result = await restApiService.GetAsync<string>(RestApi.Book.Content, urlSegment: new() { { "id", ReadingInfo.Id.ToString() } });
        if (!result.Success)
        {
            await alertService.DisplayAlertAsync("提示", result.Message, "确定");
            return;
        }
        // The contents page receives the book title and the returned content string as a tuple.
        await NavigationService.NavigateAsync<BookContentViewModel, (string title, string content)>((ReadingInfo.Title, result.Data));
    });

    ICommand showContentCommand;

    private void StartPlaying(PlayStatus status, int index)
    {
        // Books without audio never create Player, so the play commands do nothing for them.
        if (Player == null || BookPageInfo == null)
        {
            return;
        }
        PlayStatus = status;
        playingIndex = index;
        PlayParagraph();
    }

    /// <summary>
    /// 播放当前页第playingIndex句
    /// </summary>
    private void PlayParagraph()
    {
        var paragraph = BookPageInfo.ParagraphsList[playingIndex];
        SelectParagraph(paragraph);
        // The audio file is resolved inside the extracted resource folder, after the paragraph has
        // been highlighted.
        Player.Source = Path.Combine(resourceFolder, paragraph.AudioName);
        Player.Play();
    }

    /// <summary>
    /// 一句播放结束: 按播放状态继续下一句/下一页或停止
    /// </summary>
    private void PlayNext()
    {
        if (PlayStatus == PlayStatus.Stop)
        {
            return;
        }
        // Single-page and whole-book playback move on to the next paragraph of the same page.
        // Single-sentence playback skips this and stops.
        if (PlayStatus != PlayStatus.PlayOneSentence && playingIndex + 1 < BookPageInfo.ParagraphsList.Count)
        {
            playingIndex++;
            PlayParagraph();
            return;
        }
        // At the end of a page, whole-book playback turns the page. The PageIndex handler does not
        // stop PlayAll, and playback restarts at paragraph 0 of the new page. For example, with 3
        // pages, finishing PageIndex 2 stops playback.
        if (PlayStatus == PlayStatus.PlayAll && PageIndex + 1 < PageCount)
        {
            PageIndex++;
            playingIndex = 0;
            PlayParagraph();
            return;
        }
        StopPlaying();
    }

    private void SelectParagraph(Paragraph paragraph)
    {
        foreach (var p in BookPageInfo.ParagraphsList)
        {
            // Only the given paragraph stays selected; a null argument clears every selection.
            p.IsSelected = p == paragraph;
        }
        if (paragraph != null)
        {
            SelectedSentenceChanged?.Invoke(paragraph);
        }
    }

    private void StopPlaying()
    {
        Player?.Stop();
        PlayStatus = PlayStatus.Stop;
    }

    public override void ViewDestroy(bool viewFinishing = true)
    {
        // Playback stops when the view is destroyed so the audio does not keep playing after the
        // page is gone.
        StopPlaying();
        base.ViewDestroy(viewFinishing);
    }
}
