/*
 * Code-behind for the login page. It tints the page from the app's resources whenever the binding
 * context changes and turns entry events into view-model actions. Pressing return in the password
 * field runs the login command, focus events clear and refill the account entries, and a public
 * method lets callers toggle the view model's loading flag.
 */
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Com.Ixnotec.SmartDialog.Student.Controls;
using Android.Widget;
using System.Timers;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Timer = System.Timers.Timer;
using TimersElapsedEventArgs = System.Timers.ElapsedEventArgs;
using TimersElapsedEventHandler = System.Timers.ElapsedEventHandler;
using Application = Microsoft.Maui.Controls.Application;
using CommunityToolkit.Maui.Behaviors;
using StatusBar = Android.Widget.TextView;
using ShellContent = Microsoft.Maui.Controls.ShellContent;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Com.Ixnotec.SmartDialog.Student.Views;

namespace Com.Ixnotec.SmartDialog.Student.Views;


[NavigationPagePresentation]
public partial class LoginPage : BasePage<LoginViewModel>
{
    public LoginPage( ) : base( )
	{
        InitializeComponent( );
     }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged( );
        // Runs on every binding context change. The `as` cast leaves the background null when the
        // resource is not a Color.
        _loginPageView.BackgroundColor = Application.Current!.Resources[ "PrimaryBackgroundLight" ] as Color;
    }

    private void PasswordCompleted( object? sender, EventArgs e )
    {
        // Login runs from the password field only when an account is already entered; otherwise
        // completing does nothing.
        if (!string.IsNullOrEmpty( ViewModel.Account ))
            ViewModel.LoginCommand.Execute( null );
    }

    /// <summary>
    /// This works with Phone_Unfocused: gaining focus empties the entry, and losing focus writes
    /// ViewModel.Account back into it.
    /// </summary>
    private void EntryFocused( object? sender, FocusEventArgs e )
    {
        if (sender is Entry entry)
            entry.Text = null;
    }

    /// <summary>
    /// 显示或取消加载状态(启动时检查登录态期间显示加载)
    /// </summary>
    public void SetLoadingState(bool loading)
    {
        // Calls made before the binding context supplies a view model are ignored.
        if (ViewModel != null)
            ViewModel.IsLoading = loading;
    }

    /// <summary>
    /// 点击登录或发送验证码时收起键盘
    /// </summary>
    private void LoginClicked(object? sender, EventArgs e)
    {
        _loginPageView.Unfocus();
    }

    private void Phone_Unfocused( object? sender, FocusEventArgs e )
    {
        // Both login layouts keep their own Account entry (inside the layout styles, so they have
        // no page field); both are bound to Account, and the one that loses focus shows it again.
        if (sender is Entry phone)
            phone.Text = ViewModel.Account;
    }
}
