/*
 * Lets the user pick one goods item and a quantity, shows the discounted price, and turns the
 * choice into an order that is paid on the payment selection page. Quantity changes arrive as
 * messages and trigger a new price; selecting an item clears the selection on all others.
 * CompleteCommand posts the order, then finds it among the unpaid orders by the returned order
 * number. It opens PaySelectionViewModel with just that order and closes this page with true when
 * payment succeeds. isPaid is what CloseAsync returns on back navigation.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Utils;

namespace Com.Ixnotec.SmartDialog.Student.ViewModels;

/// <summary>
/// 在线充值: 选择商品和数量, 提交订单后进入支付页. 关闭时返回是否支付成功
/// </summary>
public partial class RechargeViewModel : BaseViewModelResult<bool>
{
    private readonly IRestApiService restApiService;
    private readonly IAlertService alertService;

    /// <summary>
    /// 是否有支付成功的订单(关闭时返回)
    /// </summary>
    private bool isPaid;

    [ObservableProperty]
    private ObservableCollection<GoodsItemGroup> goodsList = new();

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasDiscount), nameof(DisplayDiscount))]
    private PriceInfo priceInfo = new();

    [ObservableProperty]
    private GoodsItem? selectedItem;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasAdver))]
    private List<string> adverList = new();

    public bool HasAdver => AdverList?.Count > 0;

    /// <summary>
    /// A ratio of exactly 1 means full price; any other value shows the discount text.
    /// </summary>
    public bool HasDiscount => PriceInfo?.DisRatio != 1;

    public string DisplayDiscount => CommonUtils.GetDisplayDiscount(PriceInfo?.DisRatio ?? 1);

    public RechargeViewModel(INavigationService navigationService, IRestApiService restApiService, IAlertService alertService,
        IMessengerService messengerService) : base(navigationService)
    {
        this.restApiService = restApiService;
        this.alertService = alertService;
        // 数量选择器改变数量后重新计价
        messengerService.Subscribe<ChangeGoodsQtyMessage, int>(this, qty =>
        {
            // Quantity messages that arrive with no item selected are dropped.
            if (SelectedItem == null) return;
            SelectedItem.OrderNumber = qty;
            _ = GetRechargePrice();
        });
    }

    public override async Task Initialize()
    {
        IsLoading = true;
        var goods = await restApiService.GetAsync<List<GoodsItemGroup>>("recharge/items");
        if (goods.Success)
            GoodsList = new ObservableCollection<GoodsItemGroup>(goods.Data ?? new());
        else
            await alertService.DisplayAlertAsync("", goods.Message, "确定");
        var adver = await restApiService.GetAsync<List<string>>("adver/url");
        if (adver.Success && adver.Data != null) AdverList = adver.Data;
        IsLoading = false;
        await base.Initialize();
    }

    /// <summary>
    /// Selection is single-choice across all groups, and a null value clears every item.
    /// </summary>
    partial void OnSelectedItemChanged(GoodsItem? value)
    {
        // 单选: 其他商品取消选中
        foreach (var item in GoodsList.SelectMany(g => g))
            item.IsSelected = item == value;
    }

    /// <summary>
    /// 按选中商品和数量取价格(含折扣)
    /// </summary>
    public async Task GetRechargePrice()
    {
        // Nothing is requested without a selection. The item is captured so it can be compared
        // with SelectedItem after the await.
        if (SelectedItem is not GoodsItem item) return;
        var re = await restApiService.GetAsync<PriceInfo>("recharge/price", new()
        {
            { "goods_id", item.Id.ToString() }, { "amount", item.OrderNumber.ToString() }
        });
        // 只采用仍是当前选择的价格
        if (re.Success && item == SelectedItem) PriceInfo = re.Data;
        else if (!re.Success) await alertService.DisplayAlertAsync("", re.Message, "确定");
    }

    ICommand? completeCommand;
    /// <summary>
    /// 提交订单, 进入支付页
    /// </summary>
    public ICommand CompleteCommand => completeCommand ??= new AsyncRelayCommand(async () =>
    {
        if (SelectedItem is not GoodsItem item)
        {
            await alertService.DisplayAlertAsync("", "请选择要购买的商品", "确定");
            return;
        }
        IsLoading = true;
        var re = await restApiService.PostAsync<PayInfo>("recharge/order", new()
        {
            { "goods_id", item.Id.ToString() }, { "amount", item.OrderNumber.ToString() }
        });
        UnpaidOderInfo? order = null;
        if (re.Success)
        {
            var orders = await restApiService.GetAsync<List<UnpaidOderInfo>>("recharge/user/unpaid_orders");
            // The order response carries only the order number, so the full order is found among
            // the unpaid orders by matching its Id as text. No match counts as a failed
            // submission.
            order = orders.Data?.FirstOrDefault(o => o.Id.ToString() == re.Data?.Order);
        }
        IsLoading = false;
        if (order == null)
        {
            // A failed post shows the server's message; a post that succeeded but whose order was
            // not found shows a generic failure.
            await alertService.DisplayAlertAsync("", re.Success ? "订单提交失败" : re.Message, "确定");
            return;
        }
        var paid = await NavigationService.NavigateAsync<PaySelectionViewModel, List<UnpaidOderInfo>, bool>(new() { order });
        if (paid)
        {
            isPaid = true;
            // The close runs on the main thread and returns true to the page that opened this one.
            await MainThread.InvokeOnMainThreadAsync(() => ExecuteCloseAsync(true));
        }
    });

    protected override async Task CloseAsync()
    {
        await ExecuteCloseAsync(isPaid);
    }
}
