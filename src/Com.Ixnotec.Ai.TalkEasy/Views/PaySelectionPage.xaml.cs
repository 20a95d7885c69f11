/*
 * Code-behind for the payment selection page. Each payment radio button, once checked, shows or
 * hides the confirm, points, price and pay-for-someone sections and passes its platform to the
 * view model's SelectZhifuTypeCommand. Entry handlers remember the last focused Entry and hide the
 * soft keyboard on tap, unfocus or completion. Text edits recompute the recharge price, and
 * completing the search entry runs the view model's search command.
 */
using Com.Ixnotec.Ai.TalkEasy.LiveData;
using Com.Ixnotec.Ai.TalkEasy.Models;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using CommunityToolkit.Maui.Core.Platform;

namespace Com.Ixnotec.Ai.TalkEasy.Views;

public partial class PaySelectionPage : BasePage<PaySelectionViewModel>
{
    /// <summary>
    /// Set by EntryFocused and read by the tap and unfocus handlers; it is never cleared, so it
    /// keeps the last Entry that gained focus.
    /// </summary>
    private Entry? focusedEntry;
    public PaySelectionPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// 选择支付宝时切换界面
    /// </summary>
    private void _alipay_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        var radioButton = sender as RadioButton;
        // CheckedChanged also fires when a button becomes unchecked, so only the newly checked
        // button updates the page.
        if (ViewModel != null && radioButton.IsChecked)
        {
            _confirm.IsVisible = true;
            _paidForYour.IsVisible = false;
            _toPaidForYour.IsVisible = false;
            // Clears the account flag and telephone so values from pay-on-behalf mode do not carry
            // over to Alipay.
            ViewModel.IsAccountExist = false;
            _points.IsVisible = true;
            _price.IsVisible = true;
            ViewModel.Telephone = "";
            ViewModel.SelectZhifuTypeCommand.Execute(ZhifuPlatform.Alipay);
        }
    }

    /// <summary>
    /// 选择微信时切换界面
    /// </summary>
    private void _wechat_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        var radioButton = sender as RadioButton;
        if (ViewModel != null && radioButton.IsChecked)
        {
            _confirm.IsVisible = true;
            _paidForYour.IsVisible = false;
            _toPaidForYour.IsVisible = false;
            ViewModel.IsAccountExist = false;
            _points.IsVisible = true;
            _price.IsVisible = true;
            ViewModel.Telephone = "";
            ViewModel.SelectZhifuTypeCommand.Execute(ZhifuPlatform.WechatPay);
        }
    }

    /// <summary>
    /// 当输入框文本变化时执行
    ///1、当点击其他金额按钮时生成的文本改变
    ///2、当用户键盘输入时文本改变
    /// </summary>
    private void Entry_TextChanged(object sender, TextChangedEventArgs e)
    {
        // The price is recomputed only while the view model's IsChecked is true; otherwise typed
        // amounts are ignored here.
        if (ViewModel.IsChecked)
        {
            ViewModel.GetRechargePrice();
        }
    }
    /// <summary>
    /// 选择我帮别人付款时切换界面
    /// </summary>
    private void _paidOnYourBehalf_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        var radioButton = sender as RadioButton;
        if (ViewModel != null && radioButton.IsChecked)
        {
            _paidForYour.IsVisible = true;
            _toPaidForYour.IsVisible = true;
            _confirm.IsVisible = false;
            _points.IsVisible = false;
            _price.IsVisible = false;
            // Unlike the Alipay and WeChat handlers, this one leaves Telephone and IsAccountExist
            // unchanged.
            ViewModel.SelectZhifuTypeCommand.Execute(ZhifuPlatform.Behalf);
        }
    }
    private void EntryLostFocus_Tapped(object sender, EventArgs e)
    {
        // The keyboard is hidden only if the remembered Entry still has focus and its keyboard is
        // showing.
        if (focusedEntry != null && focusedEntry.IsFocused && focusedEntry.IsSoftKeyboardShowing())
        {
            focusedEntry.HideKeyboardAsync();
    }
    }
    private void Entry_Completed(object sender, EventArgs e)
    {
        if (sender is not Entry entry)
        {
            return;
        }
        entry.HideKeyboardAsync();
    }

    private void Entry_Unfocused(object sender, FocusEventArgs e)
    {
        if (focusedEntry != null && focusedEntry.IsFocused && focusedEntry.IsSoftKeyboardShowing())
        {
            focusedEntry.HideKeyboardAsync();
        }
    }

    private void EntryFocused(object sender, FocusEventArgs e)
    {
        focusedEntry = sender as Entry;
    }

    private async void SearchCompleted(object sender, EventArgs e)
    {
        Entry? entry = sender as Entry;
        if(entry is null)
        {

        }
        else
        {
            entry.HideKeyboardAsync();
        }
        // The search runs even when the sender is not an Entry; only the keyboard hiding depends
        // on it.
        await ViewModel.OpenSearchCommand.ExecuteAsync(null);
    }
}
