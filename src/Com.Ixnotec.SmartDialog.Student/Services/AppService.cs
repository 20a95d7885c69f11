using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;

namespace Com.Ixnotec.SmartDialog.Student.Services
{
    public static class AppService 
    {
        public static object? GetService(Type serviceType)
        {
            return Current.GetService(serviceType);
        }

        public static TService? GetService<TService>()
        {
            return Current.GetService<TService>();
        }

        public static TViewModel? GetViewModel<TViewModel>()
        {
            return Current.GetService<TViewModel>();
        }

        public static TView? GetPage<TView>()
        {
            return Current.GetService<TView>();
        }

        public static IServiceProvider Current =>
    #if WINDOWS10_0_17763_0_OR_GREATER
	        MauiWinUIApplication.Current.Services;
    #elif ANDROID
            MauiApplication.Current.Services;
    #elif IOS || MACCATALYST
            MauiUIApplicationDelegate.Current.Services;
    #else
	        IPlatformApplication.Current.Services;
    #endif
    }
}
