/*
 * Downloads an APK from a given URL through Android's DownloadManager into the public Downloads
 * folder, waits for the download to finish, then opens the system package installer on the file.
 * CheckUpdate is the entry point. It compares no versions and logs any exception instead of
 * rethrowing it. The wait runs on a background task that queries the download's status over and
 * over until it is successful, failed, or no longer found.
 */
using Android.Util;
using Com.Ixnotec.Ai.TalkEasy.Core;
using Android.App;
using Android.Net;
using Android.Content;
using Microsoft.Maui.ApplicationModel;
using Android.OS;
using Java.Lang;
using Android.Database;

namespace Com.Ixnotec.Ai.TalkEasy.Services;

public class UpdateManager : IUpdateManager
{
    private async Task DownloadAndInstallUpdate(string downloadUrl)
    {
        var downloadManager = (DownloadManager)Platform.AppContext.GetSystemService(Android.Content.Context.DownloadService);
        var request = new DownloadManager.Request(Android.Net.Uri.Parse(downloadUrl));
        request.SetAllowedNetworkTypes(DownloadNetwork.Wifi | DownloadNetwork.Mobile)
               .SetTitle(Microsoft.Maui.ApplicationModel.AppInfo.Name)  // 设置文件名
               .SetDescription("正在下载最新版本")  // 设置下载描述
               .SetMimeType("application/vnd.android.package-archive")  // 设置MIME类型
               .SetDestinationInExternalPublicDir(Android.OS.Environment.DirectoryDownloads, $"talkeasy_update.apk");

        // Enqueue returns the id that is later used both to poll the status and to get the
        // downloaded file's URI.
        var downloadId = downloadManager.Enqueue(request);

        // Wait for the download to complete
        await WaitForDownloadComplete(downloadManager, downloadId);

        // GetUriForDownloadedFile yields a content URI for the finished file, and the install
        // intent reads from it.
        InstallUpdate(downloadManager.GetUriForDownloadedFile(downloadId));
    }

    private static async Task WaitForDownloadComplete(DownloadManager downloadManager, long downloadId)
    {
        await Task.Run(() =>
        {
            bool downloading = true;
            // Builds a fresh query on each pass. States other than successful or failed, such as
            // pending, running or paused, keep the loop going.
            while (downloading)
            {
                var query = new DownloadManager.Query();
                query.SetFilterById(downloadId);
                using (var cursor = downloadManager.InvokeQuery(query))
                {
                    if (cursor != null && cursor.MoveToFirst())
                    {
                        var statusColumn = cursor.GetColumnIndex(DownloadManager.ColumnStatus);
                        var status = cursor.GetInt(statusColumn);
                        if (status == (int)DownloadStatus.Successful || status == (int)DownloadStatus.Failed)
                        {
                            downloading = false;
                        }
                    }
                    else
                    {
                        // A null or empty cursor means the manager no longer knows this download
                        // id, so waiting stops.
                        downloading = false;
                    }
                }
            }
        });
    }

    private static void InstallUpdate(Android.Net.Uri apkUri)
    {
        var installIntent = new Android.Content.Intent(Android.Content.Intent.ActionView);
        installIntent.SetDataAndType(apkUri, "application/vnd.android.package-archive");
        // NewTask is needed because the application context, not an activity, starts the
        // installer, and GrantReadUriPermission lets the installer read the content URI.
        installIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission);
        Platform.AppContext.StartActivity(installIntent);
    }

    public async Task CheckUpdate(string DownloadUrl)
    {
        try
        {
            await DownloadAndInstallUpdate(DownloadUrl);
        }
        catch (System.Exception ex)
        {
            // Errors go only to the log, and the returned task still completes normally.
            Log.Error("UpdateManager", ex.Message);
        }
    }
}
