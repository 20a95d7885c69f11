/*
 * Launches the app through the shared fixture and checks start-up behaviour. The login page must
 * become ready in verify-code mode with a version label, losing the network must give a toast, and
 * an exception thrown on the UI thread must be reported to the server store.
 */
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Com.Ixnotec.SmartDialog.Student.Views;
using Stubs;
using Xunit;

namespace Student.Tests;

[Collection("app")]
public class StartTests(AppFixture app)
{
    [Fact]
    public void StartShowsTheLoginPageReadyWithoutASavedSession()
    {
        app.Launch();
        app.WaitFor(() => app.CurrentPage is LoginPage { ViewModel: { Initialized: true, IsLoading: false } }, "login page ready");
        var viewModel = app.OnUi(() => ((LoginPage)app.CurrentPage).ViewModel);
        Assert.StartsWith("版本", viewModel.AppVersion);
        Assert.Equal(LoginType.VerifyCode, viewModel.CurrentLoginType);
    }

    [Fact]
    public void LostNetworkShowsAToast()
    {
        app.Launch();
        // The network is restored in finally so that a failed wait cannot leave later tests
        // offline.
        Essentials.Connectivity.SetNetwork(false);
        try
        {
            app.WaitFor(() => DeviceScreen.Toasts.Contains("失去网络连接"), "toast");
        }
        finally
        {
            Essentials.Connectivity.SetNetwork(true);
        }
    }

    [Fact]
    public void ACrashIsReportedToTheServer()
    {
        app.Launch();
        var before = app.Store.D.Exceptions.Count;
        // Throwing inside a posted action leaves the exception unhandled on the UI thread. The
        // count taken before it lets the wait spot the new report.
        UiThread.Post(() => throw new InvalidOperationException("test crash"));
        app.WaitFor(() => app.Store.D.Exceptions.Count > before, "crash report");
        Assert.Contains("test crash", app.Store.D.Exceptions.Last().Content);
    }
}
