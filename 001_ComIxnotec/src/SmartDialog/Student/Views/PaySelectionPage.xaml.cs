using CommunityToolkit.Maui.Core.Platform;
using Com.Ixnotec.SmartDialog.Student.Controls;
using Com.Ixnotec.SmartDialog.Student.ViewModels;

namespace Com.Ixnotec.SmartDialog.Student.Views;

public partial class PaySelectionPage : BasePage<PaySelectionViewModel>
{
    /// <summary>
    /// The last Entry to gain focus; it stays set after that Entry loses focus.
    /// </summary>
    Entry focusedEntry;
    public PaySelectionPage()
    {
        InitializeComponent();
    }

    private void _alipay_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        RadioButton rdbtn = sender as RadioButton;
        // CheckedChanged fires for both the old and the new button and can fire before the
        // ViewModel is bound, so act only on the newly checked one once a ViewModel exists.
        if ((object)this.ViewModel != null && rdbtn.IsChecked)
        {
            this._confirm.IsVisible = true;
            this._paidForYour.IsVisible = false;
            this._toPaidForYour.IsVisible = false;
            this.ViewModel.IsAccountExist = false;
            this._points.IsVisible = true;
            this._price.IsVisible = true;
            // Paying yourself needs no other account, so any phone number entered for a proxy
            // payer is cleared.
            this.ViewModel.Telephone = "";
            // The pay type goes to the command as a string code: "1" Alipay, "2" WeChat Pay, "3"
            // someone else pays.
            this.ViewModel.SelectZhifuTypeCommand.Execute("1");
        }
    }

    private void _wechat_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        RadioButton rdbtn = sender as RadioButton;
        if ((object)this.ViewModel != null && rdbtn.IsChecked)
        {
            this._confirm.IsVisible = true;
            this._paidForYour.IsVisible = false;
            this._toPaidForYour.IsVisible = false;
            this.ViewModel.IsAccountExist = false;
            this._points.IsVisible = true;
            this._price.IsVisible = true;
            this.ViewModel.Telephone = "";
            this.ViewModel.SelectZhifuTypeCommand.Execute("2");
        }
    }

    private void Entry_TextChanged(object sender, TextChangedEventArgs e)
    {
        // The price is recalculated only while IsChecked is set, so typing otherwise leaves it
        // unchanged.
        if (this.ViewModel.IsChecked)
        {
            this.ViewModel.GetRechargePrice();
        }
    }

    private void _paidOnYourBehalf_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        RadioButton rdbtn = sender as RadioButton;
        if ((object)this.ViewModel != null && rdbtn.IsChecked)
        {
            this._paidForYour.IsVisible = true;
            this._toPaidForYour.IsVisible = true;
            this._confirm.IsVisible = false;
            this._points.IsVisible = false;
            this._price.IsVisible = false;
            this.ViewModel.SelectZhifuTypeCommand.Execute("3");
        }
    }

    private void EntryLostFocus_Tapped(object sender, TappedEventArgs e)
    {
        // Stays null until an Entry has gained focus; the keyboard is hidden only while it is
        // showing.
        if ((object)focusedEntry != null
                && focusedEntry.IsFocused
                && focusedEntry.IsSoftKeyboardShowing())
        {
            // Not awaited; the handler returns before the keyboard closes.
            focusedEntry.HideKeyboardAsync(CancellationToken.None);
        }
    }

    /// <summary>
    /// 按done键时调用
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Entry_Completed(object sender, EventArgs e)
    {
        if (sender is Entry entry)
        {
            entry.HideKeyboardAsync(CancellationToken.None);
        }
    }

    private void Entry_Unfocused(object sender, FocusEventArgs e)
    {
        if ((object)focusedEntry != null
                && focusedEntry.IsFocused
                && focusedEntry.IsSoftKeyboardShowing())
        {
            focusedEntry.HideKeyboardAsync(CancellationToken.None);
        }
    }

    private void EntryFocused(object sender, FocusEventArgs e)
    {
        focusedEntry = sender as Entry;
    }
}
