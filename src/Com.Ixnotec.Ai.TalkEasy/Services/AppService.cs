/*
 * Static shortcuts that resolve services, view models and pages from the running MAUI
 * application's service provider, which is read again from MauiApplication.Current on every call.
 */
namespace Com.Ixnotec.Ai.TalkEasy.Services;

public static class AppService
{
    public static IServiceProvider Current => MauiApplication.Current.Services;

    public static object GetService(Type serviceType) => Current.GetService(serviceType);

    public static TService GetService<TService>() => Current.GetService<TService>();

    public static TViewModel GetViewModel<TViewModel>() => Current.GetService<TViewModel>();

    public static TView GetPage<TView>() => Current.GetService<TView>();
}
