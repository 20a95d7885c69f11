/*
 * Shows pages and popups for view models and, for result-returning view models, gives the caller a
 * task that finishes when the view model is closed. A view model type must first be registered
 * against a view type. Navigation then resolves both from AppService, runs Prepare, and either
 * pushes the view onto the main NavigationPage's normal or modal stack or shows it as a popup over
 * the top page. Non-popup views then get Initialize. Result navigations attach a
 * TaskCompletionSource both to the view model and to a weak table; CloseAsync with a result pops
 * the page and completes that source, which resumes the waiting navigation call. Route-based
 * NavigateAsync instead looks the page type up in App.Routes and pushes it with no view model
 * lifecycle.
 */
using CommunityToolkit.Maui.Views;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Exceptions;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Com.Ixnotec.SmartDialog.Student.Views;

namespace Com.Ixnotec.SmartDialog.Student.Services
{
    public class NavigationService : INavigationService
    {
        /// <summary>
        /// Keyed by view model type. A view model type with no entry cannot be shown or closed
        /// through the view-model overloads, which then return false or default.
        /// </summary>
        private readonly Dictionary<Type, Type> viewModelToViewMap = new();
        /// <summary>
        /// Holds the pending result source for each view model instance. The weak keys do not keep
        /// a dropped view model alive, and a successful result close removes the entry.
        /// </summary>
        protected ConditionalWeakTable<IViewModel, TaskCompletionSource<object?>?> TaskCompletionResults { get; } = new();

        public NavigationService()
        {
        }

        public void RegisterPageAndViewModel<TView, TViewModel>()
            where TView : IBindableView
            where TViewModel : IViewModel
        {
            // A second registration for the same view model type replaces the earlier view type.
            viewModelToViewMap[typeof(TViewModel)] = typeof(TView);
        }

        /// <summary>
        /// Route navigation resolves only the page; no view model is prepared, initialized or bound
        /// here.
        /// </summary>
        public Task NavigateAsync(string route)
        {
            if (!App.Routes.TryGetValue(route, out var viewType))
            {
                throw new RouteNotFoundException();
            }

            if (Application.Current == null || Application.Current.MainPage == null)
                throw new InvalidOperationException("Application.Current or Application.Current.MainPage cannot be null.");

            // The resolved service must be a Page; anything else, including null, throws
            // TypeNotRegisteredException.
            if (AppService.GetService(viewType) is not Page page)
            {
                throw new TypeNotRegisteredException();
            }

            // A page type without NavigationPagePresentationAttribute is pushed non-modally and
            // without animation.
            var attribute = GetPageAttribute(viewType);

            if (!attribute.IsModal)
            {
                return Application.Current.MainPage!.Navigation!.PushAsync(page, attribute.Animated);
            }

            return Application.Current.MainPage!.Navigation!.PushModalAsync(page, attribute.Animated);
        }

        /// <summary>
        /// Pops from the stack chosen by the flag, animated, without reading any page attribute.
        /// </summary>
        public Task CloseAsync(bool modal = false)
        {
            if (Application.Current == null || Application.Current.MainPage == null)
                throw new InvalidOperationException("Application.Current or Application.Current.MainPage cannot be null.");

            if (!modal)
                return Application.Current.MainPage.Navigation.PopAsync();

            return PopModalAsync();
        }

        public Task PopToRootAsync()
        {
            if (Application.Current == null || Application.Current.MainPage == null)
                throw new InvalidOperationException("Application.Current or Application.Current.MainPage cannot be null.");

            return Application.Current.MainPage!.Navigation.PopToRootAsync();
        }

        /// <summary>
        /// These public overloads differ only in generic shape. They forward the view model type to
        /// the protected overloads below, which pick the matching lifecycle and result handling.
        /// </summary>
        public virtual Task<bool> NavigateAsync<TViewModel>()
            where TViewModel : IViewModel
        {
            return NavigateAsync(typeof(TViewModel));
        }

        public virtual Task<bool> NavigateAsync<TViewModel, TParameter>(TParameter param)
            where TViewModel : IViewModel<TParameter>
        {
            return NavigateAsync(typeof(TViewModel), param);
        }

        public virtual Task<TResult?> NavigateAsync<TViewModel, TResult>()
            where TViewModel : IViewModelResult<TResult>
        {
            return NavigateAsync<TResult>(typeof(TViewModel));
        }

        public virtual Task<TResult?> NavigateAsync<TViewModel, TParameter, TResult>(TParameter param)
            where TViewModel : IViewModel<TParameter, TResult>
        {
            return NavigateAsync<TParameter, TResult>(typeof(TViewModel), param);
        }

        /// <summary>
        /// The stack to pop is chosen by the presentation attribute of the view type registered for
        /// this view model's runtime type. An unregistered type returns false without touching
        /// either stack.
        /// </summary>
        public virtual async Task<bool> CloseAsync(IViewModel viewModel)
        {
            if (!viewModelToViewMap.TryGetValue(viewModel.GetType(), out var viewType))
            {
                return false;
            }

            var attribute = GetPageAttribute(viewType);

            await (attribute.IsModal
                ? PopModalAsync(attribute.Animated)
                : Application.Current.MainPage!.Navigation!.PopAsync(attribute.Animated));
            return true;
        }

        public virtual async Task<bool> CloseAsync<TResult>(IViewModelResult<TResult> viewModel, TResult result)
        {
            // The source is read from the weak table rather than from the view model. TryGetValue
            // leaves tcs null when no result navigation is pending, and every later use of it is
            // null-conditional.
            TaskCompletionResults.TryGetValue(viewModel, out var tcs);

            // Avoid dangling TCS
            viewModel.CloseCompletionSource = null;

            try
            {
                var succeeded = await CloseAsync(viewModel).ConfigureAwait(false);

                if (succeeded)
                {
                    // TrySetResult resumes the awaiting NavigateAsync with this result. The entry
                    // is then removed, so the table cannot complete this view model a second time.
                    tcs?.TrySetResult(result);
                    TaskCompletionResults.Remove(viewModel);
                }
                else
                {
                    // When nothing was popped, the source goes back onto the view model so that a
                    // later close can still finish it.
                    viewModel.CloseCompletionSource = tcs;
                }

                return succeeded;
            }
            catch (Exception e)
            {
                // A failure while popping faults the pending task; the waiting NavigateAsync
                // catches that and returns default, and this call returns false.
                tcs?.TrySetException(e);
                return false;
            }
        }

        protected virtual Task PopModalAsync(bool animate = true)
        {
            if (Application.Current == null || Application.Current.MainPage == null)
                throw new InvalidOperationException("Application.Current or Application.Current.MainPage cannot be null.");

            return Application.Current.MainPage!.Navigation!.PopModalAsync(animate);
        }

        /// <summary>
        /// Resolves the view model from AppService by type and casts it. A resolved object that
        /// does not implement the interface throws InvalidCastException, and a null one makes
        /// RunViewModelLifecycle throw ArgumentNullException before anything is shown.
        /// </summary>
        protected virtual Task<TResult?> NavigateAsync<TParameter, TResult>(Type viewModelType, TParameter param)
        {
            var viewModel = (IViewModel<TParameter, TResult>?)AppService.GetService(viewModelType);
            RunViewModelLifecycle(viewModel, param);
            return NavigateAsync(viewModel);
        }

        protected virtual Task<TResult?> NavigateAsync<TResult>(Type viewModelType)
        {
            var viewModel = (IViewModelResult<TResult>?)AppService.GetService(viewModelType);

            RunViewModelLifecycle(viewModel);

            return NavigateAsync(viewModel);
        }

        protected virtual Task<bool> NavigateAsync<TParameter>(Type viewModelType, TParameter param)
        {
            var viewModel = (IViewModel<TParameter>?)AppService.GetService(viewModelType);
            RunViewModelLifecycle(viewModel, param);
            return NavigateAsync(viewModel);
        }

        protected virtual Task<bool> NavigateAsync(Type viewModelType)
        {
            var viewModel = (IViewModel?)AppService.GetService(viewModelType);

            RunViewModelLifecycle(viewModel);

            return NavigateAsync(viewModel);
        }

        protected virtual async Task<bool> NavigateAsync(IViewModel? viewModel)
        {
            var succeeded = await ShowNavigationViewModelAsync(viewModel).ConfigureAwait(false);

            if (!succeeded)
            {
                return false;
            }

            // Popups are shown without Initialize on this path.
            if (viewModel is not IPopupViewModel)
            {
                // Initialize runs only after the page has been pushed, so the view is already
                // bound to this view model.
                await viewModel!.Initialize()
                    .ConfigureAwait(true);
            }

            return true;
        }

        protected virtual async Task<TResult?> NavigateAsync<TResult>(IViewModelResult<TResult>? viewModel)
        {
            // Popup view models return the popup's own result and never get a completion source or
            // Initialize.
            if (viewModel is IPopupViewModel)
            {
                return await ShowPopupAsync(viewModel);
            }

            var tcs = new TaskCompletionSource<object?>();
            viewModel!.CloseCompletionSource = tcs;

            // ConditionalWeakTable.Add throws ArgumentException if this same instance already has
            // a pending entry, for example when AppService returns one shared instance that is
            // navigated to again before it is closed.
            TaskCompletionResults.Add(viewModel, tcs);

            var succeeded = await ShowNavigationViewModelAsync(viewModel).ConfigureAwait(false);

            if (!succeeded)
            {
                // If the view could not be shown, the caller gets default at once.
                return default;
            }

            await viewModel.Initialize()
                .ConfigureAwait(true);

            try
            {
                // Waits here until CloseAsync with a result completes the source. Closing with 5
                // for an int TResult returns 5, while a faulted source yields default instead of
                // throwing.
                return (TResult?)await tcs.Task.ConfigureAwait(false);
            }
            catch (Exception _)
            {
                return default;
            }
        }

        protected virtual async Task<TResult?> NavigateAsync<TParameter, TResult>(IViewModel<TParameter, TResult>? viewModel)
        {
            if (viewModel is IPopupViewModel)
            {
                return await ShowPopupAsync(viewModel);
            }

            var tcs = new TaskCompletionSource<object?>();
            viewModel!.CloseCompletionSource = tcs;
            TaskCompletionResults.Add(viewModel, tcs);

            var succeeded = await ShowNavigationViewModelAsync(viewModel).ConfigureAwait(false);

            if (!succeeded)
            {
                return default;
            }

            await viewModel.Initialize()
                .ConfigureAwait(true);
            try
            {
                return (TResult?)await tcs.Task.ConfigureAwait(false);
            }
            catch (Exception _)
            {
                return default;
            }
        }

        /// <summary>
        /// Returns false when the view model type is unregistered or the resolved view is not an
        /// IBindableView. MainPage is expected to be a NavigationPage, because both stacks are read
        /// from it.
        /// </summary>
        private async Task<bool> ShowNavigationViewModelAsync(IViewModel? viewModel)
        {
            if (!viewModelToViewMap.TryGetValue(viewModel!.GetType(), out var viewType))
            {
                return false;
            }

            if (AppService.GetService(viewType) is not IBindableView view)
            {
                return false;
            }

            // The view model is bound before the view is displayed.
            view.ViewModel = viewModel;
            var nav = Application.Current.MainPage as NavigationPage;
            
            if (view is PopupBasePage basePage)
            {
                // A popup attaches to the topmost page: the last modal page, else the last page of
                // the navigation stack, else the NavigationPage itself.
                var topPage = nav.Navigation.ModalStack.LastOrDefault()
                              ?? nav.Navigation.NavigationStack.LastOrDefault()
                              ?? nav as Page;
                
                // ShowPopup is not awaited, so this reports success as soon as the popup opens,
                // and no result flows back from it.
                topPage.ShowPopup(basePage);
                return true;
            }

            var viewAttribute = GetPageAttribute(viewType);
            if (viewAttribute.IsModal)
            {
                await nav.Navigation.PushModalAsync(view as Page, viewAttribute.Animated);
            }
            else
            {
                await nav.Navigation.PushAsync(view as Page, viewAttribute.Animated);
            }

            return true;
        }

        /// <summary>
        /// Returns default when the view model type is unregistered or the resolved view is not a
        /// PopupBasePage; otherwise the result comes from the popup's own task.
        /// </summary>
        protected virtual Task<TResult?> ShowPopupAsync<TResult>(IViewModelResult<TResult> viewModel)
        {
            if (!viewModelToViewMap.TryGetValue(viewModel.GetType(), out var viewType))
            {
                return Task.FromResult<TResult?>(default);
            }

            if (AppService.GetService(viewType) is not PopupBasePage view)
            {
                return Task.FromResult<TResult?>(default);
            }

            view.ViewModel = viewModel;
            var nav = Application.Current.MainPage as NavigationPage;
            
            var topPage = nav.Navigation.ModalStack.LastOrDefault()
                          ?? nav.Navigation.NavigationStack.LastOrDefault()
                          ?? nav as Page;
            // The popup's task gives an object; a result that is not a TResult gives default.
            return topPage.ShowPopupAsync(view).ContinueWith(t => t.Result is TResult result ? result : default);
        }

        protected virtual NavigationPagePresentationAttribute GetPageAttribute(Type pageType)
        {
            var attribute = pageType.GetCustomAttribute<NavigationPagePresentationAttribute>();

            // The fallback is non-modal, not animated and tied to the requested type.
            return attribute ?? new NavigationPagePresentationAttribute()
            {
                IsModal = false,
                Animated = false,
                ViewType = pageType
            };
        }

        protected void RunViewModelLifecycle(IViewModel? viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            try
            {
                viewModel.Prepare();
            }
            catch (Exception _)
            {
                // Any exception from Prepare is replaced by a plain Exception that names the view
                // model type.
                throw new Exception("Problem running viewModel lifecycle of type " + viewModel.GetType().Name);
            }
        }

        protected void RunViewModelLifecycle<TParameter>(IViewModel<TParameter>? viewModel, TParameter? param)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            try
            {
                // The parameterless Prepare runs first, then Prepare(param); a failure in either
                // one is reported by the same wrapped exception.
                viewModel.Prepare();
                viewModel.Prepare(param);
            }
            catch (Exception _)
            {
                throw new Exception("Problem running viewModel lifecycle of type " + viewModel.GetType().Name);
            }
        }
    }
}
