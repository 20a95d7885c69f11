/*
 * Hosts a view model for popups: assigning it sets BindingContext and a bindable property, then
 * calls the view model's ViewCreated, and the first Opened event awaits its Initialize. Tapping
 * outside cannot dismiss the popup.
 */
using System.Runtime;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Microsoft.Maui.Controls;
using System;

namespace Com.Ixnotec.SmartDialog.Student.Views
{
    public class PopupBasePage : Popup, IBindableView
    {
        public static readonly BindableProperty ViewModelProperty = BindableProperty.Create(nameof(ViewModel), typeof(IPopupViewModel), typeof(BasePage));
        public PopupBasePage()
        {
            CanBeDismissedByTappingOutsideOfPopup = false;
            Opened += PopupBasePage_Opened;
        }

        /// <summary>
        /// 设置视图关联视图模型
        /// </summary>
        public IViewModel ViewModel
        {
            get
            {
                // Reads back from BindingContext, so a context that is not an IViewModel yields
                // null.
                return BindingContext as IViewModel;
            }
            set
            {
                BindingContext = value;
                SetValue(ViewModelProperty, value);
                // Runs after BindingContext is set, so ViewCreated is reached through the getter
                // with the new value.
                OnViewModelSet();
            }
        }

        /// <summary>
        /// 视图模型绑定时回调
        /// </summary>
        protected virtual void OnViewModelSet()
        {
            ViewModel?.ViewCreated();
        }

        protected virtual async void PopupBasePage_Opened(object sender, PopupOpenedEventArgs e)
        {
            // Unsubscribing first makes Initialize run only on the first opening.
            Opened -= PopupBasePage_Opened;

            if (ViewModel != null)
            {
                await ViewModel.Initialize();
            }
        }
    }
}
