using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views.InputMethods;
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
using Com.Ixnotec.SmartDialog.Student.Resources.Localizations;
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

        return builder.Build();
    }
}
