using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Com.Ixnotec.SmartDialog.Student.Controls;
using Android.Widget;
using System.Timers;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Com.Ixnotec.SmartDialog.DataService;
using Com.Ixnotec.SmartDialog.DataService.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Com.Ixnotec.SmartDialog.Student.ViewModels.Reports;
using Com.Ixnotec.SmartDialog.Student.ViewModels.VideoActions;
using SmartDialog.Api.Client.Constants;
using SmartDialog.Api.Client.ModelViews;
using Timer = System.Timers.Timer;
using TimersElapsedEventArgs = System.Timers.ElapsedEventArgs;
using TimersElapsedEventHandler = System.Timers.ElapsedEventHandler;
using Application = Microsoft.Maui.Controls.Application;
using CommunityToolkit.Maui.Behaviors;
using StatusBar = Android.Widget.TextView;
using ShellContent = Microsoft.Maui.Controls.ShellContent;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using TronFlix.Controls;
using Com.Ixnotec.SmartDialogTalkEasy.Helpers;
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
        // Re-applies the page background from app resources whenever the binding context changes.
        _loginPageView.BackgroundColor = Application.Current!.Resources[ "PrimaryBackgroundLight" ] as Color;
    }

    /// <summary>
    /// Password and code entries both end here; login runs only once an account number has been
    /// entered.
    /// </summary>
    private void PasswordCompleted( object? sender, EventArgs e )
    {
        if (!string.IsNullOrEmpty( ViewModel.Account ))
            ViewModel.LoginCommand.Execute( null );
    }

    /// <summary>
    /// Every focused entry is cleared, so a half-typed value is lost once focus comes back to it.
    /// </summary>
    private void EntryFocused( object? sender, FocusEventArgs e )
    {
        if (sender is Entry entry)
            entry.Text = null;
    }

    private void Phone_Unfocused( object? sender, FocusEventArgs e )
    {
        // Both login layouts keep their own Account entry; copying Account into both when either
        // loses focus keeps the number shown the same after switching between password and code
        // login.
        _phone1.Text = ViewModel.Account;
        _phone2.Text = ViewModel.Account;
    }
}
