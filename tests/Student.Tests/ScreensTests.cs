/*
 * Drives the logged-in app through the account screens and card activation end to end. Each test
 * logs in through the shared fixture and opens a screen by calling the navigation service on the
 * UI thread. It waits for the page or popup to be ready, then sets view-model properties, runs
 * commands and answers the dialogs that DeviceScreen records. Results are checked against screen
 * state and against the fixture's Store, which holds the server-side users and cards. All UI
 * access goes through app.OnUi and every wait goes through app.WaitFor with a short description.
 */
using System.Reflection;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Com.Ixnotec.SmartDialog.Student.Views;
using Stubs;
using StbImageSharp;
using Xunit;
using ZXing.Net.Maui.Controls;

namespace Student.Tests;

/// <summary>Account screens (J13-J17) and card activation (J21), opened through the navigation service.</summary>
[Collection("app")]
public class ScreensTests(AppFixture app)
{
    /// <summary>
    /// Clears dialogs and overlays left by an earlier test, so Answer and the overlay lookups only
    /// see what this test raises. The value returned by app.LogIn is used by the tests as the
    /// account, for example as the text the poster QR must decode to.
    /// </summary>
    private string LogIn(string password = "pass123")
    {
        // The lambda returns a throwaway 0 so that it has a result to give OnUi.
        app.OnUi(() => { DeviceScreen.Dialogs.Clear(); DeviceScreen.Overlays.Clear(); return 0; });
        return app.LogIn(password: password);
    }

    /// <summary>
    /// Password mode is switched on first so the Account and Password fields are the ones the login
    /// command uses. Reaching the book list is taken as proof that the login succeeded.
    /// </summary>
    private void LogInOnPage(string phone, string password)
    {
        app.OnUi(() =>
        {
            var vm = ((LoginPage)app.CurrentPage).ViewModel;
            vm.SwitchLoginTypeCommand.Execute("Password");
            vm.Account = phone;
            vm.Password = password;
            vm.AcceptAgreement = true;
            vm.LoginCommand.Execute(null);
            return 0;
        });
        app.WaitFor(() => app.CurrentPage is BookListPage, "book list");
    }

    /// <summary>
    /// The navigation task is started on the UI thread and discarded, not awaited, so the UI thread
    /// is not blocked. Callers then wait for the page or overlay with WaitFor.
    /// </summary>
    private void Open(Func<INavigationService, Task> navigate) =>
        app.OnUi(() => { _ = navigate(AppService.GetService<INavigationService>()!); return 0; });

    private T Page<T>() where T : Page
    {
        // A page only counts as ready once its binding context is a BaseViewModel with Initialized
        // set, so callers never read a view model that is still loading.
        app.WaitFor(() => app.CurrentPage is T { BindingContext: BaseViewModel { Initialized: true } }, typeof(T).Name);
        return app.OnUi(() => (T)app.CurrentPage);
    }

    private void Answer(string message, int button = 0)
    {
        // Dialogs are matched by their exact message, and the first open dialog with that text is
        // answered with the given button index, 0 by default.
        app.WaitFor(() => DeviceScreen.Dialogs.Any(d => d.Message == message), "alert " + message);
        app.OnUi(() => { DeviceScreen.Dialogs.First(d => d.Message == message).Answer(button); return 0; });
    }

    private void Run(System.Windows.Input.ICommand command) => app.OnUi(() => { command.Execute(null); return 0; });

    private static string DecodeQr(string file)
    {
        // Pixels are loaded as RGBA so they match the RGBA32 layout given to RGBLuminanceSource;
        // the method returns null when no barcode is found.
        var image = ImageResult.FromMemory(File.ReadAllBytes(file), ColorComponents.RedGreenBlueAlpha);
        var source = new ZXing.RGBLuminanceSource(image.Data, image.Width, image.Height, ZXing.RGBLuminanceSource.BitmapFormat.RGBA32);
        return new ZXing.BarcodeReaderGeneric().Decode(source)?.Text;
    }

    [Fact]
    public void J13_VoiceSettingsAreLoadedChosenAndKept()
    {
        LogIn();
        Open(n => n.NavigateAsync<VoiceSettingViewModel>());
        // The popup counts as loaded once the last overlay is a VoiceSettingPopup listing 4 voice
        // packages.
        app.WaitFor(() => DeviceScreen.Overlays.LastOrDefault()?.Owner is VoiceSettingPopup { ViewModel.VoicePackageItems.Count: 4 }, "voices");
        var vm = app.OnUi(() => ((VoiceSettingPopup)DeviceScreen.Overlays.Last().Owner).ViewModel);
        // The asserts that follow read SettingService without any wait, so these setters must
        // write through at once.
        app.OnUi(() =>
        {
            vm.TVoiceInfo = vm.VoicePackageItems.First(v => v.Key == "en_male_tom");
            vm.VoiceSpeed = 1.25;
            return 0;
        });
        Assert.Equal("en_male_tom", SettingService.TeacherVoice);
        // Choosing "en_male_tom" is expected to set TeacherGender to 1.
        Assert.Equal(1, SettingService.TeacherGender);
        Assert.Equal(1.25, SettingService.VoiceSpeed);
        // Picking a voice plays a sample, which shows up as the SpeakerFile being written.
        app.WaitFor(() => File.Exists(DeviceScreenFiles.SpeakerFile), "voice sample played");

        // Closing and reopening the popup shows that the chosen voice is stored and preselected.
        app.OnUi(() => { DeviceScreen.Overlays.Last().Close(); return 0; });
        Open(n => n.NavigateAsync<VoiceSettingViewModel>());
        app.WaitFor(() => DeviceScreen.Overlays.LastOrDefault()?.Owner is VoiceSettingPopup { ViewModel.TVoiceInfo.Key: "en_male_tom" }, "saved voice preselected");
    }

    [Fact]
    public void J14_PosterQrCodeIsTheAccountAndIsSavedToTheGallery()
    {
        var phone = LogIn();
        Open(n => n.NavigateAsync<MyPosterViewModel>());
        app.WaitFor(() => DeviceScreen.Overlays.LastOrDefault()?.Owner is MyPosterPopup, "poster");
        var popup = app.OnUi(() => (MyPosterPopup)DeviceScreen.Overlays.Last().Owner);
        // The generator view exposes the rendered QR code as an image file, which DecodeQr reads
        // back.
        var qr = app.OnUi(() => popup.Content.GetVisualTreeDescendants().OfType<BarcodeGeneratorView>().Single().ImageFile);
        Assert.Equal(phone, DecodeQr(qr));

        // The gallery folder may not exist before the first save, in which case the count starts
        // at 0.
        var before = Directory.Exists(DeviceScreenFiles.GalleryFolder) ? Directory.GetFiles(DeviceScreenFiles.GalleryFolder).Length : 0;
        var save = app.OnUi(() => popup.Content.GetVisualTreeDescendants().OfType<Label>().First(l => l.Text == "保存"));
        // SendTapped is found by reflection with both public and non-public flags and invoked with
        // the label as sender, which runs the same handler a real tap runs.
        var sendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)!;
        app.OnUi(() => sendTapped.Invoke(save.GestureRecognizers.OfType<TapGestureRecognizer>().Single(), new object[] { save, null }));
        app.WaitFor(() => DeviceScreen.Toasts.Contains("保存至相册成功"), "saved toast");
        // The newest file by write time is the one just saved, and the folder must have grown by
        // exactly one file.
        var saved = Directory.GetFiles(DeviceScreenFiles.GalleryFolder).OrderBy(File.GetLastWriteTimeUtc).Last();
        Assert.Equal(before + 1, Directory.GetFiles(DeviceScreenFiles.GalleryFolder).Length);
        Assert.Equal(phone, DecodeQr(saved));
    }

    [Fact]
    public void J15_AboutShowsTheVersionAndTheUpdateIsDownloaded()
    {
        LogIn();
        // 服务器的最新版本比已安装的新一版
        lock (app.Store.Lock) app.Store.D.AppVersion = 2;
        Open(n => n.NavigateAsync<AppAboutViewModel>());
        // Page only waits for initialization; the version message and the about text load
        // afterwards, hence the extra wait.
        var page = Page<AppAboutPage>();
        app.WaitFor(() => page.ViewModel.VersionMsg == "检测到新版本" && page.ViewModel.AboutInfos?.Contains("客服电话") == true, "about info");
        Assert.StartsWith("v", app.OnUi(() => page.ViewModel.CurrentVersion));

        // The intent count is taken first so that a newly started intent can be told apart from
        // earlier ones. The install request is expected to carry the package-archive MIME type and
        // a Data URI pointing to the downloaded file on disk.
        var intents = Android.Content.Context.StartedIntents.Count;
        Run(page.ViewModel.CheckVersionCommand);
        Answer("检测到新版本，现在更新吗？");
        app.WaitFor(() => Android.Content.Context.StartedIntents.Count > intents, "install request");
        var install = Android.Content.Context.StartedIntents.Last();
        Assert.Equal("application/vnd.android.package-archive", install.Type);
        Assert.True(File.Exists(new Uri(install.Data.ToString()).LocalPath));

        // 服务器的最新版本就是已安装的版本 (1)
        lock (app.Store.Lock) app.Store.D.AppVersion = 1;
        // Closing and reopening makes the about screen check again, now against server version 1.
        Run(page.ViewModel.CloseCommand);
        app.WaitFor(() => app.CurrentPage is not AppAboutPage, "about closed");
        Open(n => n.NavigateAsync<AppAboutViewModel>());
        page = Page<AppAboutPage>();
        app.WaitFor(() => page.ViewModel.VersionMsg == "已是最新版本", "up to date");
        Run(page.ViewModel.CheckVersionCommand);
        // When the versions match, checking gives a toast instead of a dialog.
        app.WaitFor(() => DeviceScreen.Toasts.Contains("已是最新版本"), "up to date toast");
    }

    [Fact]
    public async Task J16_HelpPagesOpenFromTheAccountPage()
    {
        LogIn();
        Open(n => n.NavigateAsync<MyAccountViewModel, bool>());
        var account = Page<MyAccountPage>().ViewModel;
        using var http = new HttpClient();
        // Each command is paired with the path its web page URL must end with. The URL is also
        // fetched with a plain HttpClient to show that the server answers it successfully.
        foreach (var (command, page) in new[] { (account.HelpCommand, "/doc/app_help.htm"), (account.FaqCommand, "/doc/faq.htm"),
                     (account.PointsHelpCommand, "/doc/level_help.htm"), (account.FeedbackCommand, "/api/app/feedback") })
        {
            Run(command);
            var web = Page<CommonWebPage>().ViewModel;
            Assert.EndsWith(page, app.OnUi(() => web.Url));
            Assert.True((await http.GetAsync(app.OnUi(() => web.Url))).IsSuccessStatusCode);
            // The account page must be back and initialized before the next command runs.
            Run(web.CloseCommand);
            Page<MyAccountPage>();
        }
    }

    [Fact]
    public void J17_ChangePasswordChecksAndThenLogsInWithTheNewOne()
    {
        // A known old password is used so the wrong-password case and the later re-login can be
        // checked.
        var phone = LogIn("oldpw123");
        Open(n => n.NavigateAsync<ChangePasswordViewModel>());
        var vm = Page<ChangePasswordPage>().ViewModel;
        Assert.True(app.OnUi(() => vm.IsWithPassword));

        // The three attempts build on each other. The first fails on the old password. The second
        // fixes it but breaks only the confirmation, and NewPassword keeps "newpw123" from the
        // first attempt. The third fixes the confirmation, so every field is valid.
        app.OnUi(() => { vm.OldPassword = "wrong999"; vm.NewPassword = "newpw123"; vm.ConfirmNewPassword = "newpw123"; return 0; });
        Run(vm.CompleteCommand);
        Answer("原密码错误");
        app.OnUi(() => { vm.OldPassword = "oldpw123"; vm.ConfirmNewPassword = "other123"; return 0; });
        Run(vm.CompleteCommand);
        Answer("两次填写的新密码不一致");
        app.OnUi(() => vm.ConfirmNewPassword = "newpw123");
        Run(vm.CompleteCommand);
        Answer("密码修改成功");
        app.WaitFor(() => app.CurrentPage is BookListPage, "back to the book list");

        // The login page is reloaded directly from App, and logging in through the form with the
        // new password proves the change reached the server.
        app.OnUi(() => { ((Com.Ixnotec.SmartDialog.Student.App)Application.Current!).LoadLoginPage(); return 0; });
        app.WaitFor(() => app.CurrentPage is LoginPage { ViewModel.Initialized: true }, "login page");
        LogInOnPage(phone, "newpw123");
    }

    [Fact]
    public async Task J17_DeleteAccountReturnsToTheLoginPage()
    {
        var phone = LogIn();
        Open(n => n.NavigateAsync<ChangePasswordViewModel>());
        var vm = Page<ChangePasswordPage>().ViewModel;
        Run(vm.DeleteAccountCommand);
        // The confirmation is answered by taking the last dialog with button 0, without matching
        // its text.
        app.WaitFor(() => DeviceScreen.Dialogs.Any(), "confirmation");
        app.OnUi(() => { DeviceScreen.Dialogs.Last().Answer(0); return 0; });
        app.WaitFor(() => app.CurrentPage is LoginPage, "login page");
        // Deleting the account must remove the user from the Store and leave no LoginInfo rows in
        // the local database.
        Assert.Null(app.Store.FindUser(phone));
        Assert.Empty(await AppService.GetService<IDatabaseService>()!.GetTableDataList<Com.Ixnotec.SmartDialog.Student.Models.LoginInfo>());
    }

    [Fact]
    public void J21_ActivateCardByNumberOnceThenByScanningItsCode()
    {
        var phone = LogIn();
        app.Store.AddCard("CARD0001", "pw1234", 1, 100);
        app.Store.AddCard("CARD0002", "pw5678", 1, 50);
        // The balance is read before any activation: it should rise by 100 after the first card
        // and by 150 after both.
        var balance = app.Store.FindUser(phone).Balance;
        Open(n => n.NavigateAsync<MyAccountViewModel, bool>());
        Run(Page<MyAccountPage>().ViewModel.ActivateCardCommand);
        var vm = Page<ActivateCardPage>().ViewModel;

        app.OnUi(() => { vm.CardNumber = "CARD0001"; vm.CardPassword = "pw1234"; return 0; });
        Run(vm.CompleteCommand);
        Answer("开卡成功");
        // The number field being emptied marks the end of a successful activation.
        app.WaitFor(() => vm.CardNumber == "", "fields cleared");
        Assert.Equal(balance + 100, app.Store.FindUser(phone).Balance);
        // The locally held LoginInfo.Current must show the same new balance as the server.
        Assert.Equal(balance + 100, app.OnUi(() => Com.Ixnotec.SmartDialog.Student.Models.LoginInfo.Current.UserInfo.RightInfo.Balance));
        // Using the same card a second time is refused, and the balance stays at +100.
        app.OnUi(() => { vm.CardNumber = "CARD0001"; vm.CardPassword = "pw1234"; return 0; });
        Run(vm.CompleteCommand);
        Answer("该卡已被使用");
        Assert.Equal(balance + 100, app.Store.FindUser(phone).Balance);

        // Scan: the camera sees a photo of the second card's QR code.
        var photo = app.OnUi(() => new BarcodeGeneratorView { Value = "CARD0002:pw5678" }.ImageFile);
        // The generated QR image of "CARD0002:pw5678" is given to the camera as its photo. It is
        // reset in finally so later scans find no code.
        DeviceScreen.PhotoFile = photo;
        try
        {
            Run(vm.ScanCodeCommand);
            // A scan asks for confirmation before activating, and the test stays on
            // ActivateCardPage afterwards.
            Answer("确定开此卡进行充值码？");
            Answer("开卡成功");
        }
        finally
        {
            DeviceScreen.PhotoFile = null;
        }
        Assert.Equal(balance + 150, app.Store.FindUser(phone).Balance);
        Assert.IsType<ActivateCardPage>(app.OnUi(() => app.CurrentPage));
    }

    [Fact]
    public void J21_ScanWithoutACodeGivesTheToast()
    {
        LogIn();
        Open(n => n.NavigateAsync<ActivateCardViewModel, bool>());
        var vm = Page<ActivateCardPage>().ViewModel;
        // No PhotoFile is set here, so the scan page opens and finds nothing.
        Run(vm.ScanCodeCommand);
        var scan = Page<CodeScanPage>();
        Assert.Equal("充值卡码", app.OnUi(() => scan.ViewModel.Title));
        var reader = app.OnUi(() => scan.FindByName<CameraBarcodeReaderView>("barcodeReader"));
        // The barcode reader is attached to a window while the scan page is shown and detached
        // once it closes.
        Assert.NotNull(app.OnUi(() => reader.Window));
        Run(scan.ViewModel.CloseCommand);
        app.WaitFor(() => DeviceScreen.Toasts.Contains("扫码失败，可以尝试输入卡号"), "scan failed toast");
        Assert.Null(app.OnUi(() => reader.Window));
    }

    [Fact]
    public void J21_MalformedCardNumberIsRefusedBeforeAnyRequest()
    {
        LogIn();
        // The card exists in the Store, so the refusal must come from the format check on the
        // client; UsedBy stays 0 because no request was made.
        var card = app.Store.AddCard("AB-12", "pw1234", 1, 100);
        Open(n => n.NavigateAsync<ActivateCardViewModel, bool>());
        var vm = Page<ActivateCardPage>().ViewModel;
        app.OnUi(() => { vm.CardNumber = "AB-12"; vm.CardPassword = "pw1234"; return 0; });
        Run(vm.CompleteCommand);
        Answer("卡号或密码格式不正确");
        Assert.Equal(0, card.UsedBy);
    }
}
