/*
 * Backs the About screen. Initialize starts two unawaited loads: the about text from
 * app/common_msg, with a fixed fallback on failure, and a query to app/last_version that sets
 * VersionMsg. CheckVersionCommand repeats that version query on demand. If the server's Version is
 * higher than the installed build number, it asks the user and then hands the Base64-decoded
 * download URL to the update manager. Both version paths share IsLoading.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.Utils;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.ApplicationModel;

namespace Com.Ixnotec.SmartDialog.Student.ViewModels;

/// <summary>
/// Payload of app/last_version. Version is compared as an integer with
/// VersionTracking.CurrentBuild, and Url is Base64-decoded before use.
/// </summary>
public class DownLoadInfo
{
    /// <summary>
    /// 版本号
    /// </summary>
    public int Version { get; set; }

    /// <summary>
    /// 下载地址
    /// </summary>
    public string? Url { get; set; }
}

public partial class AppAboutViewModel : BaseViewModel
{
    private readonly IRestApiService restApiService;
    private readonly IUpdateManager updateManagerService;
    private readonly IToastService toastService;

    [ObservableProperty] private string versionMsg;
    [ObservableProperty] private string currentVersion;
    [ObservableProperty] private string aboutInfos;

    private ICommand privacyPolicyCommand;
    private ICommand agreementCommand;
    private ICommand checkVersionCommand;

    public ICommand CheckVersionCommand
    {
        get { return checkVersionCommand ??= new AsyncRelayCommand(async () => { await CheckVersion(); }); }
    }

    private async Task CheckVersion()
    {
        // Taps are ignored while IsLoading is set, including while the initial GetVersion call is
        // still pending.
        if (IsLoading) return;

        IsLoading = true;

        var result = await restApiService.GetAsync<DownLoadInfo>("app/last_version", null, null);

        if (result.Success)
        {
            IsLoading = false;

            // The server's version number is compared with the installed build number.
            if (result.Data.Version > int.Parse(VersionTracking.CurrentBuild))
            {
                //更新
                if (await AppService.GetService<IAlertService>().DisplayAlertAsync("", "检测到新版本，现在更新吗？", "更新", "取消"))
                {
                    await updateManagerService.CheckUpdate(CommonUtils.DecodeBase64(result.Data.Url));
                }
            }
            else
            {
                toastService.ShowNormal("已是最新版本");
            }
        }
        
        IsLoading = false;
    }

    public ICommand AgreementCommand
    {
        get
        {
            return agreementCommand ??= new AsyncRelayCommand(async () =>
            {
                await NavigationService.NavigateAsync<CommonWebPageViewModel, (string url, string title, bool immBack), bool>(
                    (Services.RestApi.Common.UserAgreement, "用户协议", false));
            });
        }
    }

    public ICommand PrivacyPolicyCommand
    {
        get
        {
            return privacyPolicyCommand ??= new AsyncRelayCommand(async () =>
            {
                await NavigationService.NavigateAsync<CommonWebPageViewModel, (string url, string title, bool immBack), bool>
                    ((Services.RestApi.Common.PrivacyPolicy, "隐私政策", false));
            });
        }
    }

    public AppAboutViewModel(INavigationService navigationService, IRestApiService restApiService) 
        : base(navigationService)
    {
        this.restApiService = restApiService;
        // The toast and update services come from the AppService locator, not from constructor
        // injection.
        toastService = AppService.GetService<IToastService>();
        updateManagerService = AppService.GetService<IUpdateManager>();
    }

    public override Task Initialize()
    {
        // Both calls are async void and are not awaited, so Initialized becomes true before either
        // request completes.
        GetAboutInfos();
        GetVersion();
        return base.Initialize();
    }

    async void GetVersion()
    {
        IsLoading = true;
        CurrentVersion = "v" + VersionTracking.CurrentVersion;

        var result = await restApiService.GetAsync<DownLoadInfo>("app/last_version", null, null);

        if (result.Success)
        {
            if (result.Data.Version > int.Parse(VersionTracking.CurrentBuild))
            {
                VersionMsg = "检测到新版本";
            }
            else
            {
                VersionMsg = "已是最新版本";
            }
        }
        else
        {
            // A failed request is reported the same way as being up to date.
            VersionMsg = "已是最新版本";
        }

        IsLoading = false;
    }

    async void GetAboutInfos()
    {
        var result = await restApiService.GetAsync<string[]>("app/common_msg", null, null);

        if (result.Success)
        {
            // Returned lines are joined with "\n".
            AboutInfos = string.Join("\n", result.Data);
        }
        else
        {
            AboutInfos = "客服电话: 000-00000000(工作日8:30-16:30)\r\nICP备案号: 示ICP备00000000号-1\r\n示例科技有限公司 版权所有\r\nCopyright © 2023 Example Technology Co.,Ltd. All Rights Reserved.";
        }
    }
}
