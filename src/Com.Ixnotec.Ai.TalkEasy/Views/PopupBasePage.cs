/*
 * Base classes for popups bound to a view model. Setting ViewModel stores it as the BindingContext
 * and in the bindable property, then calls OnViewModelSet, which tells the view model its view was
 * created. The generic subclass adds typed access. Once a view model is set, it also gives that
 * view model a RequestClose callback, which clears itself and closes the popup.
 */
using CommunityToolkit.Maui.Views;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Com.Ixnotec.Ai.TalkEasy.Views
{
    public class PopupBasePage : Popup, IBindableView
    {
        public static readonly BindableProperty ViewModelProperty =
            BindableProperty.Create(nameof(ViewModel), typeof(IPopupViewModel), typeof(BasePage));

        public IViewModel? ViewModel
        {
            // The value is read back from BindingContext, so a context assigned elsewhere that is
            // not an IViewModel reads as null.
            get => BindingContext as IViewModel;
            set
            {
                BindingContext = value;
                SetValue(ViewModelProperty, value);
                OnViewModelSet();
            }
        }

        public PopupBasePage()
        {
            Color = Colors.Transparent;
            CanBeDismissedByTappingOutsideOfPopup = true;
        }

        protected virtual void OnViewModelSet()
        {
            ViewModel?.ViewCreated();
        }
    }

    public class PopupBasePage<TViewModel> : PopupBasePage, IBindableView<TViewModel>
        where TViewModel : IPopupViewModel
    {
        public static new readonly BindableProperty ViewModelProperty =
            BindableProperty.Create(nameof(ViewModel), typeof(TViewModel), typeof(PopupBasePage<TViewModel>));

        public new TViewModel ViewModel
        {
            // If BindingContext holds a non-null object of a different type, this cast throws
            // InvalidCastException.
            get => (TViewModel)base.ViewModel;
            set
            {
                // The hiding property is set first, so typed bindings and OnViewModelSet see it.
                SetValue(ViewModelProperty, value);
                base.ViewModel = value;
            }
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            if (ViewModel != null)
            {
                ViewModel.RequestClose = RequestCloseFromViewModel;
            }
        }

        protected virtual async Task<bool> RequestCloseFromViewModel()
        {
            // The callback is cleared before closing, so the view model cannot start a second
            // close through it.
            ViewModel.RequestClose = null;
            await CloseAsync();
            return true;
        }
    }
}
