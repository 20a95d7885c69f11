/*
 * Navigation driven by view models. Each page is first registered against its view model type,
 * then opened by route or by view model type. It can be given a parameter and can hand back a
 * result when closed. The generic constraints bind each overload to a view model interface:
 * parameter overloads need IViewModel<TParameter>, and result overloads need
 * IViewModelResult<TResult>.
 */
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Com.Ixnotec.SmartDialog.Student.Views;
using Microsoft.Maui.Controls;

namespace Com.Ixnotec.SmartDialog.Student.Core
{
    public interface INavigationService
    {
        /// <summary>
        /// 绑定页面和视图模型
        /// </summary>
        /// <typeparam name="TView"></typeparam>
        /// <typeparam name="TViewModel"></typeparam>
        void RegisterPageAndViewModel<TView, TViewModel>()
            where TView : IBindableView
            where TViewModel : IViewModel;

        Task NavigateAsync(string route);

        Task CloseAsync(bool modal = false);

        Task PopToRootAsync();

        Task<bool> NavigateAsync<TViewModel>() where TViewModel : IViewModel;

        Task<bool> NavigateAsync<TViewModel, TParameter>(TParameter param) where TViewModel : IViewModel<TParameter>;

        Task<TResult> NavigateAsync<TViewModel, TResult>() where TViewModel : IViewModelResult<TResult>;

        Task<TResult> NavigateAsync<TViewModel, TParameter, TResult>(TParameter param) where TViewModel : IViewModel<TParameter, TResult>;

        Task<bool> CloseAsync(IViewModel viewModel);

        Task<bool> CloseAsync<TResult>(IViewModelResult<TResult> viewModel, TResult result);
    }
}
