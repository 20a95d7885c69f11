/*
 * Tests for the recharge page and the pay page it leads to, both opened through the navigation
 * service. SubmitOrder picks goods 1 and a quantity the way the radio button and stepper do, waits
 * for the price and submits, which leads to the pay page. Payment outcomes are scripted on the
 * PayTask stub or produced by marking the stub's pay record as paid. Results are checked on the
 * store: order and pay states, the balance, points and the forwarding account.
 */
using Com.Alipay.Sdk.App;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Com.Ixnotec.SmartDialog.Student.Views;
using Stubs;
using Xunit;

namespace Student.Tests;

/// <summary>J22 recharge and J23 pay, opened directly through the navigation service.</summary>
[Collection("app")]
public class RechargeTests(AppFixture app)
{
    private RechargeViewModel OpenRecharge()
    {
        app.OnUi(() => AppService.GetService<INavigationService>()!.NavigateAsync<RechargeViewModel, bool>());
        app.WaitFor(() => app.CurrentPage is RechargePage { ViewModel: { Initialized: true, IsLoading: false } }, "recharge page");
        return app.OnUi(() => ((RechargePage)app.CurrentPage).ViewModel);
    }

    /// <summary>Chooses goods 1 (10小时会话时长, ¥30) with a quantity, as the radio button and stepper do, and submits.</summary>
    private PaySelectionViewModel SubmitOrder(int quantity, RechargeViewModel vm = null)
    {
        vm ??= OpenRecharge();
        app.OnUi(() =>
        {
            vm.SelectedItem = vm.GoodsList.SelectMany(g => g).First(g => g.Id == 1);
            // The quantity travels as a messenger message, just as the stepper sends it.
            AppService.GetService<IMessengerService>()!.Publish(new ChangeGoodsQtyMessage(quantity));
            return 0;
        });
        // The original price is ¥30 per unit; for example, a quantity of 3 waits for 90.
        app.WaitFor(() => vm.PriceInfo.OriPrice == 30 * quantity, "price");
        app.OnUi(() => { vm.CompleteCommand.Execute(null); return 0; });
        app.WaitFor(() => app.CurrentPage is PaySelectionPage { ViewModel: { Initialized: true, IsLoading: false } }, "pay page");
        return app.OnUi(() => ((PaySelectionPage)app.CurrentPage).ViewModel);
    }

    private Dialog WaitDialog(string text)
    {
        app.WaitFor(() => DeviceScreen.Dialogs.Any(d => d.Message?.Contains(text) == true), "dialog " + text);
        // Returns the newest dialog whose text contains the fragment; a null message never
        // matches.
        return app.OnUi(() => DeviceScreen.Dialogs.Last(d => d.Message?.Contains(text) == true));
    }

    /// <summary>
    /// Answers with button 0 on the UI thread.
    /// </summary>
    private void Answer(Dialog dialog) => app.OnUi(() => { dialog.Answer(0); return 0; });

    [Fact]
    public void J22_RechargeListsGoodsGroupedPricesWithDiscountAndSubmitsToThePayPage()
    {
        var phone = app.LogIn();
        var vm = OpenRecharge();
        Assert.Equal(new[] { "可用时长", "固定期限" }, app.OnUi(() => vm.GoodsList.Select(g => g.Name).ToArray()));
        // Returns GetRechargePrice's value so that the lambda fits OnUi's Func.
        app.OnUi(() => { vm.SelectedItem = vm.GoodsList[0][0]; return vm.GetRechargePrice(); });
        app.WaitFor(() => vm.PriceInfo.DisPrice == 30 && !vm.HasDiscount, "price of one");

        var pay = SubmitOrder(3, vm);
        // 3 units: 0.9 off
        Assert.Equal(81, app.OnUi(() => pay.PriceInfo.DisPrice));
        Assert.Equal(0.9, app.OnUi(() => pay.PriceInfo.DisRatio));
        var order = app.OnUi(() => pay.Orders.Single());
        Assert.Equal(app.Store.LastOrder(phone).Id, order.Id);
        // The order stays in state 0 right after submitting, since nothing has been paid yet.
        Assert.Equal(0, app.Store.LastOrder(phone).State);
    }

    [Fact]
    public void J22_SubmitWithoutChosenGoodsIsRefused()
    {
        app.LogIn();
        var vm = OpenRecharge();
        app.OnUi(() => { vm.CompleteCommand.Execute(null); return 0; });
        // Submitting with nothing selected raises this alert and does not leave the page.
        Answer(WaitDialog("请选择要购买的商品"));
        Assert.IsType<RechargePage>(app.OnUi(() => app.CurrentPage));
    }

    [Fact]
    public void J23_PaidWithAlipayTheServerConfirmsAndRightsGrow()
    {
        var phone = app.LogIn();
        var balance = app.Store.FindUser(phone).Balance;
        var pay = SubmitOrder(1);
        // Makes the next PayTask answer report the payment as made.
        PayTask.NextAnswerPaid = true;
        app.OnUi(() => { pay.ConfirmCommand.Execute(null); return 0; });
        // the server learns of the payment while the app's UI thread, which asks it next, is held
        app.OnUi(() => { SpinWait.SpinUntil(() => app.Store.LastPay(phone) != null, 10000); app.Store.MarkPaid(app.Store.LastPay(phone).No); return 0; });
        Answer(WaitDialog("支付成功"));
        app.WaitFor(() => app.CurrentPage is BookListPage, "recharge and pay pages closed");
        // Buying one unit of goods 1 adds 600 to the balance.
        Assert.Equal(balance + 600, app.Store.FindUser(phone).Balance);
    }

    [Fact]
    public void J23_PointsCoveringThePricePayAtOnce()
    {
        var phone = app.LogIn();
        app.Store.SetPoints(phone, 5000, DateTime.Today.AddDays(100));
        var balance = app.Store.FindUser(phone).Balance;
        var pay = SubmitOrder(1);
        // Here 3000 points clear the whole ¥30, so the price to pay drops to 0 and confirming pays
        // at once.
        app.OnUi(() => { pay.UsePoints = "3000"; pay.IsChecked = true; return 0; });
        app.WaitFor(() => pay.PriceInfo.DisPrice == 0, "price after points");
        app.OnUi(() => { pay.ConfirmCommand.Execute(null); return 0; });
        Answer(WaitDialog("支付成功"));
        Assert.Equal(balance + 600, app.Store.FindUser(phone).Balance);
        // 3000 spent, 30 earned for the ¥30 order
        Assert.Equal(2030, app.Store.FindUser(phone).Points);
    }

    [Theory]
    [InlineData(PayType.Alipay, "支付未完成: 订单未支付", 0)]
    [InlineData(PayType.WeChat, "支付失败", -2)]
    public void J23_UnpaidAnswerShowsTheFailureAndTheOrderStaysUnpaid(PayType type, string failure, int payState)
    {
        var phone = app.LogIn();
        var pay = SubmitOrder(1);
        app.OnUi(() => { pay.SelectZhifuTypeCommand.Execute(type); pay.ConfirmCommand.Execute(null); return 0; });
        Answer(WaitDialog(failure));
        Assert.Equal(0, app.Store.LastOrder(phone).State);
        Assert.Equal(payState, app.Store.LastPay(phone).State);
        Assert.IsType<PaySelectionPage>(app.OnUi(() => app.CurrentPage));
    }

    [Fact]
    public void J23_PayOnBehalfNeedsAKnownAccount()
    {
        var phone = app.LogIn();
        // Takes the user's number and swaps its prefix for 139, for example 13700000005 becomes
        // 13900000005; that account does not exist yet.
        var friend = "139" + phone[3..];
        var pay = SubmitOrder(1);
        // 13000000000 is not a known account, so the behalf request is refused.
        app.OnUi(() => { pay.SelectZhifuTypeCommand.Execute(PayType.Behalf); pay.Telephone = "13000000000"; pay.ToPaidForYourCommand.Execute(null); return 0; });
        Answer(WaitDialog("用户不存在"));
        Assert.False(app.OnUi(() => pay.IsAccountExist));
        // A ForwardTo of 0 means the order was not forwarded to anyone.
        Assert.Equal(0, app.Store.LastOrder(phone).ForwardTo);

        app.Store.AddUser(friend, "secret1", "小明");
        app.OnUi(() => { pay.Telephone = friend; pay.ToPaidForYourCommand.Execute(null); return 0; });
        Answer(WaitDialog("代付"));
        // Once the friend exists, the order is forwarded to the friend's id.
        Assert.Equal(app.Store.FindUser(friend).Id, app.Store.LastOrder(phone).ForwardTo);
    }
}
