/*
 * Activates a recharge card, either by scanning a code through the camera or by typing a card
 * number and password. Both paths post to the same "recharge/card" endpoint with different keys.
 * On success each path publishes a RechargeSuccessMessage with the returned UserRightInfo, shows
 * an alert and clears the input fields. Both paths also set a shared success flag, which
 * CloseAsync returns as the page's bool result.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.Utils;
using ZXing.Net.Maui;

namespace Com.Ixnotec.SmartDialog.Student.ViewModels;

public partial class ActivateCardViewModel : BaseViewModelResult<bool>
{
    private IRestApiService restApiService;


    /// <summary>
    /// Set to true by either command after a successful recharge and never reset here, so closing
    /// after any success reports true even if a later attempt failed.
    /// </summary>
    private bool isChargeCompletely;
    [ObservableProperty]
    private string? cardNumber;
    [ObservableProperty]
    private string? cardPassword;


    public ActivateCardViewModel(INavigationService navigationService, IRestApiService restApiService) : base(navigationService)
    {
        this.restApiService = restApiService;
    }

    ICommand? scanCodeCommand;
    public ICommand ScanCodeCommand =>scanCodeCommand ??= new AsyncRelayCommand(async () =>
    {
        var hasPermission = await AppService.GetService<IPermissionService>().CheckAndRequestPermission<Permissions.Camera>("需要获取摄像头权限扫描充值卡码", 0);
        // Returns without any message when camera permission is not granted.
        if (!hasPermission) { return; }
        var alert = AppService.GetService<IAlertService>();
        // The scan page returns the decoded text as its string result; a null or empty result
        // counts as a failed scan and goes to the toast branch below.
        var result =await NavigationService.NavigateAsync<CodeScanViewModel, string, string>("充值卡码");
        if (string.IsNullOrEmpty(result) == false)
        {
            var isConfirm = await alert.DisplayAlertAsync("", "确定开此卡进行充值码？", "开卡", "暂不");
            if (isConfirm == false) { return; }
            // Only the scanned code is sent, under the "code" key, whereas the manual path sends
            // "card_num" and "card_pw".
            var re = await restApiService.PostAsync<UserRightInfo>("recharge/card", new() { { "code", result } });
            if (re.Success)
            {
                isChargeCompletely = true;
                // The null-forgiving operator assumes a successful response always carries data
                // for subscribers.
                AppService.GetService<IMessengerService>().Publish(new RechargeSuccessMessage(re.Data!));
                await alert.DisplayAlertAsync("", "开卡成功", "确定");
                CardNumber = string.Empty;
                CardPassword = string.Empty;
            }
            else
                await alert.DisplayAlertAsync("", re.Message, "确定");
        }
        else
        {
            AppService.GetService<IToastService>().ShowNormal("扫码失败，可以尝试输入卡号");
        }
    });

    private void CameraBarcodeReaderView_BarcodesDetected(object? sender, BarcodeDetectionEventArgs e)
    {
        // Only the first detected barcode is used, and it fills the card number field only.
        var code = e.Results[0].Value;
        this.CardNumber = code;
    }

    ICommand? completeCommand;
    public ICommand CompleteCommand => completeCommand ??= new AsyncRelayCommand(async () =>
    {
        // Null and empty differ here: after a success the fields are set to empty strings, so a
        // later tap passes this check and reaches format validation instead of the "cannot be
        // empty" alerts.
        if(this.CardNumber!=null&&this.CardPassword!=null) 
        {
            var isValid =CommonUtils.CheckCardAndPassword(CardNumber, CardPassword);
            if (!isValid)
            {
                await AppService.GetService<IAlertService>().DisplayAlertAsync("", "卡号或密码格式不正确", "确定");
                return;
            }

            var re = await restApiService.PostAsync<UserRightInfo>("recharge/card", new() { { "card_num", CardNumber }, {"card_pw",CardPassword } });
            if (re.Success)
            {
                isChargeCompletely = true;
                AppService.GetService<IMessengerService>().Publish(new RechargeSuccessMessage(re.Data!));
                await AppService.GetService<IAlertService>().DisplayAlertAsync("", "开卡成功", "确定");
                CardNumber = string.Empty;
                CardPassword = string.Empty;
            }
            else
                await AppService.GetService<IAlertService>().DisplayAlertAsync("", re.Message, "确定");
        }
        else if(this.CardNumber==null)
            await AppService.GetService<IAlertService>().DisplayAlertAsync("", "卡号不能为空", "确定");
        else
            await AppService.GetService<IAlertService>().DisplayAlertAsync("", "密码不能为空", "确定");
    });

    protected override async Task CloseAsync()
    {
        await ExecuteCloseAsync(isChargeCompletely);
    }
}
