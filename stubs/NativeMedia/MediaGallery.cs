// Stand-in for the NativeMedia package: capture and pick give the image file named by
// Stubs.DeviceScreen.PhotoFile (then clear it; none means the user cancelled); SaveAsync copies the file
// into the gallery folder.
namespace NativeMedia
{
    public enum MediaFileType { Image, Video }

    public interface IMediaFile : IDisposable
    {
        string NameWithoutExtension { get; }
        string Extension { get; }
        MediaFileType? Type { get; }
        Task<Stream> OpenReadAsync();
    }

    public class MediaPickRequest
    {
        public MediaPickRequest(int selectionLimit = 1, params MediaFileType[] types)
        {
            SelectionLimit = selectionLimit;
            Types = types;
        }

        public int SelectionLimit { get; }
        public MediaFileType[] Types { get; }
        public string Title { get; set; }
    }

    public class MediaPickResult
    {
        internal MediaPickResult(IEnumerable<IMediaFile> files) { Files = files; }
        public IEnumerable<IMediaFile> Files { get; }
    }

    /// <summary>The media kinds the app declares it uses (its permissions).</summary>
    public class NativeMediaOptions
    {
        public bool Photos { get; set; }
        public bool Cameras { get; set; }
        public bool Microphones { get; set; }
        public bool Videos { get; set; }
    }

    public static class MediaGallery
    {
        internal static NativeMediaOptions Options { get; set; } = new() { Photos = true, Cameras = true };

        public static bool CheckCapturePhotoSupport() => Options.Cameras;

        /// <summary>The photo the camera takes, or null when the user backs out.</summary>
        public static Task<IMediaFile> CapturePhotoAsync(CancellationToken token = default)
            => Task.FromResult(TakePhoto());

        /// <summary>
        /// The request's SelectionLimit, Title and token go unused here: at most one file comes
        /// back, and only if its type is among the requested ones. The real picker lets the user
        /// choose up to the limit.
        /// </summary>
        public static Task<MediaPickResult> PickAsync(MediaPickRequest request, CancellationToken token = default)
        {
            var file = TakePhoto();
            var wanted = file != null && (request.Types == null || request.Types.Length == 0 || request.Types.Contains(file.Type.Value));
            return Task.FromResult(new MediaPickResult(wanted ? new[] { file } : Array.Empty<IMediaFile>()));
        }

        public static async Task SaveAsync(MediaFileType type, string filePath)
        {
            var folder = Stubs.DeviceScreenFiles.GalleryFolder;
            Directory.CreateDirectory(folder);
            await using (var source = File.OpenRead(filePath))
            await using (var target = File.Create(Path.Combine(folder, Path.GetFileName(filePath))))
                await source.CopyToAsync(target);
            Stubs.DeviceScreen.RaiseChanged();
        }

        private static IMediaFile TakePhoto()
        {
            var path = Stubs.DeviceScreen.PhotoFile;
            Stubs.DeviceScreen.PhotoFile = null;
            Stubs.DeviceScreen.RaiseChanged();
            return path != null && File.Exists(path) ? new MediaFile(path) : null;
        }
    }

    internal class MediaFile : IMediaFile
    {
        private readonly string _path;
        private Stream _stream;

        public MediaFile(string path) { _path = path; }

        public string NameWithoutExtension => Path.GetFileNameWithoutExtension(_path);
        public string Extension => Path.GetExtension(_path).TrimStart('.');
        public MediaFileType? Type => Extension.ToLowerInvariant() is "mp4" or "3gp" or "mov" or "webm" ? MediaFileType.Video : MediaFileType.Image;

        public Task<Stream> OpenReadAsync() => Task.FromResult(_stream = File.OpenRead(_path));
        public void Dispose() => _stream?.Dispose();
    }

    public static class Platform
    {
        /// <summary>
        /// Nothing is kept here, whereas the real Init stores the activity that the camera and
        /// picker are started from.
        /// </summary>
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle) { }

        /// <summary>Capture and pick finish inside their own calls here, so no activity result is ever theirs.</summary>
        public static bool CheckCanProcessResult(int requestCode, Android.App.Result resultCode, Android.Content.Intent data) => false;

        public static void OnActivityResult(int requestCode, Android.App.Result resultCode, Android.Content.Intent data) { }
    }

    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseNativeMedia(this MauiAppBuilder builder, NativeMediaOptions options)
        {
            MediaGallery.Options = options;
            return builder;
        }
    }
}
