// Stand-in for ZXing.Net.Maui.Controls views: BarcodeGeneratorView draws its code into a PNG file shown as an Image;
// CameraBarcodeReaderView's camera frame is the Device's photo file (Stubs.DeviceScreen.PhotoFile).
using System.Security.Cryptography;
using System.Text;
using Stubs;

namespace ZXing.Net.Maui.Controls;

public class BarcodeGeneratorView : ContentView
{
    public static readonly BindableProperty ValueProperty = Create(nameof(Value), typeof(string), null);
    public static readonly BindableProperty FormatProperty = Create(nameof(Format), typeof(BarcodeFormat), BarcodeFormat.QrCode);
    public static readonly BindableProperty ForegroundColorProperty = Create(nameof(ForegroundColor), typeof(Color), Colors.Black);

    private static BindableProperty Create(string name, Type type, object defaultValue) =>
        BindableProperty.Create(name, type, typeof(BarcodeGeneratorView), defaultValue, propertyChanged: (b, o, n) => ((BarcodeGeneratorView)b).Draw());

    public string Value { get => (string)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
    public BarcodeFormat Format { get => (BarcodeFormat)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
    public Color ForegroundColor { get => (Color)GetValue(ForegroundColorProperty); set => SetValue(ForegroundColorProperty, value); }

    /// <summary>The code as a PNG, WidthRequest x HeightRequest pixels (300 where unset); null without a value.</summary>
    public byte[] RenderPng()
    {
        if (string.IsNullOrEmpty(Value)) return null;
        int Size(double request) => request > 0 ? (int)request : 300;
        return BarcodeImage.Encode(Value, Format, Size(WidthRequest), Size(HeightRequest), ForegroundColor ?? Colors.Black, BackgroundColor ?? Colors.White);
    }

    /// <summary>The file the shown Image reads, under the Device's output folder.</summary>
    public string ImageFile { get; private set; }

    private void Draw()
    {
        var png = RenderPng();
        if (png == null) { Content = null; ImageFile = null; return; }
        var name = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(Format + ":" + Value)))[..16];
        ImageFile = Path.Combine(DeviceScreen.OutputFolder, "barcodes", name + ".png");
        Directory.CreateDirectory(Path.GetDirectoryName(ImageFile));
        File.WriteAllBytes(ImageFile, png);
        Content = new Image { Source = ImageSource.FromFile(ImageFile), Aspect = Aspect.AspectFit };
    }
}

public class CameraBarcodeReaderView : ContentView
{
    public static readonly BindableProperty OptionsProperty = BindableProperty.Create(nameof(Options), typeof(BarcodeReaderOptions), typeof(CameraBarcodeReaderView), null);
    public static readonly BindableProperty IsDetectingProperty = BindableProperty.Create(nameof(IsDetecting), typeof(bool), typeof(CameraBarcodeReaderView), true);
    public static readonly BindableProperty IsTorchOnProperty = BindableProperty.Create(nameof(IsTorchOn), typeof(bool), typeof(CameraBarcodeReaderView), false);
    public static readonly BindableProperty CameraLocationProperty = BindableProperty.Create(nameof(CameraLocation), typeof(CameraLocation), typeof(CameraBarcodeReaderView), CameraLocation.Rear);

    public BarcodeReaderOptions Options { get => (BarcodeReaderOptions)GetValue(OptionsProperty); set => SetValue(OptionsProperty, value); }
    public bool IsDetecting { get => (bool)GetValue(IsDetectingProperty); set => SetValue(IsDetectingProperty, value); }
    public bool IsTorchOn { get => (bool)GetValue(IsTorchOnProperty); set => SetValue(IsTorchOnProperty, value); }
    public CameraLocation CameraLocation { get => (CameraLocation)GetValue(CameraLocationProperty); set => SetValue(CameraLocationProperty, value); }

    public event EventHandler<BarcodeDetectionEventArgs> BarcodesDetected;

    private IDispatcherTimer camera;

    /// <summary>The camera runs while the view is in a window: it takes a frame every half second.</summary>
    public CameraBarcodeReaderView()
    {
        PropertyChanged += (_, e) =>
        {
            if (e.PropertyName != nameof(Window)) return;
            camera?.Stop();
            camera = null;
            if (Window == null || Dispatcher == null) return;
            camera = Dispatcher.CreateTimer();
            camera.Interval = TimeSpan.FromMilliseconds(500);
            camera.Tick += (_, _) => { try { CaptureFrame(); } catch (Exception ex) { Console.WriteLine("E/Camera: " + ex.Message); } };
            camera.Start();
        };
    }

    /// <summary>
    /// The camera takes a frame: the image in DeviceScreen.PhotoFile is read and, when it holds a code,
    /// BarcodesDetected is raised with what was read. No photo, no code or detection off: no event, empty result.
    /// </summary>
    public BarcodeResult[] CaptureFrame()
    {
        var file = DeviceScreen.PhotoFile;
        if (!IsDetecting || string.IsNullOrEmpty(file)) return Array.Empty<BarcodeResult>();
        var results = BarcodeImage.Decode(File.ReadAllBytes(file), Options);
        if (results.Length > 0) BarcodesDetected?.Invoke(this, new BarcodeDetectionEventArgs(results));
        return results;
    }
}

/// <summary>The plain camera preview; the app only registers its handler.</summary>
public class CameraView : ContentView
{
}

public static class AppHostBuilderExtensions
{
    /// <summary>The views need no set-up here; the app maps their handlers itself.</summary>
    public static MauiAppBuilder UseBarcodeReader(this MauiAppBuilder builder) => builder;
}
