/*
 * Web page model: Prepare copies URL and title for binding, and closing always returns true.
 */
using Com.Ixnotec.SmartDialog.Student.Core;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Com.Ixnotec.SmartDialog.Student.ViewModels;

/// <summary>
/// 网页(协议、帮助等): 参数为地址、标题, 及关闭后是否直接返回
/// </summary>
public partial class CommonWebPageViewModel : BaseViewModel<(string url, string title, bool immBack), bool>
{
    [ObservableProperty] private string url;
    [ObservableProperty] private string title;

    public CommonWebPageViewModel(INavigationService navigationService) : base(navigationService)
    {
    }

    /// <summary>
    /// Only url and title are stored; immBack is not used by this class.
    /// </summary>
    public override void Prepare((string url, string title, bool immBack) parameter)
    {
        Url = parameter.url;
        Title = parameter.title;
    }

    protected override Task CloseAsync() => ExecuteCloseAsync(true);
}
