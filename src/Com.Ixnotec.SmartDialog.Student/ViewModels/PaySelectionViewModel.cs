/*
 * Lets the user pay for one or more unpaid orders, optionally using points to cover part of the
 * price, or forward the orders to another account found by phone number. Prepare receives the
 * orders, then Initialize loads the point balance and the price. Ticking the points box prices the
 * orders again. ConfirmCommand asks the server to create one payment for all orders and keeps the
 * returned payment number in payOrder. If nothing is left to pay it confirms at once; otherwise it
 * hands the payment data to the payment service, which later calls OnSuccess or OnFailed on this
 * object. isPaid is set only in OnSuccess, and it is what CloseAsync returns to the page that
 * opened this one.
 */
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;

namespace Com.Ixnotec.SmartDialog.Student.ViewModels;

/// <summary>
/// 支付选择: 支付宝, 微信, 积分抵扣, 或请他人代付. 关闭时返回是否支付成功
/// </summary>
public partial class PaySelectionViewModel : BaseViewModel<List<UnpaidOderInfo>, bool>, IPaymentCallback
{
    private readonly IRestApiService restApiService;
    private readonly IAlertService alertService;
    private readonly IPaymentService paymentService;
    private readonly IMessengerService messengerService;

    /// <summary>
    /// 本次支付的支付单号
    /// </summary>
    private string? payOrder;
    /// <summary>
    /// Set once the server confirms the payment in OnSuccess. CloseAsync returns it, so leaving by
    /// back navigation still reports a payment that went through.
    /// </summary>
    private bool isPaid;

    /// <summary>
    /// 待支付的订单
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<UnpaidOderInfo> orders = new();

    [ObservableProperty]
    private PriceInfo priceInfo = new();

    /// <summary>
    /// 可用积分
    /// </summary>
    [ObservableProperty]
    private int availablePoints;

    /// <summary>
    /// 使用积分抵扣
    /// </summary>
    [ObservableProperty]
    private bool isChecked;

    /// <summary>
    /// 使用的积分数
    /// </summary>
    [ObservableProperty]
    private string usePoints = "";

    [ObservableProperty]
    private PayType selectedType = PayType.Alipay;

    /// <summary>
    /// 代付人手机号
    /// </summary>
    [ObservableProperty]
    private string telephone = "";

    [ObservableProperty]
    private bool isAccountExist;

    /// <summary>
    /// 代付人
    /// </summary>
    [ObservableProperty]
    private UserBaseInfo? member;

    public PaySelectionViewModel(INavigationService navigationService, IRestApiService restApiService, IAlertService alertService,
        IPaymentService paymentService, IMessengerService messengerService) : base(navigationService)
    {
        this.restApiService = restApiService;
        this.alertService = alertService;
        this.paymentService = paymentService;
        this.messengerService = messengerService;
    }

    public override void Prepare(List<UnpaidOderInfo> parameter)
    {
        // A null list becomes an empty collection. Count is then 0, so GetRechargePrice and
        // ConfirmCommand return without sending a request.
        Orders = new ObservableCollection<UnpaidOderInfo>(parameter ?? new());
    }

    /// <summary>
    /// Comma-joined order ids sent as the ids parameter; for example, orders 12 and 15 give
    /// "12,15".
    /// </summary>
    private string Ids => string.Join(",", Orders.Select(o => o.Id));

    /// <summary>
    /// Every selection other than WeChat, including Behalf, maps to Alipay. The value picks both
    /// the payment SDK and the result endpoint that OnSuccess calls.
    /// </summary>
    private ZhifuPlatform Platform => SelectedType == PayType.WeChat ? ZhifuPlatform.WechatPay : ZhifuPlatform.Alipay;

    public override async Task Initialize()
    {
        IsLoading = true;
        // If the points request fails, AvailablePoints stays 0 and loading goes on to the price.
        var points = await restApiService.GetAsync<PointsInfo>("recharge/points");
        if (points.Success) AvailablePoints = points.Data.Points;
        await GetRechargePrice();
        IsLoading = false;
        await base.Initialize();
    }

    /// <summary>
    /// Not awaited: the price is fetched again so the total matches whether points are applied.
    /// Editing UsePoints on its own does not trigger this.
    /// </summary>
    partial void OnIsCheckedChanged(bool value) => _ = GetRechargePrice();

    partial void OnTelephoneChanged(string value)
    {
        // 号码改变后需重新查找
        IsAccountExist = false;
        // Clearing the earlier result makes ToPaidForYourCommand search again with the new number
        // before it forwards anything.
        Member = null;
    }

    /// <summary>
    /// 订单总价(使用积分时含抵扣)
    /// </summary>
    public async Task GetRechargePrice()
    {
        if (Orders.Count == 0) return;
        var param = new Dictionary<string, string> { { "ids", Ids } };
        // Points are sent only when the box is ticked and the text parses to a positive integer.
        // Input such as "abc", "0" or "-5" prices the orders without points.
        if (IsChecked && int.TryParse(UsePoints, out var points) && points > 0) param["points"] = points.ToString();
        var re = await restApiService.GetAsync<PriceInfo>("recharge/price/selected", param);
        // On failure the previous PriceInfo stays on screen.
        if (re.Success) PriceInfo = re.Data;
        else await alertService.DisplayAlertAsync("", re.Message, "确定");
    }

    ICommand? selectZhifuTypeCommand;
    /// <summary>
    /// 选择支付方式(PayType)
    /// </summary>
    public ICommand SelectZhifuTypeCommand => selectZhifuTypeCommand ??= new RelayCommand<PayType>(type => SelectedType = type);

    ICommand? searchMemberCommand;
    /// <summary>
    /// 按手机号查找代付人
    /// </summary>
    public ICommand SearchMemberCommand => searchMemberCommand ??= new AsyncRelayCommand(SearchMemberAsync);

    private async Task SearchMemberAsync()
    {
        var phone = Telephone?.Trim() ?? "";
        // After trimming, the number must be 11 digits starting with 1. For example, 13800000000
        // passes and 2380000000 fails.
        if (!Regex.IsMatch(phone, @"^1\d{10}$"))
        {
            await alertService.DisplayAlertAsync("", "请输入正确的手机号码", "确定");
            return;
        }
        var re = await restApiService.GetAsync<UserBaseInfo>("account/search_member", new() { { "phone_num", phone } });
        // Member and IsAccountExist are set together, so a failed search clears any earlier match.
        Member = re.Success ? re.Data : null;
        IsAccountExist = re.Success;
        if (!re.Success) await alertService.DisplayAlertAsync("", re.Message, "确定");
    }

    ICommand? toPaidForYourCommand;
    /// <summary>
    /// 转发订单请代付人支付
    /// </summary>
    public ICommand ToPaidForYourCommand => toPaidForYourCommand ??= new AsyncRelayCommand(async () =>
    {
        // The search runs only when no match is cached. The second check stops here if that search
        // failed or the number was invalid.
        if (!IsAccountExist) await SearchMemberAsync();
        if (!IsAccountExist) return;
        // Orders are forwarded one by one. A failure stops the loop, so earlier orders stay
        // forwarded and no change message is published.
        foreach (var order in Orders)
        {
            var re = await restApiService.PostAsync<object>("recharge/order/forward_user/{id}", new() { { "phone_num", Telephone.Trim() } },
                new() { { "id", order.Id.ToString() } });
            if (!re.Success)
            {
                await alertService.DisplayAlertAsync("", re.Message, "确定");
                return;
            }
        }
        // Subscribers such as the unpaid order list reload after the orders are forwarded.
        messengerService.Publish(new OrderStateChangedMessage(Orders.Select(o => o.Id).ToList()));
        await alertService.DisplayAlertAsync("", $"订单已转发给{Member?.UserName}代付", "确定");
        // Closes with false because forwarding the orders is not a payment by this user.
        await ExecuteCloseAsync(false);
    });

    ICommand? confirmCommand;
    /// <summary>
    /// 确认支付
    /// </summary>
    public ICommand ConfirmCommand => confirmCommand ??= new AsyncRelayCommand(async () =>
    {
        // Behalf means forwarding, which ToPaidForYourCommand handles, so no payment is created
        // here.
        if (Orders.Count == 0 || SelectedType == PayType.Behalf) return;
        IsLoading = true;
        // pay_type is the numeric value of the PayType enum.
        var param = new Dictionary<string, string> { { "ids", Ids }, { "pay_type", ((int)SelectedType).ToString() } };
        if (IsChecked && int.TryParse(UsePoints, out var points) && points > 0) param["points"] = points.ToString();
        var re = await restApiService.PostAsync<PayInfo>("recharge/order/selected", param);
        IsLoading = false;
        if (!re.Success)
        {
            await alertService.DisplayAlertAsync("", re.Message, "确定");
            return;
        }
        // Kept for OnSuccess and OnFailed, because the payment service calls them with only the
        // raw data and the platform.
        payOrder = re.Data.Order;
        // 积分已抵扣全部金额: 无需拉起支付
        if (string.IsNullOrEmpty(re.Data.Data)) await OnSuccess("", Platform);
        else paymentService.OnPay(re.Data.Data, Platform, this);
    });

    /// <summary>
    /// 支付SDK回答已支付: 向服务器确认结果
    /// </summary>
    public async Task<bool> OnSuccess(string data, ZhifuPlatform platform)
    {
        // The result is checked with the endpoint of the platform that took the payment; the SDK
        // callback alone does not mark the orders as paid.
        var url = platform == ZhifuPlatform.WechatPay ? "recharge/wxpay/result" : "recharge/alipay/result";
        var re = await restApiService.GetAsync<UserRightInfo>(url, new() { { "order", payOrder ?? "" } });
        if (!re.Success)
        {
            // Callbacks can arrive off the UI thread, so alerts and closing run on the main
            // thread.
            await MainThread.InvokeOnMainThreadAsync(() => alertService.DisplayAlertAsync("", "支付未完成: " + re.Message, "确定"));
            return false;
        }
        // Set before closing so the close reports success.
        isPaid = true;
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            messengerService.Publish(new RechargeSuccessMessage(re.Data));
            messengerService.Publish(new OrderStateChangedMessage(Orders.Select(o => o.Id).ToList()));
            await alertService.DisplayAlertAsync("", "支付成功", "确定");
            await ExecuteCloseAsync(true);
        });
        return true;
    }

    /// <summary>
    /// 支付失败或取消: 通知服务器, 订单保持未支付
    /// </summary>
    public async void OnFailed(string data, ZhifuPlatform platform)
    {
        // Without a payment number there is nothing to report to the server, so only the alert is
        // shown.
        if (!string.IsNullOrEmpty(payOrder))
            await restApiService.PostAsync<object>("recharge/order_fail", new() { { "order", payOrder } });
        await MainThread.InvokeOnMainThreadAsync(() =>
            alertService.DisplayAlertAsync("", "支付失败" + (string.IsNullOrEmpty(data) ? "" : ": " + data), "确定"));
    }

    protected override async Task CloseAsync()
    {
        // Back navigation returns whether a payment went through.
        await ExecuteCloseAsync(isPaid);
    }
}
