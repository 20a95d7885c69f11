/*
 * Android launcher activity, locked to portrait. The listed configuration changes are handled by
 * the activity itself, so rotation or a UI mode change does not restart it. OnCreate turns off
 * night mode on Android 9 and later and sets up a translucent status bar. It records the status
 * bar height, at least 18, as the safe top margin, then runs the MAUI setup and initializes
 * NativeMedia. Activity results go to NativeMedia when it claims them.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using Com.Ixnotec.SmartDialog.Student.Droid.Utils;
using Com.Ixnotec.SmartDialog.Student.Utils;
using System;
using Java.Util;

namespace Com.Ixnotec.SmartDialog.Student;

[Activity(Theme = "@style/Theme.CustomSplashScreen", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
public class MainActivity : MauiAppCompatActivity
{
    protected override void OnCreate(Bundle savedInstanceState)
    {
        // https://github.com/xamarin/Xamarin.Forms/issues/7749
        if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.P)
        {
            // Setting both the process default and this activity's delegate keeps the UI light
            // even when the system is in dark mode.
            AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;
            Delegate.SetLocalNightMode(AppCompatDelegate.ModeNightNo);
        }

        // Force the Activity to render behind the status bar
        Window.AddFlags(WindowManagerFlags.TranslucentStatus | WindowManagerFlags.TurnScreenOn);
        // Get the height of the status bar
        CommonUtils.SafeTopMargin = Java.Lang.Math.Max(StatusBarUtil.GetStatusBarHeight(this), 18);
        StatusBarUtil.StatusBarLightMode(this);
        // Night mode and window flags are set before base.OnCreate, so the MAUI content is built
        // with them already applied.
        base.OnCreate(savedInstanceState);

        // NativeMedia gets the activity and its saved state after the base setup.
        NativeMedia.Platform.Init(this, savedInstanceState);
        
    }

    protected override void OnActivityResult(int requestCode, Result resultCode, Android.Content.Intent data)
    {
        // Results NativeMedia does not recognize skip it; the base handler is called in every
        // case.
        if (NativeMedia.Platform.CheckCanProcessResult(requestCode, resultCode, data))
        {
            NativeMedia.Platform.OnActivityResult(requestCode, resultCode, data);
        }
        base.OnActivityResult(requestCode, resultCode, data);
    }
}
