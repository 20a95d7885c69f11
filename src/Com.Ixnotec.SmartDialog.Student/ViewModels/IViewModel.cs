namespace Com.Ixnotec.SmartDialog.Student.ViewModels
{
    /// <summary>
    /// Hooks for view creation, appearance, disappearance and destruction. Prepare runs before the
    /// asynchronous Initialize.
    /// </summary>
    public interface IViewModel
    {
        void ViewCreated();

        void ViewAppeared();

        void ViewDisappeared();

        void ViewDestroy(bool viewFinishing = true);

        /// <summary>
        /// 准备阶段
        /// </summary>
        void Prepare();

        /// <summary>
        /// 异步初始化
        /// </summary>
        /// <returns></returns>
        Task Initialize();
    }

    public interface IViewModelResult<TResult> : IViewModel
    {
        /// <summary>
        /// Navigation awaits this until the view model closes with a result.
        /// </summary>
        TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }
}

namespace Com.Ixnotec.SmartDialog.Student.ViewModels
{
    /// <summary>
    /// Takes a parameter when opened and gives a result when closed.
    /// </summary>
    public interface IViewModel<in TParameter, TResult> : IViewModel<TParameter>, IViewModelResult<TResult>
    {
    }

    /// <summary>
    /// View model of a popup; RequestClose, where set, closes its popup.
    /// </summary>
    public interface IPopupViewModel : IViewModel
    {
        Func<Task<bool>> RequestClose { get; set; }
    }
}
