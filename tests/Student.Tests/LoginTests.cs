/*
 * Tests for the login page: password login, SMS-code login that creates an account, a password
 * reset by code, the agreement page, and refused input. StartAtLogin launches a fresh install,
 * waits for the page to be initialized and ticks the agreement. Commands and property sets run on
 * the UI thread through Run or UiThread.Invoke, and each result is then awaited with WaitFor or
 * read from an alert. SMS codes are read back from the stub store, which records the last code
 * sent to each number.
 */
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Com.Ixnotec.SmartDialog.Student.Views;
using Stubs;
using Xunit;

namespace Student.Tests;

[Collection("app")]
public class LoginTests(AppFixture app)
{
    private LoginViewModel StartAtLogin()
    {
        app.Launch();
        app.WaitFor(() => app.CurrentPage is LoginPage { ViewModel: { Initialized: true, IsLoading: false } }, "login page");
        var viewModel = app.OnUi(() => ((LoginPage)app.CurrentPage).ViewModel);
        // Ticked here, so that only a test checking the agreement has to untick it.
        UiThread.Invoke(() => viewModel.AcceptAgreement = true);
        return viewModel;
    }

    /// <summary>
    /// Runs the command on the UI thread; any async work it starts may still be running afterwards,
    /// so callers wait on the outcome.
    /// </summary>
    private void Run(System.Windows.Input.ICommand command, object parameter = null) => UiThread.Invoke(() => command.Execute(parameter));

    private string AnswerAlert()
    {
        // Answers the newest alert with button 0 and returns its text for assertions.
        app.WaitFor(() => DeviceScreen.Dialogs.Count > 0, "alert");
        var dialog = app.OnUi(() => DeviceScreen.Dialogs.Last());
        UiThread.Invoke(() => dialog.Answer(0));
        return dialog.Message;
    }

    private void PasswordLogin(LoginViewModel viewModel, string phone, string password)
    {
        // Switches to password mode, with "Password" as the parameter, before the fields are
        // filled.
        Run(viewModel.SwitchLoginTypeCommand, "Password");
        UiThread.Invoke(() => { viewModel.Account = phone; viewModel.Password = password; });
        Run(viewModel.LoginCommand);
    }

    [Fact]
    public void LogInWithPhoneAndPassword()
    {
        app.Store.AddUser("13900000001", "secret1");
        PasswordLogin(StartAtLogin(), "13900000001", "secret1");
        app.WaitFor(() => app.CurrentPage is BookListPage, "book list");
    }

    [Fact]
    public void AnUnknownNumberLogsInWithAnSmsCodeAsANewAccount()
    {
        var viewModel = StartAtLogin();
        UiThread.Invoke(() => viewModel.Account = "13900000002");
        Run(viewModel.SendCodeCommand);
        // The countdown text and the disabled send button together show that the code request went
        // through.
        app.WaitFor(() => viewModel.CodeButtonText.EndsWith("秒后重发") && !viewModel.CanSendCode, "countdown");
        UiThread.Invoke(() => viewModel.LoginCode = app.Store.LastSmsCode("13900000002"));
        Run(viewModel.LoginCommand);
        app.WaitFor(() => app.CurrentPage is BookListPage, "book list");
        // A number that was unknown before must exist in the store after logging in by code.
        Assert.NotNull(app.Store.FindUser("13900000002"));
    }

    [Fact]
    public void ForgotPasswordSetsANewPasswordWithAnSmsCode()
    {
        app.Store.AddUser("13900000003", "old-pass");
        var viewModel = StartAtLogin();
        Run(viewModel.SwitchLoginTypeCommand, "Password");
        // The new password is typed before reset mode is entered, and the reset then sets it once
        // the code is accepted.
        UiThread.Invoke(() => { viewModel.Account = "13900000003"; viewModel.Password = "new-pass"; });
        Run(viewModel.ResetPasswordCommand);
        // Reset switches the page to verification-code mode with the reset flag on.
        app.WaitFor(() => viewModel.IsResettingPassword && viewModel.CurrentLoginType == LoginType.VerifyCode, "reset mode");
        Run(viewModel.SendCodeCommand);
        app.WaitFor(() => app.Store.LastSmsCode("13900000003") != null, "code sent");
        UiThread.Invoke(() => viewModel.LoginCode = app.Store.LastSmsCode("13900000003"));
        Run(viewModel.LoginCommand);
        Assert.Contains("新密码已设置", AnswerAlert());
        PasswordLogin(viewModel, "13900000003", "new-pass");
        app.WaitFor(() => app.CurrentPage is BookListPage, "book list");
    }

    [Fact]
    public void TheAgreementOpensItsPage()
    {
        var viewModel = StartAtLogin();
        Run(viewModel.AgreementCommand, "1");
        app.WaitFor(() => app.CurrentPage is CommonWebPage { ViewModel.Url: not null }, "agreement page");
        // Parameter "1" must open a web page whose URL contains the user agreement document.
        Assert.Contains("doc/user_agreement.htm", app.OnUi(() => ((CommonWebPage)app.CurrentPage).ViewModel.Url));
    }

    [Fact]
    public void OneKeyLoginIsNotOfferedWhileTheServiceIsUnavailable()
    {
        Assert.NotEqual(LoginType.OneKey, StartAtLogin().CurrentLoginType);
    }

    [Fact]
    public void MissingFieldsAndServerRefusalsAreShownAndStayOnThePage()
    {
        app.Store.AddUser("13900000004", "right-pass");
        var viewModel = StartAtLogin();
        // Counts the codes before sending, so the check below proves that an empty phone number
        // sent no code.
        var sent = app.Store.D.Codes.Count;
        Run(viewModel.SendCodeCommand);
        Assert.Equal("请输入手机号码", AnswerAlert());
        Assert.Equal(sent, app.Store.D.Codes.Count);

        // With the agreement unticked, even the right password is refused with an alert.
        UiThread.Invoke(() => viewModel.AcceptAgreement = false);
        PasswordLogin(viewModel, "13900000004", "right-pass");
        Assert.Contains("服务协议", AnswerAlert());

        UiThread.Invoke(() => viewModel.AcceptAgreement = true);
        PasswordLogin(viewModel, "13900000004", "wrong-pass");
        Assert.Equal("密码错误", AnswerAlert());
        // Each refusal leaves the app on the login page.
        Assert.IsType<LoginPage>(app.OnUi(() => app.CurrentPage));
    }
}
