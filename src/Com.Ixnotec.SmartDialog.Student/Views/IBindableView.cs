/*
 * Views that expose their view model. The generic form hides the untyped ViewModel with a typed
 * one, so implementers provide both properties.
 */
using Com.Ixnotec.SmartDialog.Student.ViewModels;

namespace Com.Ixnotec.SmartDialog.Student.Views
{
    public interface IBindableView
    {
        IViewModel ViewModel { get; set; }
    }

    public interface IBindableView<TViewModel> : IBindableView where TViewModel : Com.Ixnotec.SmartDialog.Student.ViewModels.IViewModel
    {
        new TViewModel ViewModel { get; set; }
    }
}
