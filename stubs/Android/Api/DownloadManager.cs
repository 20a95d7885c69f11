// Stand-in for android.app.DownloadManager and the cursor its queries return: downloads really run over
// HTTP (HttpClient) into the folder the request names.
namespace Android.App
{
    public enum DownloadStatus { Pending = 1, Running = 2, Paused = 4, Successful = 8, Failed = 16 }

    [Flags]
    public enum DownloadNetwork { Mobile = 1, Wifi = 2 }

    public class DownloadManager : Java.Lang.Object
    {
        public const string ColumnId = "_id";
        public const string ColumnStatus = "status";
        public const string ColumnBytesDownloadedSoFar = "bytes_so_far";
        public const string ColumnTotalSizeBytes = "total_size";
        public const string ColumnLocalUri = "local_uri";

        internal static DownloadManager Instance { get; } = new();
        private static readonly HttpClient Http = new();
        private readonly Dictionary<long, Download> _downloads = new();
        private long _nextId;

        private DownloadManager() { }

        private class Download
        {
            public string File;
            public DownloadStatus Status = DownloadStatus.Pending;
            public long SoFar;
            public long Total = -1;
        }

        public long Enqueue(Request request)
        {
            var download = new Download { File = request.DestinationFile };
            long id;
            lock (_downloads)
            {
                id = ++_nextId;
                _downloads[id] = download;
            }
            // The download starts at once on the thread pool with no queue, and
            // SetAllowedNetworkTypes has no effect; Android schedules the download and holds it to
            // the allowed networks.
            _ = Task.Run(() => RunAsync(request.Uri.ToString(), download));
            return id;
        }

        private static async Task RunAsync(string url, Download download)
        {
            try
            {
                using var response = await Http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                response.EnsureSuccessStatusCode();
                download.Total = response.Content.Headers.ContentLength ?? -1;
                download.Status = DownloadStatus.Running;
                Directory.CreateDirectory(Path.GetDirectoryName(download.File));
                await using (var input = await response.Content.ReadAsStreamAsync())
                await using (var output = File.Create(download.File))
                {
                    var buffer = new byte[81920];
                    int n;
                    while ((n = await input.ReadAsync(buffer)) > 0)
                    {
                        await output.WriteAsync(buffer.AsMemory(0, n));
                        download.SoFar += n;
                    }
                }
                download.Total = download.SoFar;
                download.Status = DownloadStatus.Successful;
            }
            catch (Exception e)
            {
                Console.WriteLine($"E/DownloadManager: {url}: {e.Message}");
                download.Status = DownloadStatus.Failed;
            }
        }

        public Android.Database.ICursor InvokeQuery(Query query)
        {
            var rows = new List<object[]>();
            lock (_downloads)
            {
                foreach (var (id, d) in _downloads)
                {
                    if (query.Ids != null && !query.Ids.Contains(id)) continue;
                    rows.Add(new object[] { id, (int)d.Status, d.SoFar, d.Total, new Uri(d.File).AbsoluteUri });
                }
            }
            return new Android.Database.MatrixCursor(
                new[] { ColumnId, ColumnStatus, ColumnBytesDownloadedSoFar, ColumnTotalSizeBytes, ColumnLocalUri }, rows);
        }

        /// <summary>The downloaded file, or null while it is not downloaded successfully.</summary>
        public Android.Net.Uri GetUriForDownloadedFile(long id)
        {
            lock (_downloads)
            {
                // Gives a file URI of the saved path, where Android returns a content URI from its
                // downloads provider.
                return _downloads.TryGetValue(id, out var d) && d.Status == DownloadStatus.Successful
                    ? Android.Net.Uri.Parse(new Uri(d.File).AbsoluteUri) : null;
            }
        }

        public class Request : Java.Lang.Object
        {
            public Request(Android.Net.Uri uri)
            {
                Uri = uri;
                DestinationFile = Path.Combine(Android.Content.Context.DataFolder, "downloads", Guid.NewGuid().ToString("N"));
            }

            internal Android.Net.Uri Uri { get; }
            internal string DestinationFile { get; private set; }
            public string Title { get; private set; }
            public string Description { get; private set; }
            public string MimeType { get; private set; }

            public Request SetAllowedNetworkTypes(DownloadNetwork flags) => this;
            /// <summary>
            /// Title and description are only stored and no notification is shown, unlike Android,
            /// which by default shows one while the download runs.
            /// </summary>
            public Request SetTitle(string title) { Title = title; return this; }
            public Request SetDescription(string description) { Description = description; return this; }
            public Request SetMimeType(string mimeType) { MimeType = mimeType; return this; }

            public Request SetDestinationInExternalPublicDir(string dirType, string subPath)
            {
                DestinationFile = Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(dirType).AbsolutePath, subPath);
                return this;
            }
        }

        public class Query : Java.Lang.Object
        {
            internal long[] Ids { get; private set; }
            public Query SetFilterById(params long[] ids) { Ids = ids; return this; }
        }
    }
}

namespace Android.Database
{
    public interface ICursor : Android.Runtime.IJavaObject
    {
        bool MoveToFirst();
        int GetColumnIndex(string columnName);
        int GetInt(int columnIndex);
        long GetLong(int columnIndex);
    }

    /// <summary>A cursor over rows held in memory.</summary>
    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        private readonly string[] _columns;
        private readonly List<object[]> _rows;
        private int _position = -1;

        public MatrixCursor(string[] columnNames, List<object[]> rows)
        {
            _columns = columnNames;
            _rows = rows;
        }

        public bool MoveToFirst() => (_position = 0) < _rows.Count;
        public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);
        /// <summary>
        /// Reading before MoveToFirst or past the last row throws ArgumentOutOfRangeException here,
        /// where Android's cursors throw CursorIndexOutOfBoundsException.
        /// </summary>
        public int GetInt(int columnIndex) => Convert.ToInt32(_rows[_position][columnIndex]);
        public long GetLong(int columnIndex) => Convert.ToInt64(_rows[_position][columnIndex]);
    }
}
