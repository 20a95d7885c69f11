/*
 * Scan page model: Prepare sets the title, CompleteAsync closes with the scanned text, and a plain
 * close returns null.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Com.Ixnotec.SmartDialog.Student.Core;

namespace Com.Ixnotec.SmartDialog.Student.ViewModels;

/// <summary>
/// 扫码页: 传入标题, 返回扫到的文本(未扫到就关闭时为 null)
/// </summary>
public partial class CodeScanViewModel : BaseViewModel<string, string>
{
    [ObservableProperty] private string? title;

    public CodeScanViewModel(INavigationService navigationService) : base(navigationService)
    {
    }

    public override void Prepare(string parameter)
    {
        Title = parameter;
    }

    /// <summary>
    /// 扫到码: 关闭页面并返回结果
    /// </summary>
    public Task<bool> CompleteAsync(string code) => ExecuteCloseAsync(code);

    /// <summary>
    /// null! only silences the nullable warning; callers get null for a close without a scan.
    /// </summary>
    protected override Task CloseAsync() => ExecuteCloseAsync(null!);
}
