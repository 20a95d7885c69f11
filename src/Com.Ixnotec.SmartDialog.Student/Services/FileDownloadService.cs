/*
 * Runs file downloads through the Downloader library and keeps at most one download per URL in a
 * dictionary. Starting a URL again stops and replaces the earlier download. The callbacks get the
 * URL, so one handler can serve many downloads. Entries are removed only on restart or
 * StopDownload, so a finished download stays listed and IsDownloading goes by its status.
 */
using Com.Ixnotec.SmartDialog.Student.Core;
using Downloader;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Com.Ixnotec.SmartDialog.Student.Services
{
    public class FileDownloadService : IFileDownloadService
    {
        private readonly Dictionary<string, IDownload> _downloaderDic = new Dictionary<string, IDownload>();

        public Task StartDownloadFileAsync(
            string url, 
            string savePath, 
            string saveFileName, 
            Action<string>? downloadStartedCallback = null, 
            Action<string, double>? downloadProgressCallback = null, 
            Action<string, string>? downloadCompletedCallback = null)
        {

            // The old entry is removed first so the new download takes the slot; only a running
            // download is stopped.
            if(_downloaderDic.TryGetValue(url, out var download))
            {
                _downloaderDic.Remove(url);
                if(download.Status == DownloadStatus.Running)
                {
                    download.Stop();
                }

            }

            var builder = DownloadBuilder.New().WithUrl(url).WithDirectory(savePath);
            if (saveFileName != null)
            {
                builder.WithFileName(saveFileName);
            }
            download = builder.Build();
            if (downloadStartedCallback != null)
            {
                download.DownloadStarted += (s, e) =>
                {
                    downloadStartedCallback.Invoke(url);
                };
            }
            if (downloadProgressCallback != null)
            {
                download.DownloadProgressChanged += (s, e) =>
                {
                    // Progress is a percentage from 0 to 100, given as a double.
                    downloadProgressCallback.Invoke(url, e.ProgressPercentage);
                };
            }
            if (downloadCompletedCallback != null)
            {
                download.DownloadFileCompleted += (s, e) =>
                {
                    // Null message means the download finished without error; a stopped one
                    // did not finish.
                    downloadCompletedCallback.Invoke(url, e.Error?.Message ?? (e.Cancelled ? "下载已取消" : null));
                };
            }
            // Registered before starting, so StopDownload and IsDownloading can see it while it
            // runs.
            _downloaderDic[url] = download;

            return download.StartAsync();
        }
   

        public void StopDownload(string url)
        {
            // Unknown URLs are ignored.
            if(_downloaderDic.TryGetValue(url, out var download))
            {
                _downloaderDic.Remove(url);
                download.Stop();
            }
        }

        public bool IsDownloading(string url)
        {
            // True only while running; a paused, stopped or finished entry reports false.
            if (_downloaderDic.TryGetValue(url, out var download))
            {
                return download.Status == DownloadStatus.Running;
            }

            return false;
        }
    }
}
