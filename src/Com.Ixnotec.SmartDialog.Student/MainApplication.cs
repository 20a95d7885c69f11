/*
 * Android application class: it builds the MAUI app through MauiProgram and, on create, hooks
 * unhandled exceptions. Each such exception is posted to "exceptions/add" with the platform code,
 * the current user id if logged in, device and app version details, and the message with the stack
 * trace.
 */
using Android.App;
using Android.Runtime;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;

namespace Com.Ixnotec.SmartDialog.Student;

[Application]
public class MainApplication : MauiApplication
{
    public MainApplication(IntPtr handle, JniHandleOwnership ownership)
        : base(handle, ownership)
    {

    }

    public override void OnCreate()
    {
        base.OnCreate();
        // Removing first keeps one subscription if this instance runs OnCreate again.
        AndroidEnvironment.UnhandledExceptionRaiser -= ReportUnhandledException;
        AndroidEnvironment.UnhandledExceptionRaiser += ReportUnhandledException;
    }

    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();


    /// <summary>
    /// PostAsync is not awaited, so the handler returns without waiting for the upload. e.Handled
    /// stays false, so the exception continues to default handling.
    /// </summary>
    private void ReportUnhandledException(object sender, RaiseThrowableEventArgs e)
    {
        //添加崩溃日志
        AppService.GetService<IRestApiService>().PostAsync<object>("exceptions/add", new Dictionary<string, string>
        {
            ["platform_code"] = "A",
            ["user_id"] = LoginInfo.Current == null ? string.Empty : LoginInfo.Current.Id.ToString(),
            ["platform_info"] = $"b:{DeviceInfo.Manufacturer}--{DeviceInfo.Model} ver:{DeviceInfo.Version}--{DeviceInfo.VersionString}",
            ["app_version"] = $"{VersionTracking.CurrentVersion}--{VersionTracking.CurrentBuild}",
            ["exception_content"] = $"{e.Exception.Message}\n{e.Exception.StackTrace}"
        });
    }
}
