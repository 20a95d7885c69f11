using System.Net;
using System.Net.Sockets;
using Android.Runtime;
using Com.Ixnotec.SmartDialog.Student;
using Com.Ixnotec.SmartDialog.Student.Views;
using Microsoft.AspNetCore.Builder;
using Stubs;
using Stubs.Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Student.Tests;

/// <summary>
/// The backend stand-in on a free loopback port, and the app started the way Android starts it.
/// </summary>
public sealed class AppFixture : IDisposable
{
    private readonly WebApplication server;
    private readonly string folder = Directory.CreateTempSubdirectory("student-tests").FullName;

    public AppFixture()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        server = BackendServer.Start($"http://127.0.0.1:{port}", Path.Combine(folder, "server.json"));
        Environment.SetEnvironmentVariable("API_BASE_URL", $"http://127.0.0.1:{port}/api/");
    }

    public Store Store => BackendServer.Store;

    public MainActivity Activity { get; private set; }

    /// <summary>
    /// Starts the app: MainApplication.OnCreate, then MainActivity.OnCreate. A new install unless
    /// keepData, which starts again on the data of the last run.
    /// </summary>
    public void Launch(bool keepData = false)
    {
        // One phone runs one app: let the last run finish its work before the next starts.
        UiThread.WaitIdle(500, 5000);
        if (!keepData)
        {
            var install = Path.Combine(folder, Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("APP_DATA_DIR", Path.Combine(install, "app"));
            DeviceScreen.OutputFolder = Path.Combine(install, "device");
        }
        UiThread.Invoke(() =>
        {
            new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
            Activity = new MainActivity();
            Activity.PerformCreate(null);
        });
    }

    private static int users;

    /// <summary>A new install; the user (made in the store unless there) logs in with phone and password and reaches the book list.</summary>
    public string LogIn(string phone = null, string password = "abc123")
    {
        phone ??= $"137{Interlocked.Increment(ref users):00000000}";
        if (Store.FindUser(phone) == null) Store.AddUser(phone, password);
        Launch();
        WaitFor(() => CurrentPage is LoginPage { ViewModel: { Initialized: true, IsLoading: false } }, "login page");
        UiThread.Invoke(() =>
        {
            var viewModel = ((LoginPage)CurrentPage).ViewModel;
            viewModel.SwitchLoginTypeCommand.Execute("Password");
            viewModel.Account = phone;
            viewModel.Password = password;
            viewModel.AcceptAgreement = true;
            viewModel.LoginCommand.Execute(null);
        });
        WaitFor(() => CurrentPage is BookListPage, "book list");
        return phone;
    }

    /// <summary>The page on top: the last modal page, else the navigation page's current page.</summary>
    public Page CurrentPage
    {
        get
        {
            var window = Activity.MauiWindow;
            return window.Navigation.ModalStack.LastOrDefault() ?? (window.Page as NavigationPage)?.CurrentPage ?? window.Page;
        }
    }

    /// <summary>Waits until the condition, read on the UI thread, holds.</summary>
    public void WaitFor(Func<bool> condition, string what, int timeoutMs = 30000) =>
        Assert.True(UiThread.WaitUntil(condition, timeoutMs), "timed out waiting for " + what + " on " + OnUi(() => CurrentPage?.GetType().Name) + " " + string.Join("|", DeviceScreen.Dialogs.Select(d => d.Message)));

    public T OnUi<T>(Func<T> read)
    {
        T value = default;
        UiThread.Invoke(() => value = read());
        return value;
    }

    public void Dispose()
    {
        server.StopAsync().GetAwaiter().GetResult();
        try { Directory.Delete(folder, true); } catch (IOException) { }
    }
}

[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<AppFixture>
{
}
