/*
 * Supplies handlers and placeholders for custom controls. The wave handler maps CurrentValue and
 * IsPlaying changes onto a native WaveView. The snapshot handler sets its Snapshot delegate on a
 * SnapshotableView when connected and clears it on disconnect. Snapshot paints a white canvas at
 * device pixels, draws each file-backed Image inside the view scaled to fit and centered, and
 * writes a PNG. The label handler, the label class and the platform effect add no behaviour of
 * their own.
 */
using Com.Ixnotec.SmartDialog.Student.Controls;
using Microsoft.Maui.Handlers;

namespace Com.Ixnotec.SmartDialog.Student.Platforms.Handlers
{
    /// <summary>
    /// 录音波形: 按 CurrentValue(音量)绘制
    /// </summary>
    public class SoundWaveViewHandler : ViewHandler<SoundWaveView, Droid.WaveView>
    {
        /// <summary>
        /// Built on ViewMapper, so the standard view properties are still mapped.
        /// </summary>
        public static readonly IPropertyMapper<SoundWaveView, SoundWaveViewHandler> Mapper = new PropertyMapper<SoundWaveView, SoundWaveViewHandler>(ViewMapper)
        {
            // 音量 → 波形高度
            [nameof(SoundWaveView.CurrentValue)] = (handler, view) => handler.PlatformView.SetVolume(view.CurrentValue),
            [nameof(SoundWaveView.IsPlaying)] = (handler, view) =>
            {
                // Run is called on every IsPlaying change, after Playing is updated, whether
                // playback turned on or off.
                handler.PlatformView.Playing = view.IsPlaying;
                handler.PlatformView.Run();
            },
        };

        public SoundWaveViewHandler() : base(Mapper) { }

        protected override Droid.WaveView CreatePlatformView() => new Droid.WaveView(Platform.AppContext);
    }

    /// <summary>
    /// 可截图的视图
    /// </summary>
    public class SnapshotableViewHandler : ContentViewHandler
    {
        protected override object CreatePlatformView() => new object();

        protected override void ConnectHandler(object platformView)
        {
            base.ConnectHandler(platformView);
            // Setting the delegate here and clearing it in DisconnectHandler keeps the view from
            // calling a detached handler.
            if (VirtualView is SnapshotableView view) view.SnapshotRequested = Snapshot;
        }

        protected override void DisconnectHandler(object platformView)
        {
            if (VirtualView is SnapshotableView view) view.SnapshotRequested = null;
            base.DisconnectHandler(platformView);
        }

        /// <summary>
        /// 截图保存为 PNG: 无原生视图时, 按视图大小(像素)铺白底, 把其中的图片等比居中画上
        /// </summary>
        private bool Snapshot(string fileName)
        {
            // Returns false without writing anything when the virtual view is not a View or no
            // file name is given.
            if (VirtualView is not View view || string.IsNullOrEmpty(fileName)) return false;
            var density = DeviceDisplay.Current.MainDisplayInfo.Density > 0 ? DeviceDisplay.Current.MainDisplayInfo.Density : 1;
            // The size falls back from the laid-out size to the requested size and then to 300,
            // and is converted to pixels with a minimum of 1. E.g. Width 0 with WidthRequest 200
            // at density 2.5 gives 500 pixels.
            int Pixels(double size, double request) => (int)Math.Max(1, (size > 0 ? size : request > 0 ? request : 300) * density);
            int width = Pixels(view.Width, view.WidthRequest), height = Pixels(view.Height, view.HeightRequest);
            // Three bytes per pixel, all set to 255, make a white RGB canvas.
            var rgb = Enumerable.Repeat((byte)255, width * height * 3).ToArray();
            // Only images with a FileImageSource whose file exists are drawn, and later images
            // paint over earlier ones.
            foreach (var file in view.GetVisualTreeDescendants().OfType<Image>().Select(i => (i.Source as FileImageSource)?.File).Where(File.Exists))
            {
                var image = StbImageSharp.ImageResult.FromMemory(File.ReadAllBytes(file), StbImageSharp.ColorComponents.RedGreenBlue);
                // The fit scale keeps the aspect ratio. E.g. a 1000x500 image on a 500x500 canvas
                // gets scale 0.5, size 500x250, left 0 and top 125.
                var scale = Math.Min((double)width / image.Width, (double)height / image.Height);
                int w = (int)(image.Width * scale), h = (int)(image.Height * scale), left = (width - w) / 2, top = (height - h) / 2;
                for (var y = 0; y < h; y++)
                    for (var x = 0; x < w; x++)
                        Array.Copy(image.Data, ((int)(y / scale) * image.Width + (int)(x / scale)) * 3, rgb, ((top + y) * width + left + x) * 3, 3);
            }
            // false means no alpha channel, matching the three-byte RGB buffer.
            var png = BigGustave.PngBuilder.Create(width, height, false);
            for (var y = 0; y < height; y++)
                for (var x = 0; x < width; x++)
                    png.SetPixel(rgb[(y * width + x) * 3], rgb[(y * width + x) * 3 + 1], rgb[(y * width + x) * 3 + 2], x, y);
            // Creates the target folder first, so File.Create does not fail on a missing
            // directory.
            Directory.CreateDirectory(Path.GetDirectoryName(fileName)!);
            using var stream = File.Create(fileName);
            png.Save(stream);
            return true;
        }
    }

    /// <summary>
    /// 按宽度自动缩小字号的 Label
    /// </summary>
    public class AutoFontSizeLabelHandler : LabelHandler
    {
        protected override object CreatePlatformView() => new object();
    }
}

namespace Com.Ixnotec.SmartDialog.Student.Controls
{
    public class AutoFontSizeLabel : Label
    {
    }
}

namespace Com.Ixnotec.SmartDialog.Student.Effects
{
    public class GridTappedPlatformEffect : Microsoft.Maui.Controls.Platform.PlatformEffect
    {
        protected override void OnAttached() { }

        protected override void OnDetached() { }
    }
}
