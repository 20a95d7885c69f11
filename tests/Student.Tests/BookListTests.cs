/*
 * Tests for the book list page: categories and level groups after a password login, search through
 * the popup, the local list cache keyed by the server's book version, and auto-login on restart.
 * Each test logs in a new user through the fixture and reads the view model on the UI thread.
 * Server data changes are made on the stub store under its lock, followed by Save. Relaunching
 * with keepData reuses the last install's data, which both auto-login and the cache depend on.
 */
using System.Reflection;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Com.Ixnotec.SmartDialog.Student.Views;
using Stubs;
using Syncfusion.Maui.ListView;
using Xunit;

namespace Student.Tests;

[Collection("app")]
public class BookListTests(AppFixture app)
{
    /// <summary>
    /// Valid only while the book list is the top page; otherwise the cast throws.
    /// </summary>
    private BookListPage Page => (BookListPage)app.CurrentPage;

    /// <summary>New user, password login, then the book list with its first category shown.</summary>
    private BookListViewModel LoginToBookList()
    {
        app.LogIn();
        // Waits for at least one group with loading finished, so the first category's books are
        // present.
        app.WaitFor(() => app.CurrentPage is BookListPage { ViewModel: { GroupedBookList.Count: > 0, IsLoading: false } }, "book list");
        return app.OnUi(() => Page.ViewModel);
    }

    /// <summary>Titles shown, read on the UI thread (inside WaitFor or OnUi).</summary>
    private static List<string> Titles(BookListViewModel vm) => vm.GroupedBookList.SelectMany(g => g).Select(b => b.Title).ToList();

    private BookListViewModel AutoLoginToBookList()
    {
        // keepData starts again on the saved login and cache, so the app is expected to skip the
        // login page.
        app.Launch(keepData: true);
        app.WaitFor(() => app.CurrentPage is BookListPage { ViewModel: { GroupedBookList.Count: > 0, IsLoading: false } }, "book list after auto-login");
        return app.OnUi(() => Page.ViewModel);
    }

    [Fact]
    public void J7_CategoriesListedBooksGroupedAndCompletedMarked()
    {
        var vm = LoginToBookList();
        Assert.Equal(new[] { "免费体验", "自研绘本", "新概念英语" }, app.OnUi(() => vm.Categories.Select(c => c.Label).ToArray()));
        // The first category shows exactly these two titles, in this order.
        Assert.Equal(new[] { "The Little Seed", "My Red Kite" }, app.OnUi(() => Titles(vm)));

        // the server marks book 3 read for this user
        var phone = LoginInfo.Current.UserInfo.Account;
        // Edits to the shared store take its lock, and Save then persists them.
        lock (app.Store.Lock) app.Store.FindUser(phone).Completed.Add(3);
        app.Store.Save();
        app.OnUi(() => { vm.SelectBookTypeCommand.Execute(vm.Categories[1]); return 0; });
        app.WaitFor(() => vm.GroupedBookList.SelectMany(g => g).Any(b => b.Id == 3), "category 自研绘本");
        // The completed flag is waited for separately, because it can show up after the book
        // itself.
        app.WaitFor(() => vm.GroupedBookList.SelectMany(g => g).Single(b => b.Id == 3).Completed, "completed mark");
        Assert.True(app.OnUi(() => vm.Categories[1].IsSelected && !vm.Categories[0].IsSelected));
        // Books 3 and 4 sit in one level-2 group, whose label also carries their count; only book
        // 3 is marked completed.
        Assert.Equal(new[] { "L2 (2本)" }, app.OnUi(() => vm.GroupedBookList.Select(g => g.ToString()).ToArray()));
        Assert.False(app.OnUi(() => vm.GroupedBookList[0].Single(b => b.Id == 4).Completed));
    }

    [Fact]
    public void J8_SearchFromThePopup()
    {
        var vm = LoginToBookList();
        // the search icon opens the popup bound to the view model
        app.OnUi(() =>
        {
            // The search icon is found as the only Image in the first child grid of the page
            // content, so this lookup depends on that layout.
            var search = ((Grid)((Grid)Page.Content).Children[0]).Children.OfType<Image>().Single();
            var tap = search.GestureRecognizers.OfType<TapGestureRecognizer>().Single();
            // Raises the tap through the recognizer's SendTapped by reflection, which runs the
            // same handler as a real tap.
            typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)!
                .Invoke(tap, new object[] { search, null });
            return 0;
        });
        app.WaitFor(() => DeviceScreen.Overlays.Any(o => o.Owner is SearchBooksPopup), "search popup");
        var entry = app.OnUi(() => DeviceScreen.Overlays.Select(o => o.Owner).OfType<SearchBooksPopup>().Last().FindByName<Entry>("_entry"));

        // Setting Text and then raising Completed acts like pressing enter in the entry, which
        // runs the search.
        app.OnUi(() => { entry.Text = "kite"; entry.SendCompleted(); return 0; });
        app.WaitFor(() => Titles(vm).SequenceEqual(new[] { "My Red Kite" }), "search result");

        app.OnUi(() => { entry.Text = "dragon"; entry.SendCompleted(); return 0; });
        app.WaitFor(() => vm.GroupedBookList.Count == 0, "no result");
        // An empty result clears the groups and also shows a toast.
        Assert.Contains("没有找到相关绘本", DeviceScreen.Toasts);

        // an empty keyword asks nothing (the server would answer none) and shows the category again
        app.OnUi(() => { vm.SearchText = ""; vm.SearchBookCommand.Execute(null); return 0; });
        app.WaitFor(() => Titles(vm).SequenceEqual(new[] { "The Little Seed", "My Red Kite" }), "category books again");
        app.OnUi(() => { DeviceScreen.Overlays.ToList().ForEach(o => o.Close()); return 0; });
    }

    [Fact]
    public void BookListIsCachedUntilTheBookVersionChanges()
    {
        LoginToBookList();
        // Book 90 is added to category 1, level 2, without raising BookVersion.
        lock (app.Store.Lock) app.Store.D.Books.Add(new Stubs.Server.Book { Id = 90, CategoryId = 1, Level = 2, OrderNum = 3, Title = "The Moon Boat", Keywords = "moon" });
        app.Store.Save();
        try
        {
            // quit and start, same version: the list comes from the local cache
            var vm = AutoLoginToBookList();
            // With the version unchanged, the relaunched list comes from the cache and lacks the
            // new book.
            Assert.DoesNotContain("The Moon Boat", app.OnUi(() => Titles(vm)));

            // Raising the version makes the next load fetch the list again and store the new
            // version in the settings.
            lock (app.Store.Lock) app.Store.D.BookVersion++;
            app.Store.Save();
            app.OnUi(() => { vm.LoadingDataCommand.Execute(null); return 0; });
            app.WaitFor(() => Titles(vm).Contains("The Moon Boat"), "refreshed cache");
            Assert.Equal(app.Store.D.BookVersion, SettingService.BookListVesion);

            // a group tap expands it and collapses the others
            var groups = app.OnUi(() => vm.GroupedBookList.ToList());
            // After the refresh, only the first group starts expanded.
            Assert.Equal(new[] { true, false }, groups.Select(g => g.IsExpanded));
            app.OnUi(() => { Page.FindByName<SfListView>("groupListView").RaiseItemTapped(groups[1]); return 0; });
            Assert.Equal(new[] { false, true }, app.OnUi(() => groups.Select(g => g.IsExpanded).ToArray()));
            // the list still follows the view model afterwards
            app.OnUi(() => { vm.SelectBookTypeCommand.Execute(vm.Categories[2]); return 0; });
            app.WaitFor(() => Titles(vm).SequenceEqual(new[] { "At the Bookshop" }), "category 新概念英语");
            // The list view must be bound to the same collection instance that the view model
            // holds.
            Assert.Same(app.OnUi(() => vm.GroupedBookList), app.OnUi(() => Page.FindByName<SfListView>("groupListView").ItemsSource));
        }
        finally
        {
            // Removes book 90 and raises the version again, so caches from this test are refetched
            // by later tests.
            lock (app.Store.Lock) { app.Store.D.Books.RemoveAll(b => b.Id == 90); app.Store.D.BookVersion++; }
            app.Store.Save();
        }
    }

    [Fact]
    public void J1_AutoLoginLandsOnTheBookList()
    {
        LoginToBookList();
        AutoLoginToBookList();
        // The book list must be the navigation root, not a page pushed on top of login.
        Assert.IsType<BookListPage>(app.OnUi(() => ((NavigationPage)app.Activity.MauiWindow.Page).RootPage));
    }
}
