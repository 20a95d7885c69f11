using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.ApplicationModel;

namespace Com.Ixnotec.SmartDialog.Student.ViewModels;

/// <summary>
/// 视图模型基类
/// </summary>
public partial class BaseViewModel : ObservableRecipient, IViewModel
{
    private readonly INavigationService _navigationService;

    /// <summary>
    /// 关闭窗口
    /// </summary>
    public Action? Closing { get; set; }

    /// <summary>
    /// 关闭命令
    /// </summary>
    protected ICommand closeCommand;

    /// <summary>
    /// 关闭窗口命令(默认是CloseAsync方法)
    /// </summary>
    public virtual ICommand CloseCommand => closeCommand ??= new AsyncRelayCommand(CloseAsync);

    /// <summary>
    /// 加载状态(默认false)
    /// </summary>
    [ObservableProperty] private bool isLoading;

    /// <summary>
    /// 表明视图模型被初始化过. 当页面被后退时, 该属性值为true
    /// </summary>
    [ObservableProperty] private bool initialized;

    public BaseViewModel() : this(AppService.GetService<INavigationService>())
    {
    }

    public BaseViewModel(INavigationService navigationService)
    {
        _navigationService = navigationService;
    }

    /// <summary>
    /// 导航服务
    /// </summary>
    public INavigationService NavigationService => _navigationService;

    /// <summary>
    /// 在创建前首先执行非异步操作
    /// </summary>
    public virtual void Prepare()
    {
    }

    /// <summary>
    /// 在ViewModel创建后异步执行
    /// </summary>
    public virtual Task Initialize()
    {
        Initialized = true;
        // A completed task, so overrides can return base.Initialize() without doing any async
        // work.
        return Task.FromResult(true);
    }

    /// <summary>
    /// 在View控件创建完毕后执行, 由具体的View调用
    /// </summary>
    public virtual void ViewCreated()
    {
    }

    /// <summary>
    /// 在View显示前被执行( Android: OnStart()方法 )
    /// </summary>
    public virtual void ViewAppeared()
    {
    }

    /// <summary>
    /// 在View即将消失时被执行( Android: OnStop()方法 )
    /// </summary>
    public virtual void ViewDisappeared()
    {
    }

    /// <summary>
    /// 在View即将摧毁前被执行( Android: OnDestroy()方法 )
    /// </summary>
    /// <param name="viewFinishing">应该destroy</param>
    public virtual void ViewDestroy(bool viewFinishing = true)
    {
    }

    /// <summary>
    /// 在主线程中修改IsLoading属性
    /// </summary>
    /// <param name="value">IsLoading属性</param>
    protected virtual void SetIsLoadingOnMainThread(bool value)
    {
        // Queues the assignment rather than running it, so IsLoading changes only after the
        // current main-thread work finishes.
        MainThread.BeginInvokeOnMainThread(() => { IsLoading = value; });
    }

    /// <summary>
    /// 执行关闭操作
    /// </summary>
    protected virtual async Task<bool> ExecuteCloseAsync()
    {
        // The callback is cleared after it runs so that a later close cannot invoke it a second
        // time.
        Closing?.Invoke();
        Closing = null;
        return await NavigationService.CloseAsync(this);
    }

    /// <summary>
    /// 关闭窗口命令实现
    /// </summary>
    protected virtual async Task CloseAsync()
    {
        await ExecuteCloseAsync();
    }
}

/// <summary>
/// VIewModel基类
/// </summary>
/// <typeparam name="TParameter">传入参数类型</typeparam>
public abstract class BaseViewModel<TParameter> : BaseViewModel, IViewModel<TParameter>
{
    /// <summary>
    /// 在ViewModel创建之前执行
    /// </summary>
    /// <param name="parameter">传入的参数</param>
    public abstract void Prepare(TParameter parameter);

    public BaseViewModel(INavigationService navigationService) : base(navigationService)
    {
    }
}

/// <summary>
/// 窗口返回结果的基类
/// </summary>
/// <typeparam name="TResult">返回类型</typeparam>
public abstract class BaseViewModelResult<TResult> : BaseViewModel, IViewModelResult<TResult>
{
    /// <summary>
    /// 表明视图当真正销毁时(主要是上级页面返回导致的View销毁)
    /// </summary>
    protected virtual bool IsViewFinishing { get; set; }

    public BaseViewModelResult(INavigationService navigationService) : base(navigationService)
    {
    }

    /// <summary>
    /// 返回结果
    /// </summary>
    public TaskCompletionSource<object> CloseCompletionSource { get; set; }

    public override void ViewDestroy(bool viewFinishing = true)
    {
        // IsViewFinishing is set by either close (with or without a result) or by a subclass;
        // the viewFinishing argument is not consulted here, as pages pass true on every
        // disappearance.
        if (IsViewFinishing)
        {
            // The result is cancelled only while the task is still pending, so that destroying the
            // view cannot overwrite a result that has already been set.
            if (CloseCompletionSource != null && !CloseCompletionSource.Task.IsCompleted &&
                CloseCompletionSource.Task.IsFaulted == false)
            {
                //若未返回结果, 则表示被Cancel
                CloseCompletionSource.TrySetCanceled();
            }
        }

        base.ViewDestroy(viewFinishing);
    }

    /// <summary>
    /// A close without a result also finishes the view, so the pending result is cancelled.
    /// </summary>
    protected override Task<bool> ExecuteCloseAsync()
    {
        IsViewFinishing = true;
        return base.ExecuteCloseAsync();
    }

    /// <summary>
    /// Has the same steps as the base close, but passes result to the navigation service and marks
    /// the view as finishing.
    /// </summary>
    protected virtual async Task<bool> ExecuteCloseAsync(TResult result)
    {
        // Set before closing so that the ViewDestroy that follows treats the destroy as final.
        IsViewFinishing = true;
        Closing?.Invoke();
        Closing = null;
        
        return await NavigationService.CloseAsync(this, result);
    }
}

/// <summary>
/// 带返回结果类型的页面基类
/// </summary>
/// <typeparam name="TParameter">传入参数类型</typeparam>
/// <typeparam name="TResult">返回结果类型</typeparam>
public abstract class BaseViewModel<TParameter, TResult> : BaseViewModelResult<TResult>, IViewModel<TParameter, TResult>
{
    /// <summary>
    /// 在ViewModel创建之前执行
    /// </summary>
    /// <param name="parameter">传入的参数</param>
    public abstract void Prepare(TParameter parameter);

    public BaseViewModel(INavigationService navigationService) : base(navigationService)
    {
    }
}
