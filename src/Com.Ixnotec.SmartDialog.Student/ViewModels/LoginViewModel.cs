/*
 * Login page with three flows sharing Account: password login, SMS-code login, and a
 * forgot-password flow that reuses the password box for the new password and finishes through
 * LoginCommand. Initialize switches to one-key login when the phone-auth SDK initializes and
 * reports availability. This object receives that SDK's token or failure callbacks, falling back
 * to code login on failure. SendCodeCommand starts a one-second dispatcher countdown that
 * re-enables sending after 60 seconds. Every successful login ends in CompleteLoginAsync, which
 * stores the session, sets the API token and switches to the main page.
 */
using System.Windows.Input;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Com.Ixnotec.SmartDialog.Student.ViewModels;

/// <summary>
/// 登录: 密码登录、验证码登录(未注册的号码自动注册)、忘记密码、一键登录
/// </summary>
public partial class LoginViewModel : BaseViewModel, IOneKeyAuthResult
{
    /// <summary>
    /// 验证码重发间隔(秒)
    /// </summary>
    private const int CodeInterval = 60;

    private readonly IRestApiService restApiService;
    private readonly IAlertService alertService;
    private readonly IPhoneNumberAuth phoneNumberAuth;
    /// <summary>
    /// Created on the first send and reused by later ones.
    /// </summary>
    private IDispatcherTimer codeTimer;
    /// <summary>
    /// Seconds left before the code can be resent; counted down by CodeTimer_Tick.
    /// </summary>
    private int codeSeconds;

    [ObservableProperty] private string account;
    [ObservableProperty] private string password;
    [ObservableProperty] private string loginCode;
    [ObservableProperty] private string codeButtonText = "获取验证码";
    [ObservableProperty] private bool canSendCode = true;
    [ObservableProperty] private bool acceptAgreement;
    [ObservableProperty] private string appVersion;
    [ObservableProperty] private string pageType;
    [ObservableProperty] private string avatarUrl;
    [ObservableProperty] private LoginType currentLoginType = LoginType.VerifyCode;

    /// <summary>
    /// 正在通过验证码设置新密码(忘记密码)
    /// </summary>
    [ObservableProperty] private bool isResettingPassword;

    public LoginViewModel(INavigationService navigationService, IRestApiService restApiService, IAlertService alertService, IPhoneNumberAuth phoneNumberAuth)
        : base(navigationService)
    {
        this.restApiService = restApiService;
        this.alertService = alertService;
        this.phoneNumberAuth = phoneNumberAuth;
        // Called here because the generated change hooks run only when a property changes, so the
        // initial values would leave PageType unset.
        UpdatePageType();
    }

    public override async Task Initialize()
    {
        await base.Initialize();
        AppVersion = $"版本 {AppInfo.VersionString}";
        AvatarUrl = SettingService.DefaultAvatar;
        // Pre-ticked once a login has completed, since CompleteLoginAsync stores this setting as
        // true.
        AcceptAgreement = SettingService.ShownUserAgreement;
        // 一键登录只在服务可用时提供, 否则使用其它登录方式
        if (await phoneNumberAuth.InitSDK() && await phoneNumberAuth.IsAvailable())
        {
            CurrentLoginType = LoginType.OneKey;
            // The result arrives later through OnGetTokenSuccess or OnFailed on this object.
            phoneNumberAuth.OneKeyLogin(this);
        }
    }

    partial void OnCurrentLoginTypeChanged(LoginType value) => UpdatePageType();

    partial void OnIsResettingPasswordChanged(bool value) => UpdatePageType();

    private void UpdatePageType()
    {
        // Reset mode takes priority over the login type. OneKey and VerifyCode both show the
        // code-login title.
        PageType = IsResettingPassword ? "设置新密码" : CurrentLoginType == LoginType.Password ? "密码登录" : "验证码登录";
    }

    private ICommand switchLoginTypeCommand;

    public ICommand SwitchLoginTypeCommand => switchLoginTypeCommand ??= new RelayCommand<string>(type =>
    {
        IsResettingPassword = false;
        // The parameter must be an exact LoginType member name; Enum.Parse throws otherwise.
        CurrentLoginType = Enum.Parse<LoginType>(type);
    });

    /// <summary>
    /// 忘记密码: 密码框中输入新密码, 再用短信验证码确认
    /// </summary>
    private ICommand resetPasswordCommand;

    public ICommand ResetPasswordCommand => resetPasswordCommand ??= new AsyncRelayCommand(async () =>
    {
        // Both are required before entering reset mode, because the password box holds the new
        // password that ResetPasswordAsync sends.
        if (string.IsNullOrEmpty(Account) || string.IsNullOrEmpty(Password))
        {
            await alertService.DisplayAlertAsync(string.Empty, "请先输入手机号码和新密码, 再点击忘记密码获取验证码", "确定");
            return;
        }
        IsResettingPassword = true;
        CurrentLoginType = LoginType.VerifyCode;
    });

    private ICommand agreementCommand;

    public ICommand AgreementCommand => agreementCommand ??= new AsyncRelayCommand<string>(async document =>
    {
        // "1" opens the service agreement; any other value opens the privacy policy.
        var page = document == "1" ? (RestApi.Common.UserAgreement, "服务协议") : (RestApi.Common.PrivacyPolicy, "隐私政策");
        await NavigationService.NavigateAsync<CommonWebPageViewModel, (string, string, bool), bool>((page.Item1, page.Item2, false));
    });

    private ICommand sendCodeCommand;

    public ICommand SendCodeCommand => sendCodeCommand ??= new AsyncRelayCommand(async () =>
    {
        if (string.IsNullOrEmpty(Account))
        {
            await alertService.DisplayAlertAsync(string.Empty, "请输入手机号码", "确定");
            return;
        }
        // Disabled before the request to block repeated taps. It is re-enabled only on failure or
        // when the countdown ends.
        CanSendCode = false;
        var result = await restApiService.PostAsync<object>(RestApi.Account.SendCode, new() { { "phone_num", Account } });
        if (!result.Success)
        {
            CanSendCode = true;
            await alertService.DisplayAlertAsync(string.Empty, result.Message, "确定");
            return;
        }
        StartCodeCountdown();
    });

    /// <summary>
    /// 发送按钮倒计时, 结束后可重发
    /// </summary>
    private void StartCodeCountdown()
    {
        codeSeconds = CodeInterval;
        CodeButtonText = $"{codeSeconds}秒后重发";
        codeTimer ??= Application.Current.Dispatcher.CreateTimer();
        codeTimer.Interval = TimeSpan.FromSeconds(1);
        // Removing the handler before adding it keeps exactly one subscription on the reused
        // timer, however many codes are sent.
        codeTimer.Tick -= CodeTimer_Tick;
        codeTimer.Tick += CodeTimer_Tick;
        codeTimer.Start();
    }

    private void CodeTimer_Tick(object sender, EventArgs e)
    {
        // Pre-decrement: starting from 60, ticks show 59 down to 1, and the 60th tick reaches 0,
        // stops the timer and re-enables sending.
        if (--codeSeconds > 0)
        {
            CodeButtonText = $"{codeSeconds}秒后重发";
            return;
        }
        codeTimer.Stop();
        CodeButtonText = "重新发送";
        CanSendCode = true;
    }

    private ICommand loginCommand;

    public ICommand LoginCommand => loginCommand ??= new AsyncRelayCommand(async () =>
    {
        var usePassword = CurrentLoginType == LoginType.Password;
        // The first failing check wins. The agreement is not required in reset mode. Reset mode
        // always runs as VerifyCode, so the code is checked here while the new password was
        // checked by ResetPasswordCommand.
        var message = string.IsNullOrEmpty(Account) ? "请输入手机号码"
            : usePassword && string.IsNullOrEmpty(Password) ? "请输入密码"
            : !usePassword && string.IsNullOrEmpty(LoginCode) ? "请输入验证码"
            : !AcceptAgreement && !IsResettingPassword ? "请先阅读并同意《服务协议》和《隐私政策》"
            : null;
        if (message != null)
        {
            await alertService.DisplayAlertAsync(string.Empty, message, "确定");
            return;
        }

        IsLoading = true;
        try
        {
            // Inside the try so the finally clears IsLoading for the reset path too.
            if (IsResettingPassword)
            {
                await ResetPasswordAsync();
                return;
            }
            // Exactly one of password or code is sent, chosen by the login type.
            var param = new Dictionary<string, string> { { "phone_num", Account } };
            if (usePassword)
                param["password"] = Password;
            else
                param["code"] = LoginCode;
            var result = await LoginInfo.DoLoginAsync(param, true);
            if (!result.Success)
            {
                await alertService.DisplayAlertAsync(string.Empty, result.Message, "确定");
                return;
            }
            await CompleteLoginAsync(result.Data);
        }
        finally
        {
            IsLoading = false;
        }
    });

    private async Task ResetPasswordAsync()
    {
        var result = await restApiService.PostAsync<object>(RestApi.Account.ResetPassword,
            new() { { "phone_num", Account }, { "code", LoginCode }, { "password", Password } });
        if (!result.Success)
        {
            await alertService.DisplayAlertAsync(string.Empty, result.Message, "确定");
            return;
        }
        // Account and the new password stay filled, and the type switches to password login so the
        // user can sign in with them directly.
        LoginCode = null;
        IsResettingPassword = false;
        CurrentLoginType = LoginType.Password;
        await alertService.DisplayAlertAsync(string.Empty, "新密码已设置, 请使用新密码登录", "确定");
    }

    public async void OnGetTokenSuccess(string token)
    {
        // A failed server login falls back to SMS-code login rather than showing an error.
        var result = await LoginInfo.OneClickLoginAsync(Account, token, true);
        if (result.Success)
            await CompleteLoginAsync(result.Data);
        else
            CurrentLoginType = LoginType.VerifyCode;
    }

    public void OnFailed(OneKeyAuthResult result, string code)
    {
        // Any SDK failure falls back to code login; result and code are not inspected.
        CurrentLoginType = LoginType.VerifyCode;
    }

    /// <summary>
    /// 登录成功: 保存登录信息, 读取用户资料, 进入书籍列表
    /// </summary>
    private async Task CompleteLoginAsync(LoginInfo info)
    {
        // Stops a running resend countdown before the page is replaced.
        codeTimer?.Stop();
        LoginInfo.Current = info;
        // LoginInfo.Current and the token are set first. Then the agreement flag is stored, the
        // login is persisted and the profile is loaded. Only after all of these does the root page
        // switch.
        restApiService.Init(info.Token);
        SettingService.ShownUserAgreement = true;
        await LoginInfo.UpdateLoginTime();
        await LoginInfo.SaveCurrent();
        await info.LoadUserInfo();
        ((App)Application.Current).LoadMainPage();
    }
}
