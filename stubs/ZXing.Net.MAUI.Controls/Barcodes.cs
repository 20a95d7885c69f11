// Stand-in for ZXing.Net.Maui's barcode types (BarcodeFormat, BarcodeResult, BarcodeReaderOptions, CameraLocation,
// BarcodeDetectionEventArgs) and the drawing/reading they stand on, done with ZXing.Net.
using BigGustave;
using StbImageSharp;
using ZXing.Common;
using ZxFormat = global::ZXing.BarcodeFormat;

namespace ZXing.Net.Maui;

[Flags]
public enum BarcodeFormat
{
    Aztec = 1, Codabar = 2, Code39 = 4, Code93 = 8, Code128 = 16, DataMatrix = 32, Ean8 = 64, Ean13 = 128,
    Itf = 256, Pdf417 = 512, QrCode = 1024, UpcA = 2048, UpcE = 4096,
}

public enum CameraLocation { Rear, Front }

public class BarcodeReaderOptions
{
    /// <summary>Formats to look for; none set means all.</summary>
    public BarcodeFormat Formats { get; set; }
    public bool AutoRotate { get; set; }
    public bool Multiple { get; set; }
    public bool TryHarder { get; set; }
}

/// <summary>
/// Only the text and the format are carried here; ZXing.Net.Maui's result also carries the raw
/// bytes and the detected points.
/// </summary>
public record BarcodeResult(string Value, BarcodeFormat Format);

public class BarcodeDetectionEventArgs : EventArgs
{
    public BarcodeDetectionEventArgs(BarcodeResult[] results) => Results = results;
    public BarcodeResult[] Results { get; }
}

internal static class BarcodeImage
{
    private static readonly (BarcodeFormat Maui, ZxFormat Zx)[] Formats =
    {
        (BarcodeFormat.Aztec, ZxFormat.AZTEC), (BarcodeFormat.Codabar, ZxFormat.CODABAR), (BarcodeFormat.Code39, ZxFormat.CODE_39),
        (BarcodeFormat.Code93, ZxFormat.CODE_93), (BarcodeFormat.Code128, ZxFormat.CODE_128), (BarcodeFormat.DataMatrix, ZxFormat.DATA_MATRIX),
        (BarcodeFormat.Ean8, ZxFormat.EAN_8), (BarcodeFormat.Ean13, ZxFormat.EAN_13), (BarcodeFormat.Itf, ZxFormat.ITF),
        (BarcodeFormat.Pdf417, ZxFormat.PDF_417), (BarcodeFormat.QrCode, ZxFormat.QR_CODE), (BarcodeFormat.UpcA, ZxFormat.UPC_A),
        (BarcodeFormat.UpcE, ZxFormat.UPC_E),
    };

    /// <summary>Draws the value as a PNG of the given size in pixels.</summary>
    public static byte[] Encode(string value, BarcodeFormat format, int width, int height, Color foreground, Color background)
    {
        var options = new EncodingOptions { Width = width, Height = height, Margin = 1 };
        options.Hints[EncodeHintType.CHARACTER_SET] = "UTF-8";
        var matrix = new BarcodeWriterGeneric { Format = Formats.First(f => f.Maui == format).Zx, Options = options }.Encode(value);
        var png = PngBuilder.Create(matrix.Width, matrix.Height, false);
        foreach (var (x, y) in Enumerable.Range(0, matrix.Height).SelectMany(y => Enumerable.Range(0, matrix.Width).Select(x => (x, y))))
        {
            var c = matrix[x, y] ? foreground : background;
            png.SetPixel((byte)(c.Red * 255), (byte)(c.Green * 255), (byte)(c.Blue * 255), x, y);
        }
        using var stream = new MemoryStream();
        png.Save(stream);
        return stream.ToArray();
    }

    /// <summary>Reads the codes in a PNG/JPEG/BMP image; none found gives an empty array.</summary>
    public static BarcodeResult[] Decode(byte[] image, BarcodeReaderOptions options)
    {
        options ??= new BarcodeReaderOptions();
        var picture = ImageResult.FromMemory(image, ColorComponents.RedGreenBlueAlpha);
        var source = new RGBLuminanceSource(picture.Data, picture.Width, picture.Height, RGBLuminanceSource.BitmapFormat.RGBA32);
        var reader = new BarcodeReaderGeneric
        {
            AutoRotate = options.AutoRotate,
            Options = new DecodingOptions
            {
                TryHarder = options.TryHarder,
                PossibleFormats = options.Formats == 0 ? null : Formats.Where(f => options.Formats.HasFlag(f.Maui)).Select(f => f.Zx).ToList(),
            },
        };
        var found = options.Multiple ? reader.DecodeMultiple(source) : reader.Decode(source) is { } one ? new[] { one } : null;
        return (found ?? Array.Empty<Result>())
            .Select(r => new BarcodeResult(r.Text, Formats.FirstOrDefault(f => f.Zx == r.BarcodeFormat).Maui)).ToArray();
    }
}
