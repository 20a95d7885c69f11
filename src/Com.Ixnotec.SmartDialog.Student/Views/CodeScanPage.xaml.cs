/*
 * Scans QR codes with the ZXing camera view and passes the first decoded value to the view model,
 * turning detection off so the page completes once.
 */
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using ZXing.Net.Maui;

namespace Com.Ixnotec.SmartDialog.Student.Views;

public partial class CodeScanPage : BasePage<CodeScanViewModel>
{
    public CodeScanPage()
    {
        InitializeComponent();
        rowDefinition1.Height = Utils.CommonUtils.SafeTopMargin;
        barcodeReader.Options = new BarcodeReaderOptions { Formats = BarcodeFormat.QrCode, AutoRotate = true, TryHarder = true };
    }

    /// <summary>
    /// 识别到码: 停止识别, 以第一个结果关闭页面
    /// </summary>
    private void BarcodesDetected(object sender, BarcodeDetectionEventArgs e)
    {
        if (e.Results.Length == 0) return;
        var code = e.Results[0].Value;
        Dispatcher.Dispatch(async () =>
        {
            // Detection events may queue several callbacks; checking IsDetecting on the UI thread
            // lets only the first reach CompleteAsync.
            if (!barcodeReader.IsDetecting) return;
            barcodeReader.IsDetecting = false;
            await ViewModel.CompleteAsync(code);
        });
    }
}
