/*
 * Account-and-security page. Initialize asks the server whether the account has a password, and
 * that flag decides whether the old password is required and sent. CompleteCommand checks the
 * three fields locally before posting. DeleteAccountCommand asks for confirmation, deletes the
 * account, then removes the stored login, resets the API token and returns to the login page.
 */
using System.Windows.Input;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Com.Ixnotec.SmartDialog.Student.ViewModels;

/// <summary>
/// 账号与安全: 修改密码(账号有密码时需原密码), 删除账号
/// </summary>
public partial class ChangePasswordViewModel : BaseViewModel
{
    private readonly IRestApiService restApiService;
    private readonly IAlertService alertService;

    [ObservableProperty] private bool isWithPassword;
    [ObservableProperty] private string? oldPassword;
    [ObservableProperty] private string? newPassword;
    [ObservableProperty] private string? confirmNewPassword;

    public ChangePasswordViewModel(INavigationService navigationService, IRestApiService restApiService, IAlertService alertService) : base(navigationService)
    {
        this.restApiService = restApiService;
        this.alertService = alertService;
    }

    public override async Task Initialize()
    {
        var result = await restApiService.GetAsync<bool>(RestApi.Account.HasPassword);
        // A failed call is treated as having no password, so the old-password field is not
        // required.
        IsWithPassword = result.Success && result.Data;
        await base.Initialize();
    }

    ICommand? completeCommand;
    public ICommand CompleteCommand => completeCommand ??= new AsyncRelayCommand(async () =>
    {
        // The first failing check wins: the old password (only when the account has one), then the
        // new password, then the mismatch. An empty confirmation with a filled new password
        // reports the mismatch.
        var message = IsWithPassword && string.IsNullOrEmpty(OldPassword) ? "请填写原密码"
            : string.IsNullOrEmpty(NewPassword) ? "请填写新密码"
            : NewPassword != ConfirmNewPassword ? "两次填写的新密码不一致"
            : null;
        if (message != null)
        {
            await alertService.DisplayAlertAsync("", message, "确定");
            return;
        }

        // old_password is added only when the account already has a password.
        var param = new Dictionary<string, string> { { "password", NewPassword! } };
        if (IsWithPassword)
            param["old_password"] = OldPassword!;
        IsLoading = true;
        var result = await restApiService.PostAsync<bool>(RestApi.Account.ChangePassword, param);
        IsLoading = false;
        if (!result.Success)
        {
            await alertService.DisplayAlertAsync("", result.Message, "确定");
            return;
        }
        // After success the account has a password, so the flag is set to true and the fields are
        // cleared before the page closes.
        OldPassword = NewPassword = ConfirmNewPassword = string.Empty;
        IsWithPassword = true;
        await alertService.DisplayAlertAsync("", "密码修改成功", "确定");
        await CloseAsync();
    });

    ICommand? deleteAccountCommand;
    public ICommand DeleteAccountCommand => deleteAccountCommand ??= new AsyncRelayCommand(async () =>
    {
        // Cancelling returns before any server call.
        if (!await alertService.DisplayAlertAsync("", "删除账号后, 账号的资料和权益将无法恢复, 确定删除吗？", "删除", "取消"))
            return;
        var result = await restApiService.PostAsync<bool>(RestApi.Account.Delete);
        if (!result.Success)
        {
            await alertService.DisplayAlertAsync("", result.Message, "确定");
            return;
        }
        // 清除保存的登录信息, 回到登录页
        await AppService.GetService<IDatabaseService>().ClearTable(nameof(LoginInfo));
        // The same Init the login path calls with the new token, here given null.
        restApiService.Init(null);
        ((App)Application.Current!).LoadLoginPage();
    });
}
