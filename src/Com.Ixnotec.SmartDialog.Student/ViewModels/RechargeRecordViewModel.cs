/*
 * Loads the user's recharge history once when the page initializes and exposes it for binding. A
 * failed request and a null payload both produce an empty list, and only a failure shows an error
 * toast. Once loading finishes the list is never null, so the view can tell "not yet loaded" apart
 * from "no records".
 */
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Com.Ixnotec.SmartDialog.Student.ViewModels;

/// <summary>
/// 充值记录
/// </summary>
public partial class RechargeRecordViewModel : BaseViewModel
{
    private readonly IRestApiService restApiService;
    private readonly IToastService toastService;

    /// <summary>
    /// 充值记录列表(null表示尚未加载)
    /// </summary>
    [ObservableProperty] private List<GoodsRecordItem> goodsRecordItems;

    public RechargeRecordViewModel(INavigationService navigationService, IRestApiService restApiService, IToastService toastService) : base(navigationService)
    {
        this.restApiService = restApiService;
        this.toastService = toastService;
    }

    public override async Task Initialize()
    {
        await base.Initialize();
        IsLoading = true;
        var result = await restApiService.GetAsync<List<GoodsRecordItem>>("account/recharge/records");
        if (result.Success)
        {
            GoodsRecordItems = result.Data ?? new List<GoodsRecordItem>();
        }
        else
        {
            GoodsRecordItems = new List<GoodsRecordItem>();
            toastService.ShowError("获取充值记录失败:" + result.Message);
        }
        IsLoading = false;
    }
}
