using System.Windows.Input;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Com.Ixnotec.SmartDialog.Student.ViewModels;

/// <summary>
/// 书籍列表(主页)
/// </summary>
public partial class BookListViewModel : BaseViewModel
{
    [ObservableProperty] private List<ExpandCollapseListItem> groupedBookList = new();
    [ObservableProperty] private string tip;

    public BookListViewModel(INavigationService navigationService) : base(navigationService)
    {
    }

    public void BindGroupedBookList()
    {
    }

    public void SetTip()
    {
    }

    public ICommand LoadingDataCommand => new AsyncRelayCommand(() => Task.CompletedTask);

    public ICommand GoMagCommand => new AsyncRelayCommand(() => Task.CompletedTask);

    public ICommand ShowVipCommand => new AsyncRelayCommand<object>(_ => Task.CompletedTask);
}

/// <summary>
/// 可展开/折叠的书籍分组
/// </summary>
public partial class ExpandCollapseListItem : ObservableObject
{
    [ObservableProperty] private bool isExpanded;
}
