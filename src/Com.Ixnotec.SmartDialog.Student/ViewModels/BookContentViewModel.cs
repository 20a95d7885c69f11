/*
 * Popup view model that shows a title and body passed as a tuple at navigation. Prepare copies the
 * tuple into observable properties that the popup binds to.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Com.Ixnotec.SmartDialog.Student.ViewModels;

public partial class BookContentViewModel : BaseViewModel<(string title, string content)>, IPopupViewModel
{
    public BookContentViewModel(Core.INavigationService navigationService) : base(navigationService)
    {
    }

    public Func<Task<bool>> RequestClose { get; set; }
    [ObservableProperty] private string content;
    [ObservableProperty] private string title;

    public override void Prepare((string title, string content) parameter)
    {
        Title = parameter.title;
        Content = parameter.content;
    }
}
