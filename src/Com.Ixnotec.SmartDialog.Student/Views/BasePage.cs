/*
 * Base page that ties a MAUI ContentPage's lifecycle to its view model. Assigning ViewModel sets
 * the BindingContext and the bindable property, then calls ViewCreated. Appearing forwards
 * ViewAppeared, and disappearing calls ViewDisappeared followed by ViewDestroy(true). The back
 * button runs the view model's CloseCommand. The generic subclass adds a typed view of the same
 * value.
 */
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Microsoft.Maui.Controls;

namespace Com.Ixnotec.SmartDialog.Student.Views
{
    public class BasePage : ContentPage, IBindableView
    {
        public static readonly BindableProperty ViewModelProperty = BindableProperty.Create(
            nameof(ViewModel), typeof(IViewModel), typeof(BasePage));

        public BasePage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
        }

        public IViewModel ViewModel
        {
            // The getter reads back through BindingContext, so it is null whenever the context is
            // not a BaseViewModel, even if the setter was given another IViewModel.
            get => BindingContext as BaseViewModel;
            set
            {
                BindingContext = value;
                SetValue(ViewModelProperty, value);
                OnViewModelSet();
            }
        }

        public virtual void Release()
        {
        }

        protected virtual void OnViewModelSet()
        {
            ViewModel?.ViewCreated();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel?.ViewAppeared();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel?.ViewDisappeared();
            ViewModel?.ViewDestroy(true);
        }

        protected override bool OnBackButtonPressed()
        {
            if (ViewModel is BaseViewModel viewModel)
            {
                viewModel.CloseCommand.Execute(null);
                // Returning true marks the back press as handled, so the default navigation pop
                // does not also run.
                return true;
            }

            return base.OnBackButtonPressed();
        }
    }

    public class BasePage<TViewModel> : BasePage, IBindableView<TViewModel>
        where TViewModel : IViewModel
    {
        public static new readonly BindableProperty ViewModelProperty = BindableProperty.Create(
            nameof(ViewModel), typeof(TViewModel), typeof(BasePage<TViewModel>), default(TViewModel));

        public new TViewModel ViewModel
        {
            get => (TViewModel) base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}
