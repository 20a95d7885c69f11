// Stand-in for ZXing.Net.Maui's handlers: headless handlers with no platform view behind them.
using Microsoft.Maui.Handlers;

namespace ZXing.Net.Maui;

public class CameraBarcodeReaderViewHandler : ViewHandler<IView, object>
{
    public CameraBarcodeReaderViewHandler() : base(ViewMapper) { }
    /// <summary>
    /// A bare object takes the place of the library's native platform view.
    /// </summary>
    protected override object CreatePlatformView() => new();
}

public class CameraViewHandler : ViewHandler<IView, object>
{
    public CameraViewHandler() : base(ViewMapper) { }
    protected override object CreatePlatformView() => new();
}

public class BarcodeGeneratorViewHandler : ViewHandler<IView, object>
{
    public BarcodeGeneratorViewHandler() : base(ViewMapper) { }
    protected override object CreatePlatformView() => new();
}
