/*
 * Lists the user's unpaid orders, including orders forwarded to them for payment, shows the
 * details of one order and sends the ticked orders to the payment selection page. LoadOrders does
 * all the loading. It runs from Initialize, after a successful payment, and whenever an
 * OrderStateChangedMessage arrives; PaySelectionViewModel publishes that message after paying or
 * forwarding.
 */
using System.Windows.Input;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Com.Ixnotec.SmartDialog.Student.ViewModels;

/// <summary>
/// 未支付订单(自己的和转给我代付的)
/// </summary>
public partial class SystemOrderListViewModel : BaseViewModel
{
    private readonly IRestApiService restApiService;
    private readonly IAlertService alertService;

    [ObservableProperty] private List<UnpaidOderInfo> unpaidOderInfoItems;

    /// <summary>
    /// 订单详情弹框
    /// </summary>
    [ObservableProperty] private bool isDetailsOpen;

    [ObservableProperty] private UnpaidOderInfo detailsInfo;

    public SystemOrderListViewModel(INavigationService navigationService, IRestApiService restApiService, IAlertService alertService) : base(navigationService)
    {
        this.restApiService = restApiService;
        this.alertService = alertService;
    }

    public override async Task Initialize()
    {
        await base.Initialize();
        // 订单状态变化(支付, 转发)后重新加载
        AppService.GetService<IMessengerService>().Subscribe<OrderStateChangedMessage, List<int>>(this, _ => MainThread.BeginInvokeOnMainThread(async () => await LoadOrders()));
        await LoadOrders();
    }

    /// <summary>
    /// 读取未支付订单(包括转给我代付的订单)
    /// </summary>
    public async Task LoadOrders()
    {
        IsLoading = true;
        var result = await restApiService.GetAsync<List<UnpaidOderInfo>>("recharge/user/unpaid_orders");
        if (result.Success)
        {
            // A failed request and a null payload both give an empty list, so the view never binds
            // to null after loading.
            UnpaidOderInfoItems = result.Data ?? new List<UnpaidOderInfo>();
        }
        else
        {
            UnpaidOderInfoItems = new List<UnpaidOderInfo>();
            AppService.GetService<IToastService>().ShowError("获取订单失败:" + result.Message);
        }
        IsLoading = false;
    }

    /// <summary>
    /// 订单详情
    /// </summary>
    public ICommand ShowDetailsCommand => showDetailsCommand ??= new RelayCommand<UnpaidOderInfo>(item =>
    {
        if (item == null)
            return;
        DetailsInfo = item;
        IsDetailsOpen = true;
    });

    ICommand showDetailsCommand;

    /// <summary>
    /// 去支付: 支付勾选的订单
    /// </summary>
    public ICommand CompleteCommand => completeCommand ??= new AsyncRelayCommand(async () =>
    {
        // Taps are ignored while orders are loading.
        if (IsLoading)
            return;
        // Only ticked orders whose State is 0 are sent; a null list gives an empty selection.
        var selected = UnpaidOderInfoItems?.Where(x => x.IsSelected && x.State == 0).ToList() ?? new List<UnpaidOderInfo>();
        if (selected.Count == 0)
        {
            await alertService.DisplayAlertAsync(string.Empty, "请选择要支付的订单", "确定");
            return;
        }
        if (await NavigationService.NavigateAsync<PaySelectionViewModel, List<UnpaidOderInfo>, bool>(selected))
        {
            // The list reloads here only when the payment page reports success; the message
            // published on payment also triggers a reload.
            await LoadOrders();
        }
    });

    ICommand completeCommand;
}
