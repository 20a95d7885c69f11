/*
 * Tests of the student app's account page and the pages it opens, all in the "app" collection and
 * so sharing one AppFixture with its fake server store and DeviceScreen. Every test logs in with
 * its own phone number, so users never collide in the shared store, and then opens the account
 * page through OpenAccount. The tests act the way a user would: they run view-model commands on
 * the UI thread, answer alerts and action sheets through Answer, and read popups from
 * DeviceScreen.Overlays. Anything that finishes asynchronously is awaited with app.WaitFor, and UI
 * state is read back through app.OnUi.
 */
using System.Reflection;
using Com.Ixnotec.SmartDialog.Student;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Com.Ixnotec.SmartDialog.Student.Views;
using Stubs;
using Stubs.Server;
using Xunit;

namespace Student.Tests;

/// <summary>Account page (J11, J12, J18, J19, J20), recharge records (J24), unpaid orders (J25).</summary>
[Collection("app")]
public class AccountTests(AppFixture app)
{
    /// <summary>
    /// The one password for every user these tests create and log in with.
    /// </summary>
    private const string Pwd = "pass123";

    [Fact]
    public void J11_AccountPageShowsProfileAndRights()
    {
        app.Store.AddUser("13800001101", Pwd, "小明");
        app.Store.Grant("13800001101", 1, 2, 30);
        // The points expire in five days, and the page is expected to show label2 for that; it is
        // awaited below as the points warning.
        app.Store.SetPoints("13800001101", 500, DateTime.Today.AddDays(5));
        app.LogIn("13800001101", Pwd);
        // a minute used after login (one dialogue turn): the page shows the rights of now
        app.Store.FindUser("13800001101").Balance -= 1;
        var vm = OpenAccount();
        var page = app.OnUi(() => (MyAccountPage)app.CurrentPage);
        // label1 masks the middle four digits, so 13800001101 becomes 138****1101.
        Assert.Equal("138****1101", app.OnUi(() => page.FindByName<Label>("label1").Text));
        Assert.Equal("小明", app.OnUi(() => vm.UserName));
        app.WaitFor(() => page.FindByName<Label>("label2").IsVisible, "points warning");
        // 59 is the store's balance minus the minute taken after login. The wait times out if the
        // page keeps the rights read at login instead of reading them again.
        app.WaitFor(() => LoginInfo.Current.UserInfo.RightInfo.Balance == 59, "rights read again");
        var right = app.OnUi(() => LoginInfo.Current.UserInfo.RightInfo);
        Assert.Equal(500, right.Points);
        // BalanceDisplay is formatted text split into spans, so the spans are joined before the
        // Contains checks, which may span several pieces.
        var shown = app.OnUi(() => string.Concat(right.BalanceDisplay.Spans.Select(s => s.Text)));
        Assert.Contains("到期", shown);
        Assert.Contains("可用时长: 59分钟", shown);

        // 等级弹框
        UiThread.Invoke(() => Tap(page.FindByName<Label>("levelInfoBtn")));
        // The level popup is an overlay on DeviceScreen, and Texts collects every label and button
        // text inside it.
        app.WaitFor(() => DeviceScreen.Overlays.Any(o => Texts(o.Content).Contains("当前等级")), "level popup");
        // Closing the overlay keeps it from staying on the shared DeviceScreen for later tests.
        UiThread.Invoke(() => DeviceScreen.Overlays.Last().Close());
    }

    [Fact]
    public void J12_RenameAndChangeAvatar()
    {
        app.LogIn("13800001102", Pwd);
        var vm = OpenAccount();
        // Both steps run in one UI-thread call, and the rename is checked in the store because it
        // reaches the server asynchronously.
        UiThread.Invoke(() => { vm.UserName = "新名字abc"; vm.ConfirmCommand.Execute(null); });
        app.WaitFor(() => app.Store.FindUser("13800001102").Name == "新名字abc", "renamed");

        // 头像: 从相册选择一张 PNG
        var png = Path.Combine(Path.GetTempPath(), "avatar_test.png");
        File.WriteAllBytes(png, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
        // The album picker hands back DeviceScreen.PhotoFile, so this file is what gets uploaded.
        DeviceScreen.PhotoFile = png;
        UiThread.Invoke(() => vm.ResetHeadImageCommand.Execute(null));
        // This picks the album entry in the action sheet that the avatar command opens.
        Answer("从相册选择");
        app.WaitFor(() => LoginInfo.Current.UserInfo.AvatarUrl.Contains("/files/avatars/"), "new avatar");
        var url = app.OnUi(() => LoginInfo.Current.UserInfo.AvatarUrl);
        using var http = new HttpClient();
        // The downloaded bytes must equal the file, which shows the server kept the upload
        // unchanged.
        Assert.Equal(File.ReadAllBytes(png), http.GetByteArrayAsync(url).Result);

        // 重启后用户名仍在
        app.Launch(keepData: true);
        app.WaitFor(() => app.CurrentPage is BookListPage && LoginInfo.Current?.UserInfo?.UserName == "新名字abc", "name kept after restart");
    }

    [Fact]
    public void NameRuleRefusesAOneLetterName()
    {
        app.LogIn("13800001103", Pwd);
        var vm = OpenAccount();
        // A single letter breaks the 2–15 character rule, so an alert should be shown instead of a
        // rename.
        UiThread.Invoke(() => { vm.UserName = "a"; vm.ConfirmCommand.Execute(null); });
        Answer("确定", "用户名只能由2-15个汉字、字母、数字组成");
        // The name is still the default one, 用户 followed by the phone's last four digits, so
        // nothing reached the server.
        Assert.Equal("用户1103", app.Store.FindUser("13800001103").Name);
    }

    [Fact]
    public void AFailedUploadSaysSo()
    {
        app.LogIn("13800001104", Pwd);
        var vm = OpenAccount();
        var bad = Path.Combine(Path.GetTempPath(), "avatar_test.txt");
        // Text content is not an image, so the upload fails.
        File.WriteAllText(bad, "not an image");
        DeviceScreen.PhotoFile = bad;
        UiThread.Invoke(() => vm.ResetHeadImageCommand.Execute(null));
        Answer("从相册选择");
        app.WaitFor(() => DeviceScreen.Toasts.Contains("设置头像失败"), "failure toast");
        // After the failure the avatar stays the default file name.
        Assert.Equal("avatar_default.png", app.OnUi(() => LoginInfo.Current.UserInfo.AvatarUrl));
    }

    [Fact]
    public void J18_ClearCacheRemovesChatHistoryAndBookCache()
    {
        app.LogIn("13800001105", Pwd);
        var vm = OpenAccount();
        // This four-byte file stands in for a voice message; it is referenced by the history row
        // below and should be deleted by the cache clear.
        var voice = Path.Combine(Path.GetTempPath(), "voice_test.pcm");
        File.WriteAllBytes(voice, new byte[4]);
        var db = AppService.GetService<IDatabaseService>();
        var userId = app.OnUi(() => LoginInfo.Current.Id);
        db.Insert(new AIChatRecentItem { UserId = userId, BookId = 1, Title = "book" }).Wait();
        db.Insert(new AIChatHistoryItem { UserId = userId, BookId = 1, VoiceFile = voice, TextContent = "hi" }).Wait();
        // A nonzero version lets the test see the book cache being reset to 0.
        SettingService.BookListVesion = 3;

        UiThread.Invoke(() => vm.ClearCacheCommand.Execute(null));
        Answer("删除");
        // The test also waits for IsLoading to turn false, so the file and database checks run
        // only after the clear has finished.
        app.WaitFor(() => SettingService.BookListVesion == 0 && !vm.IsLoading, "cache cleared");
        Assert.False(File.Exists(voice));
        Assert.Empty(db.GetChatRecentItems().Result);
        Assert.Empty(db.GetChatHistoryItems(1).Result);
    }

    [Fact]
    public void J19_LogOutShowsLoginAndTheNextStartStaysThere()
    {
        app.LogIn("13800001106", Pwd);
        var vm = OpenAccount();
        UiThread.Invoke(() => vm.LogoffCommand.Execute(null));
        Answer("退出");
        app.WaitFor(() => app.CurrentPage is LoginPage, "login page");
        // An empty token list shows the logout also revoked the session on the server.
        Assert.Empty(app.Store.FindUser("13800001106").Tokens);

        app.Launch(keepData: true);
        // After the restart the page must settle (initialized and not loading) while still on
        // LoginPage, which shows no automatic login took place.
        app.WaitFor(() => app.CurrentPage is LoginPage { ViewModel: { Initialized: true, IsLoading: false } }, "login page after restart");
    }

    [Fact]
    public void J20_AutoRenewalIsShownAndCanBeCancelled()
    {
        var user = app.Store.AddUser("13800001107", Pwd);
        // Direct edits to the store's data are done under its Lock and then saved, as in the other
        // tests here.
        lock (app.Store.Lock)
        {
            user.Renewal = new Renewal { State = 1, Start = DateTime.Today, End = DateTime.Today.AddMonths(1) };
            app.Store.Save();
        }
        app.LogIn("13800001107", Pwd);
        var vm = OpenAccount();
        app.WaitFor(() => vm.IsRenewalUser, "renewal state");
        UiThread.Invoke(() => vm.OpenRenewalInfoCommand.Execute(null));
        app.WaitFor(() => DeviceScreen.Overlays.Any(o => Texts(o.Content).Contains("取消自动续费")), "renewal details");
        UiThread.Invoke(() => vm.CancelRenewalCommand.Execute(null));
        app.WaitFor(() => !vm.IsRenewalUser && !vm.IsRenewalInfoOpen, "cancelled");
        // The cancel must reach the store: State goes from 1 to 0.
        Assert.Equal(0, user.Renewal.State);
    }

    [Fact]
    public void J24_RecordsShowPayTypeAndDurations()
    {
        app.Store.AddUser("13800001108", Pwd);
        app.Store.Grant("13800001108", 1, 2, 30);
        app.LogIn("13800001108", Pwd);
        var records = OpenRecords(OpenAccount());
        // The expiry date is expected to begin with a year starting with 2, and the second record
        // is the gift of one hour.
        Assert.Contains(records, r => r.DisplayPayType == "开卡充值(固定期限)" && r.DisplayDuration == "+30天" && r.DisplayRemainingDuration.StartsWith("到期时间 2"));
        Assert.Contains(records, r => r.DisplayPayType == "系统赠送(可用时长)" && r.DisplayDuration == "+1小时");
        // label1 stays hidden while there are records.
        Assert.False(app.OnUi(() => app.CurrentPage.FindByName<Label>("label1").IsVisible));
    }

    [Fact]
    public void RecordsOfAUserWithoutAnyShowTheEmptyText()
    {
        var user = app.Store.AddUser("13800001109", Pwd);
        lock (app.Store.Lock)
        {
            // This removes every record of the user, including any that AddUser created, so the
            // list comes back empty.
            app.Store.D.Records.RemoveAll(r => r.UserId == user.Id);
            app.Store.Save();
        }
        app.LogIn("13800001109", Pwd);
        Assert.Empty(OpenRecords(OpenAccount()));
        app.WaitFor(() => app.CurrentPage.FindByName<Label>("label1") is { IsVisible: true, Text: "没有充值记录" }, "empty text");
    }

    [Fact]
    public void J25_UnpaidOrdersListDetailsAndNothingCheckedIsRefused()
    {
        var me = app.Store.AddUser("13800001110", Pwd);
        var other = app.Store.AddUser("13800001111", Pwd, "小红");
        lock (app.Store.Lock)
        {
            var goods = app.Store.D.Goods.First();
            app.Store.NewOrder(me, goods, 1, 0);
            app.Store.NewOrder(other, goods, 2, 0).ForwardTo = me.Id;
            app.Store.Save();
        }
        app.LogIn("13800001110", Pwd);
        var account = OpenAccount();
        UiThread.Invoke(() => account.SystemOrderCommand.Execute(null));
        app.WaitFor(() => app.CurrentPage is SystemOrderListPage { ViewModel: { Initialized: true, IsLoading: false } }, "orders page");
        var vm = app.OnUi(() => ((SystemOrderListPage)app.CurrentPage).ViewModel);
        var orders = app.OnUi(() => vm.UnpaidOderInfoItems);
        // Two orders are expected: my own unpaid one and the forwarded one.
        Assert.Equal(2, orders.Count);
        Assert.Contains(orders, o => o.Own && o.OrderStateString == "未支付");
        Assert.Contains(orders, o => !o.Own && o.OrderStateString == "代付" && o.MaskedAccount == "138****1111");

        // 行模板: 代付订单可勾选, 手机号打码
        var forwarded = orders.First(o => !o.Own);
        var row = app.OnUi(() =>
        {
            // The row template is built directly, with the forwarded order as its context, to
            // check the checkbox and the masked number without scrolling a list.
            var v = (View)((DataTemplate)app.CurrentPage.Resources["recordTemplate"]).CreateContent();
            v.BindingContext = forwarded;
            return v;
        });
        Assert.True(app.OnUi(() => row.FindByName<CheckBox>("checkBox1").IsVisible));
        Assert.Contains("138****1111", app.OnUi(() => Texts(row)));

        // 详情
        UiThread.Invoke(() => vm.ShowDetailsCommand.Execute(forwarded));
        app.WaitFor(() => DeviceScreen.Overlays.Any(o => Texts(o.Content).Contains("下单人：小红")), "details popup");
        UiThread.Invoke(() => DeviceScreen.Overlays.Last().Close());

        // 未勾选订单 → 拒绝
        UiThread.Invoke(() => vm.CompleteCommand.Execute(null));
        Answer("确定", "请选择要支付的订单");
        // The page is still bound to the same view model, so the refusal did not navigate away.
        Assert.Same(vm, app.OnUi(() => app.CurrentPage.BindingContext));
    }

    private MyAccountViewModel OpenAccount()
    {
        // Navigation runs on the UI thread, and the wait for ViewModel.Initialized makes sure the
        // page has loaded before it is used.
        UiThread.Invoke(() => AppService.GetService<INavigationService>().NavigateAsync<MyAccountViewModel, bool>());
        app.WaitFor(() => app.CurrentPage is MyAccountPage { ViewModel.Initialized: true }, "account page");
        return app.OnUi(() => ((MyAccountPage)app.CurrentPage).ViewModel);
    }

    private List<GoodsRecordItem> OpenRecords(MyAccountViewModel account)
    {
        UiThread.Invoke(() => account.RechargeRecordCommand.Execute(null));
        // The records are ready once GoodsRecordItems is set and loading has stopped; only then is
        // the list returned.
        app.WaitFor(() => app.CurrentPage is RechargeRecordPage { ViewModel: { GoodsRecordItems: not null, IsLoading: false } }, "records");
        return app.OnUi(() => ((RechargeRecordPage)app.CurrentPage).ViewModel.GoodsRecordItems);
    }

    /// <summary>Answers the alert or action sheet offering the button (and showing the message, if given).</summary>
    private void Answer(string button, string message = null)
    {
        // A dialog matches when it offers the button and, if a message was given, shows exactly
        // that message.
        bool Match(Dialog d) => d.Buttons.Contains(button) && (message == null || d.Message == message);
        app.WaitFor(() => DeviceScreen.Dialogs.Any(Match), "dialog " + (message ?? button));
        UiThread.Invoke(() =>
        {
            // Last picks the newest matching dialog if more than one is open, and it is answered
            // with the button's index.
            var d = DeviceScreen.Dialogs.Last(Match);
            d.Answer(d.Buttons.ToList().IndexOf(button));
        });
    }

    private static void Tap(View view)
    {
        // SendTapped is found by reflection with both public and non-public flags, then invoked
        // with the view on each tap recognizer. A view without tap recognizers gets no calls.
        var send = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>()) send.Invoke(tap, new object[] { view, null });
    }

    /// <summary>
    /// The walk is depth-first: a Label or Button adds its own text, which may be null, and then
    /// the texts of its visual children follow; other elements add only their children's texts.
    /// </summary>
    private static List<string> Texts(Element e) =>
        (e is Label l ? new List<string> { l.Text } : e is Button b ? new List<string> { b.Text } : new List<string>())
        .Concat(((IVisualTreeElement)e).GetVisualChildren().OfType<Element>().SelectMany(Texts)).ToList();
}
