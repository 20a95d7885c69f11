#if ANDROID
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views.InputMethods;
#endif
using CommunityToolkit.Maui;
using NativeMedia;
using Plugin.InAppBilling;
using Syncfusion.Maui.Core.Hosting;
using FFImageLoading.Maui;
using ZXing.Net.Maui.Controls;
using Com.Ixnotec.SmartDialog.Student.Controls;
using Syncfusion.Maui.Popup;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Effects;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Platforms.Handlers;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Com.Ixnotec.SmartDialog.Student.Views;
using Microsoft.Extensions.Logging;
using ZXing.Net.Maui;

namespace Com.Ixnotec.SmartDialog.Student;

public static class MauiProgram
{
    /// <summary>
    /// 注册组件
    /// </summary>
    public static MauiApp CreateMauiApp()
    {
       
        var builder = MauiApp.CreateBuilder();
        builder
             .UseMauiApp<App>()
             .UseMauiCommunityToolkit()
             .ConfigureSyncfusionCore()
             .ConfigureEffects(effects =>               {                 
                  effects.Add<ViewTouchEffect, ViewTouchPlatformEffect>();                 
                  effects.Add<GridTappedEffect, GridTappedPlatformEffect>();             
             })
            .UseFFImageLoading()
            .UseBarcodeReader()
            .UseNativeMedia(new()
            {
                Photos = true,
                Cameras = true,
                Microphones = true,
                Videos = true
            })
             .ConfigureFonts(fonts =>
             {
                 fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                 fonts.AddFont("OpenSans-SemiBold.ttf", "OpenSansSemiBold");
             })
             .ConfigureMauiHandlers(handlers =>
             {
                 // Each custom view has to map to its handler here, or it cannot be rendered.
                 handlers.AddHandler(typeof(CameraBarcodeReaderView), typeof(CameraBarcodeReaderViewHandler));
                 handlers.AddHandler(typeof(CameraView), typeof(CameraViewHandler));
                 handlers.AddHandler(typeof(BarcodeGeneratorView), typeof(BarcodeGeneratorViewHandler));
                 handlers.AddHandler(typeof(SoundWaveView), typeof(SoundWaveViewHandler));
                 handlers.AddHandler(typeof(SnapshotableView), typeof(SnapshotableViewHandler));
                 handlers.AddHandler(typeof(AutoFontSizeLabel), typeof(AutoFontSizeLabelHandler));
             });

        RegisterServices(builder.Services);
        RegisterPages(builder.Services);

#if ANDROID
        // These mappings apply to every Entry, Editor and Picker in the app, not only those that
        // opt in.
        Microsoft.Maui.Handlers.EntryHandler.Mapper.AppendToMapping("Borderless", (handler, view) =>
        {
            // A transparent drawable with a zero-width stroke takes the place of the native
            // underline background.
            var gradientDrawable = new GradientDrawable();
            gradientDrawable.SetColor((int)Android.Graphics.Color.Transparent);
            gradientDrawable.SetStroke(0, Android.Graphics.Color.Transparent);
            handler.PlatformView.Background = gradientDrawable;
            // NoExtractUi stops the full-screen text editor from opening in landscape.
            handler.PlatformView.ImeOptions = (ImeAction)ImeFlags.NoExtractUi;
            // The 3 px bottom padding keeps text off the bottom edge once the default background
            // is gone.
            handler.PlatformView.SetPadding(0, 0, 0, 3);
        });

        Microsoft.Maui.Handlers.EditorHandler.Mapper.AppendToMapping("Borderless", (handler, view) =>
        {
            handler.PlatformView.SetBackgroundColor(Android.Graphics.Color.Transparent);
        });

        Microsoft.Maui.Handlers.PickerHandler.Mapper.AppendToMapping("Borderless", (handler, view) =>
        {
            var gradientDrawable = new GradientDrawable();
            gradientDrawable.SetColor((int)Android.Graphics.Color.Transparent);
            gradientDrawable.SetStroke(0, Android.Graphics.Color.Transparent);
            handler.PlatformView.Background = gradientDrawable;
        });
#endif

        var app = builder.Build();
        var navigationService = app.Services.GetRequiredService<INavigationService>();
        foreach (var pair in pagePairs)
        {
            pair(navigationService);
        }
        return app;
    }

    /// <summary>
    /// 服务(单例)
    /// </summary>
    private static void RegisterServices(IServiceCollection services)
    {
        services.AddSingleton<INavigationService, NavigationService>();
        services.AddSingleton<IAlertService, AlertService>();
        services.AddSingleton<IToastService, ToastService>();
        services.AddSingleton<IRestApiService, RestApiService>();
        services.AddSingleton<ILocalFileService, LocalFileService>();
        services.AddSingleton<IDatabaseService, DatabaseService>();
        services.AddSingleton<IFileDownloadService, FileDownloadService>();
        services.AddSingleton<IMessengerService, MessengerService>();
        services.AddSingleton<IPermissionService, PermissionService>();
        services.AddSingleton<IPhoneNumberAuth, PhoneNumberAuth>();
        services.AddSingleton<IPaymentService, PaymentService>();
        services.AddSingleton<IPcmAudioPlayer, PcmAudioPlayer>();
        services.AddSingleton<INuiSttService, NuiSttService>();
        services.AddSingleton<INuiTtsService, NuiTtsService>();
        services.AddSingleton<IUpdateManager, UpdateManager>();
    }

    /// <summary>
    /// 页面和视图模型(每次新建), 并绑定页面与视图模型
    /// </summary>
    private static void RegisterPages(IServiceCollection services)
    {
        pagePairs.Clear();
        RegisterPageAndViewModel<LoginPage, LoginViewModel>(services);
        RegisterPageAndViewModel<BookListPage, BookListViewModel>(services);
        RegisterPageAndViewModel<CommonWebPage, CommonWebPageViewModel>(services);
        RegisterPageAndViewModel<ReadingPage, ReadingViewModel>(services);
        RegisterPageAndViewModel<BookContentPopup, BookContentViewModel>(services);
        RegisterPageAndViewModel<MyAccountPage, MyAccountViewModel>(services);
        RegisterPageAndViewModel<RechargeRecordPage, RechargeRecordViewModel>(services);
        RegisterPageAndViewModel<SystemOrderListPage, SystemOrderListViewModel>(services);
        RegisterPageAndViewModel<VoiceSettingPopup, VoiceSettingViewModel>(services);
        RegisterPageAndViewModel<MyPosterPopup, MyPosterViewModel>(services);
        RegisterPageAndViewModel<AppAboutPage, AppAboutViewModel>(services);
        RegisterPageAndViewModel<ChangePasswordPage, ChangePasswordViewModel>(services);
        RegisterPageAndViewModel<ActivateCardPage, ActivateCardViewModel>(services);
        RegisterPageAndViewModel<CodeScanPage, CodeScanViewModel>(services);
        RegisterPageAndViewModel<RechargePage, RechargeViewModel>(services);
        RegisterPageAndViewModel<PaySelectionPage, PaySelectionViewModel>(services);
        RegisterPageAndViewModel<AiDialogPage, AiDialogViewModel>(services);
    }

    private static readonly List<Action<INavigationService>> pagePairs = new();

    private static void RegisterPageAndViewModel<TView, TViewModel>(IServiceCollection services)
        where TView : class, IBindableView
        where TViewModel : class, IViewModel
    {
        services.AddTransient<TView>();
        services.AddTransient<TViewModel>();
        pagePairs.Add(navigationService => navigationService.RegisterPageAndViewModel<TView, TViewModel>());
    }
}
