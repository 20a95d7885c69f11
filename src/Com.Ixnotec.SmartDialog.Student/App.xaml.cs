/*
 * Decides the first screen at startup and swaps the app's root page. The constructor sets global
 * JSON defaults and a connectivity toast, shows the login page in a loading state, then starts
 * LoadFirstPage, which tries to restore the most recent saved login. LoadLoginPage and
 * LoadMainPage each release the current root page, then replace MainPage with a new
 * NavigationPage. LoadLoginPage also sets LoginInfo.Current to null, so an auto-login has to
 * finish after it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Plugin.InAppBilling;
using SQLite;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.Utils;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Com.Ixnotec.SmartDialog.Student.Views;

namespace Com.Ixnotec.SmartDialog.Student
{
    public partial class App : Application
    {
        public App()
        {
            //初始化Syncfusion
            Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            InitializeComponent();

            //初始化Json序列化
            JsonConvert.DefaultSettings = () => new JsonSerializerSettings
            {
                MissingMemberHandling = MissingMemberHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore
            };

            // Removing before adding means running these lines again on the same instance still
            // leaves one subscription.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            //此处应放在防止闪频的地方
            LoadLoginPage(true);
            //确定登录态
            LoadFirstPage();
        }

        /// <summary>
        /// Static, so every App instance shares this map, and Routes hands it out as a writable
        /// IDictionary.
        /// </summary>
        private static readonly Dictionary<string, Type> _routes = new();

        public static IDictionary<string, Type> Routes
        {
            get { return _routes; }
        }

        /// <summary>
        /// With loadingState true the page shows its loading state and Initialize is put off;
        /// LoadFirstPage later clears the state and initializes it. With false, Initialize runs at
        /// once.
        /// </summary>
        public void LoadLoginPage(bool loadingState = false)
        {
            ReleaseLastPage();
            LoginInfo.Current = null;
            var loginPage = AppService.GetPage<LoginPage>();
            loginPage.ViewModel = AppService.GetViewModel<LoginViewModel>();
            loginPage.SetLoadingState(loadingState);
            MainPage = new NavigationPage(loginPage);
            Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.NavigationPage.EnableTranslucentNavigationBar((MainPage as NavigationPage).On<Microsoft.Maui.Controls.PlatformConfiguration.iOS>());
            if (!loadingState)
            {
                ((IViewModel)loginPage.ViewModel)?.Initialize();
            }
        }

        public void LoadMainPage()
        {
            ReleaseLastPage();
            var bookListPage = AppService.GetPage<BookListPage>();
            bookListPage.ViewModel = AppService.GetViewModel<BookListViewModel>();
            MainPage = new NavigationPage(bookListPage);
            Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.NavigationPage.EnableTranslucentNavigationBar((MainPage as NavigationPage).On<Microsoft.Maui.Controls.PlatformConfiguration.iOS>());
            ((IViewModel)bookListPage.ViewModel)?.Initialize();
        }

        /// <summary>
        /// The constructor does not wait for this async void method; it returns to its caller at
        /// the first await. On the first launch of a version it skips auto-login entirely.
        /// </summary>
        private async void LoadFirstPage()
        {
            if (VersionTracking.IsFirstLaunchForCurrentVersion)
            {
                //首次安装显示欢迎页，标识未同意协议
                SettingService.ShownUserAgreement = false;
            }
            else
            {
                // This blocks on the database read; the awaits that follow resume on the calling
                // context. The latest login is the saved session.
                var loginInfo = AppService.GetService<IDatabaseService>().GetTableDataList<LoginInfo>().GetAwaiter().GetResult().OrderByDescending(x => x.LastLoginTime).FirstOrDefault();
                // A saved session counts only with a positive Id and a non-empty Token; otherwise
                // control falls through to the login page.
                if (loginInfo != null && loginInfo.Id > 0 && !String.IsNullOrEmpty(loginInfo.Token))
                {
                    // If auto-login fails, control also falls through to the login page below.
                    if (await LoginInfo.AutoLoginAsync(loginInfo))
                    {
                        await LoginInfo.SaveCurrent();
                        await LoginInfo.Current.LoadUserInfo();
                        LoadMainPage();
                        return;
                    }
                }
            }

            // Reuses the login page the constructor already shows, so the screen is not rebuilt;
            // any other root, such as a main page, gets a fresh login page.
            if (MainPage is NavigationPage navigationPage && navigationPage.RootPage is LoginPage loginPage)
            {
                loginPage.SetLoadingState(false);
                ((IViewModel)loginPage.ViewModel)?.Initialize();
            }
            else
            {
                LoadLoginPage();
            }
        }

        /// <summary>
        /// Only the root page of the current NavigationPage is released.
        /// </summary>
        private void ReleaseLastPage()
        {
            if (MainPage is NavigationPage { RootPage: BasePage lastPage })
            {
                lastPage.Release();
            }
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Any state other than Internet, for example None or ConstrainedInternet, shows the
            // toast.
            if (e.NetworkAccess != NetworkAccess.Internet)
            {
                AppService.GetService<IToastService>().ShowError("失去网络连接");
            }
        }

        protected override Window CreateWindow(IActivationState activationState)
        {
            var window = base.CreateWindow(activationState);
            window.Title = "英语伴我行";
            return window;
        }

        protected override void OnResume()
        {
            base.OnResume();

        }

        protected override void OnSleep()
        {
            base.OnSleep();
        }
    }
}
