// Stand-in for the Downloader package (DownloadBuilder, IDownload): a real HTTP download into a folder, with progress.
using System.ComponentModel;

namespace Downloader;

public enum DownloadStatus { None, Created, Running, Stopped, Completed, Failed }

public class DownloadStartedEventArgs : EventArgs
{
    public string FileName { get; init; }
}

public class DownloadProgressChangedEventArgs : EventArgs
{
    public double ProgressPercentage { get; init; }
}

public interface IDownload
{
    DownloadStatus Status { get; }
    event EventHandler<DownloadStartedEventArgs> DownloadStarted;
    event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;
    event EventHandler<AsyncCompletedEventArgs> DownloadFileCompleted;
    Task StartAsync(CancellationToken cancellationToken = default);
    void Stop();
}

public class DownloadBuilder
{
    string url, folder, fileName;

    public static DownloadBuilder New() => new();

    public DownloadBuilder WithUrl(string url) { this.url = url; return this; }

    public DownloadBuilder WithDirectory(string folder) { this.folder = folder; return this; }

    public DownloadBuilder WithFileName(string fileName) { this.fileName = fileName; return this; }

    /// <summary>Without a file name, the last segment of the URL's path names the file.</summary>
    public IDownload Build()
        => new Download(url, Path.Combine(folder ?? "", fileName ?? Path.GetFileName(new Uri(url).LocalPath)));
}

class Download(string url, string file) : IDownload
{
    static readonly HttpClient http = new();
    readonly CancellationTokenSource stop = new();

    public DownloadStatus Status { get; private set; } = DownloadStatus.Created;
    public event EventHandler<DownloadStartedEventArgs> DownloadStarted;
    public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;
    public event EventHandler<AsyncCompletedEventArgs> DownloadFileCompleted;

    public async Task StartAsync(CancellationToken cancellationToken = default)
    {
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(stop.Token, cancellationToken);
        Status = DownloadStatus.Running;
        Exception error = null;
        try
        {
            using var response = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cts.Token);
            response.EnsureSuccessStatusCode();
            DownloadStarted?.Invoke(this, new DownloadStartedEventArgs { FileName = file });
            var total = response.Content.Headers.ContentLength ?? -1;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            await using (var input = await response.Content.ReadAsStreamAsync(cts.Token))
            await using (var output = File.Create(file))
            {
                var buffer = new byte[81920];
                long received = 0;
                int n;
                while ((n = await input.ReadAsync(buffer, cts.Token)) > 0)
                {
                    await output.WriteAsync(buffer.AsMemory(0, n), cts.Token);
                    received += n;
                    if (total > 0) DownloadProgressChanged?.Invoke(this, new DownloadProgressChangedEventArgs { ProgressPercentage = received * 100.0 / total });
                }
            }
            if (total <= 0) DownloadProgressChanged?.Invoke(this, new DownloadProgressChangedEventArgs { ProgressPercentage = 100 });
            Status = DownloadStatus.Completed;
        }
        catch (OperationCanceledException e)
        {
            Status = DownloadStatus.Stopped;
            error = e;
        }
        catch (Exception e)
        {
            Status = DownloadStatus.Failed;
            error = e;
        }
        // A partial file is not left behind to pass for a finished one.
        if (error != null && File.Exists(file)) File.Delete(file);
        DownloadFileCompleted?.Invoke(this, new AsyncCompletedEventArgs(error, Status == DownloadStatus.Stopped, null));
    }

    public void Stop() => stop.Cancel();
}
