/*
 * Downloads an APK update with the Android DownloadManager and opens the system installer on it.
 * CheckUpdate runs the whole flow and logs any exception instead of throwing.
 * DownloadAndInstallUpdate enqueues the download into the public Downloads folder, waits on a
 * background task that polls its status, and installs only when DownloadManager reports a
 * downloaded file.
 */
using Android.App;
using Com.Ixnotec.SmartDialog.Student.Core;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;

namespace Com.Ixnotec.SmartDialog.Student.Services;
using System;
using System.Threading.Tasks;
using Android.Util;
using Microsoft.Maui.ApplicationModel;
using Platform = Microsoft.Maui.ApplicationModel.AndroidPlatform;


public class UpdateManager : IUpdateManager
{
    private async Task DownloadAndInstallUpdate(string downloadUrl)
    {
        // 创建DownloadManager对象
        var downloadManager = (DownloadManager)Platform.AppContext.GetSystemService(Context.DownloadService);

        // 创建下载请求
        var request = new DownloadManager.Request(Android.Net.Uri.Parse(downloadUrl));
        request.SetAllowedNetworkTypes(DownloadNetwork.Wifi | DownloadNetwork.Mobile);
        request.SetTitle(AppInfo.Name);
        request.SetDescription("正在下载最新版本");
        request.SetMimeType("application/vnd.android.package-archive");
        // Every update is saved under the same name in the public Downloads directory.
        request.SetDestinationInExternalPublicDir(Android.OS.Environment.DirectoryDownloads, "talkeasy_update.apk");

        // 开始下载
        var downloadId = downloadManager.Enqueue(request);

        // 监听下载完成广播
        await WaitForDownloadComplete(downloadManager, downloadId);

        // 安装新版本 (下载失败时没有文件)
        var apkUri = downloadManager.GetUriForDownloadedFile(downloadId);
        if (apkUri != null)
        {
            InstallUpdate(apkUri);
        }
    }

    private static async Task WaitForDownloadComplete(DownloadManager downloadManager, long downloadId)
    {
        await Task.Run(() =>
        {
            var downloading = true;

            // Polling goes on until the status is Failed or Successful or the download row is
            // gone; pending, running or paused statuses keep the loop going.
            while (downloading)
            {
                var query = new DownloadManager.Query();
                query.SetFilterById(downloadId);
                using (ICursor cursor = downloadManager.InvokeQuery(query))
                {
                    if (cursor != null && cursor.MoveToFirst())
                    {
                        var columnIndex = cursor.GetColumnIndex(DownloadManager.ColumnStatus);
                        var status = cursor.GetInt(columnIndex);

                        switch (status)
                        {
                            case (int)DownloadStatus.Failed:
                            case (int)DownloadStatus.Successful:
                                downloading = false;
                                break;
                        }
                    }
                    else
                    {
                        // 查不到下载任务, 结束等待
                        downloading = false;
                    }
                }
            }
        });
    }

    private static void InstallUpdate(Android.Net.Uri apkUri)
    {
        var intent = new Intent(Intent.ActionView);
        intent.SetDataAndType(apkUri, "application/vnd.android.package-archive");
        // NewTask is required because the activity is started from the application context rather
        // than from an Activity.
        intent.SetFlags(ActivityFlags.NewTask);
        // The installer reads the downloaded file through its content URI.
        intent.AddFlags(ActivityFlags.GrantReadUriPermission);

        Platform.AppContext.StartActivity(intent);
    }

    #region 接口实现

    /// <summary>
    /// Awaits the download and the installer launch; failures such as an invalid URL are logged
    /// under the UpdateManager tag and not rethrown.
    /// </summary>
    public async Task CheckUpdate(string DownloadUrl)
    {
        try
        {
            await DownloadAndInstallUpdate(DownloadUrl);
        }
        catch (Exception ex)
        {
            Log.Error("UpdateManager", ex.Message);
        }
    }

    #endregion
}
