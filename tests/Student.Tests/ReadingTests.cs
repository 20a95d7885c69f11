/*
 * Tests for the reading page: opening a free book, refusing a paid book without a term, and
 * downloading again when the server's book version rises. Open navigates the way the book list
 * does and waits until the book has loaded or a dialog appears. FetchBook reads the book's details
 * from the REST API, so each open sees the current server version. Progress, favourites and rights
 * are checked on the stub store's user record, and downloads in the folder that the local file
 * service gives for the book id.
 */
using Com.Ixnotec.SmartDialog.Student;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Com.Ixnotec.SmartDialog.Student.Views;
using Stubs;
using Xunit;

namespace Student.Tests;

[Collection("app")]
public class ReadingTests(AppFixture app)
{
    private string LogIn() => app.LogIn();

    private BookInfo FetchBook(int id) =>
        AppService.GetService<IRestApiService>().GetAsync<BookInfo>("book/{id}", urlSegment: new() { { "id", id.ToString() } }).GetAwaiter().GetResult().Data;

    /// <summary>Opens the book the way the book list does and waits until it is loaded (or refused).</summary>
    private ReadingViewModel Open(BookInfo book)
    {
        // Remembers the top page, so that reopening waits for a new ReadingPage instance and does
        // not match the one already shown.
        var before = app.OnUi(() => app.CurrentPage);
        app.OnUi(() => AppService.GetService<INavigationService>().NavigateAsync<ReadingViewModel, BookInfo>(book));
        app.WaitFor(() => app.CurrentPage is ReadingPage page && page != before, "reading page");
        var viewModel = app.OnUi(() => ((ReadingPage)app.CurrentPage).ViewModel);
        // A refused book shows a dialog instead of finishing loading, so either ends the wait.
        app.WaitFor(() => viewModel.Initialized && !viewModel.IsLoading || DeviceScreen.Dialogs.Count > 0, "book loaded");
        return viewModel;
    }

    private string ResourceFolder(int id) => AppService.GetService<ILocalFileService>().GetReadingBookResourcePath(id.ToString());

    [Fact]
    public void AFreeBookOpensWithPagesParagraphsAndFavourite()
    {
        var user = app.Store.FindUser(LogIn());
        var vm = Open(FetchBook(1));
        // Page 1 of 2; setting PageIndex to 1 below gives PageNumber 2.
        Assert.Equal((1, 2), app.OnUi(() => (vm.PageNumber, vm.PageCount)));
        Assert.Equal("Mia puts a little seed in the ground.", app.OnUi(() => vm.BookPageInfo.ParagraphsList[0].Text));
        Assert.True(File.Exists(app.OnUi(() => vm.BookPageInfo.PageImage)));

        // Next page: the last page counts the book as read.
        UiThread.Invoke(() => vm.PageIndex = 1);
        Assert.Equal(2, app.OnUi(() => vm.PageNumber));
        // Reaching the last page must report the book as completed on the server.
        app.WaitFor(() => user.Completed.Contains(1), "reading reported");

        // Play the page: the paragraphs reach the speaker one by one, then it stops.
        UiThread.Invoke(() => vm.PlayCurrentPageCommand.Execute(null));
        // Right after the command the status is single-page play; it returns to Stop once every
        // paragraph has been spoken, within 30 s.
        Assert.Equal(PlayStatus.PlaySinglePage, app.OnUi(() => vm.PlayStatus));
        app.WaitFor(() => vm.PlayStatus == PlayStatus.Stop, "page played", 30000);

        // Favourite on, kept after reopening, then off.
        UiThread.Invoke(() => vm.CollectChangedCommand.Execute(null));
        app.WaitFor(() => vm.ReadingInfo.IsCollect, "favourite on");
        Assert.Contains(1, user.Favorites);
        UiThread.Invoke(() => vm.CloseCommand.Execute(null));
        app.WaitFor(() => app.CurrentPage is BookListPage, "back to list");
        var list = app.OnUi(() => ((BookListPage)app.CurrentPage).ViewModel);
        // The first user book tab is expected to list the favourite book.
        UiThread.Invoke(() => list.SelectUserBookTypeCommand.Execute(list.UserBookTypes[0]));
        app.WaitFor(() => list.GroupedBookList.SelectMany(g => g).Any(b => b.Id == 1), "favourites tab");
        vm = Open(FetchBook(1));
        // After reopening, the favourite state comes back from the server.
        Assert.True(app.OnUi(() => vm.ReadingInfo.IsCollect));
        UiThread.Invoke(() => vm.CollectChangedCommand.Execute(null));
        app.WaitFor(() => !vm.ReadingInfo.IsCollect, "favourite off");
        Assert.DoesNotContain(1, user.Favorites);
        // the favourites tab drops the book
        UiThread.Invoke(() => vm.CloseCommand.Execute(null));
        // Closing returns to the favourites tab, which must now be empty.
        app.WaitFor(() => app.CurrentPage is BookListPage && list.GroupedBookList.Count == 0, "favourites tab emptied");
    }

    [Fact]
    public void APaidBookIsRefusedWithoutATermAndOpensWithOne()
    {
        var phone = LogIn();
        var vm = Open(FetchBook(3));
        app.WaitFor(() => DeviceScreen.Dialogs.Count > 0, "refusal");
        var dialog = DeviceScreen.Dialogs.Last();
        Assert.Contains("权限", dialog.Message);
        UiThread.Invoke(() => dialog.Answer(0));
        app.WaitFor(() => app.CurrentPage is BookListPage, "page closed");
        // On refusal no reading info is set and no book.xml is extracted into the resource folder.
        Assert.Null(app.OnUi(() => vm.ReadingInfo));
        Assert.False(File.Exists(Path.Combine(ResourceFolder(3), "book.xml")));

        // With a term the book opens (its archive has a password).
        app.Store.Grant(phone, 1, 2, 30);
        vm = Open(FetchBook(3));
        Assert.Equal("We go to the zoo on Sunday.", app.OnUi(() => vm.BookPageInfo.ParagraphsList[0].Text));
    }

    [Fact]
    public void ANewVersionIsDownloadedAgain()
    {
        LogIn();
        Open(FetchBook(2));
        // A marker file shows whether the resource folder was replaced by a new download.
        var marker = Path.Combine(ResourceFolder(2), "marker");
        File.WriteAllText(marker, "");
        UiThread.Invoke(() => ((ReadingPage)app.CurrentPage).ViewModel.CloseCommand.Execute(null));
        app.WaitFor(() => app.CurrentPage is BookListPage, "back to list");

        // Same version: no download.
        Open(FetchBook(2));
        // The marker survives, so the unchanged version was not downloaded again.
        Assert.True(File.Exists(marker));
        UiThread.Invoke(() => ((ReadingPage)app.CurrentPage).ViewModel.CloseCommand.Execute(null));
        app.WaitFor(() => app.CurrentPage is BookListPage, "back to list");

        lock (app.Store.Lock)
        {
            var book = app.Store.D.Books.Find(b => b.Id == 2);
            // The version is a numeric string and is raised by one, for example "1" to "2".
            book.Version = (int.Parse(book.Version) + 1).ToString();
            app.Store.Save();
        }
        var vm = Open(FetchBook(2));
        // The marker is gone, so the folder was rebuilt from the new version's download.
        Assert.False(File.Exists(marker));
        Assert.Equal(2, app.OnUi(() => vm.PageCount));
    }
}
