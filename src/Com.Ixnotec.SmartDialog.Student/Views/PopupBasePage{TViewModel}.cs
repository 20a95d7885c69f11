/*
 * Gives the popup page a view model typed as TViewModel by reading and writing the base page's
 * untyped value, and registers a matching bindable property typed to TViewModel.
 */
using Microsoft.Maui.Controls;
using Com.Ixnotec.SmartDialog.Student.ViewModels;

namespace Com.Ixnotec.SmartDialog.Student.Views;

public class PopupBasePage<TViewModel> : PopupBasePage, IBindableView<TViewModel>
    where TViewModel : IPopupViewModel
{
    public new TViewModel ViewModel
    {
        // The cast throws if the base page holds a value that is not a TViewModel.
        get => (TViewModel) base.ViewModel;
        set => base.ViewModel = value;
    }

    public new static readonly BindableProperty ViewModelProperty = BindableProperty.Create(
        nameof(ViewModel),
        typeof(TViewModel),
        typeof(PopupBasePage<TViewModel>),
        default(TViewModel)
    );
}
