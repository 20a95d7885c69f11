/*
 * Backs the account page: most commands just navigate to other pages, while the rest change
 * account state (logout, avatar upload, user-name change, cache clearing, cancelling
 * auto-renewal). Initialize copies the stored user name and starts three fire-and-forget server
 * loads for points warning, renewal state and profile rights, which can finish in any order.
 * Account data lives in the shared LoginInfo.Current.UserInfo object, which commands, loaders and
 * a recharge-success subscription all update. Whether the cache was cleared is remembered and
 * handed back as the page's bool result when it closes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.Utils;
using Microsoft.Maui.ApplicationModel;
using NativeMedia;
using System;
using Common = Com.Ixnotec.SmartDialog.Student.Services.RestApi.Common;

namespace Com.Ixnotec.SmartDialog.Student.ViewModels
{
    public partial class MyAccountViewModel : BaseViewModelResult<bool>
    {
        /// <summary>
        /// Only this service is injected; the others are resolved from AppService in the
        /// constructor, and several commands resolve their own instances on each run.
        /// </summary>
        IRestApiService restApiService;

        IDatabaseService dbService;
        IUpdateManager updateManagerService;
        /// <summary>
        /// Used for the avatar and user-name error paths.
        /// </summary>
        IToastService toastService;


        /// <summary>
        /// The ??= pattern builds each command once on first access, so bindings always get the
        /// same instance; every command property in this class follows it.
        /// </summary>
        public ICommand SelectQRCodeCommand => selectQRCodeCommand ??= new AsyncRelayCommand(async () =>
        {
            await NavigationService.NavigateAsync<MyPosterViewModel>();
        });

        ICommand selectQRCodeCommand;
        /// <summary>
        /// 激活卡命令
        /// </summary>
        public ICommand ActivateCardCommand => activateCardCommand ??= new AsyncRelayCommand(async () =>
        {
            await NavigationService.NavigateAsync<ActivateCardViewModel, bool>();
        });

        /// <summary>
        /// 激活卡命令
        /// </summary>
        ICommand activateCardCommand;

        /// <summary>
        /// Set true by OpenRenewalInfoCommand and back to false after a successful cancellation.
        /// </summary>
        [ObservableProperty]
        bool isRenewalInfoOpen;

        /// <summary>
        /// Derived from RenewalInfo.State &gt; 0 in GetRenewalState, and cleared when auto-renewal
        /// is cancelled.
        /// </summary>
        [ObservableProperty]
        bool isRenewalUser;

        /// <summary>
        /// Becomes true once ClearCacheCommand finishes and is never reset, so CloseAsync reports
        /// it as the page result.
        /// </summary>
        bool clearedCache;

        /// <summary>
        /// 充值命令
        /// </summary>
        public ICommand RechargeCommand => rechargeCommand ??= new AsyncRelayCommand(async () =>
        {
            await NavigationService.NavigateAsync<RechargeViewModel, bool>();
        });

        /// <summary>
        /// 充值命令
        /// </summary>
        ICommand rechargeCommand;

        /// <summary>
        /// 充值记录命令
        /// </summary>
        public ICommand RechargeRecordCommand => rechargeRecordCommand ??= new AsyncRelayCommand(async () =>
        {
            await NavigationService.NavigateAsync<RechargeRecordViewModel>();
        });

        /// <summary>
        /// 充值记录
        /// </summary>
        ICommand rechargeRecordCommand;

        /// <summary>
        /// 系统订单命令
        /// </summary>
        public ICommand SystemOrderCommand => systemOrderCommand ??= new AsyncRelayCommand(async () =>
        {
            await NavigationService.NavigateAsync<SystemOrderListViewModel>();
        });

        /// <summary>
        /// 系统订单命令
        /// </summary>
        ICommand systemOrderCommand;

        /// <summary>
        /// 退出登录命令
        /// </summary>
        public ICommand LogoffCommand => logoffCommand ??= new AsyncRelayCommand(async () =>
        {
            // DisplayAlertAsync returns true only for the "退出" button. The steps run in order:
            // server logout, then the stored LoginInfo table is cleared, then the login page
            // replaces the current one.
            if (await AppService.GetService<IAlertService>().DisplayAlertAsync(null, "确认退出登录吗？", "退出", "取消"))
            {
                await AppService.GetService<IRestApiService>().PostAsync<object>("account/logout");
                await AppService.GetService<IDatabaseService>().ClearTable(nameof(LoginInfo));
                (Application.Current as App).LoadLoginPage();
            }
        });

        /// <summary>
        /// 退出登录命令
        /// </summary>
        ICommand logoffCommand;

        /// <summary>
        /// 重置头像命令
        /// </summary>
        public ICommand ResetHeadImageCommand => resetHeadImageCommand ??= new AsyncRelayCommand(async () =>
        {
            try
            {
                // The returned string is the text of the tapped button, so the comparisons below
                // must use exactly these literals; cancelling leaves photo null and nothing
                // further happens.
                var action = await AppService.GetService<IAlertService>().DisplayActionSheetAlertAsync(null, "取 消", null, "拍照", "从相册选择");
                NativeMedia.IMediaFile photo = null;
                if (action == "拍照")
                {
                    // Without capture support or a granted camera permission, photo stays null and
                    // the command ends without a message.
                    if (MediaGallery.CheckCapturePhotoSupport() && await AppService.GetService<IPermissionService>().CheckAndRequestPermission<Permissions.Camera>("需要获取摄像头权限拍摄头像图片"))
                    {
                        photo = await MediaGallery.CapturePhotoAsync();
                    }
                }
                else if (action == "从相册选择")
                {
                    // A cancelled picker is ignored silently; any other picker error shows a toast
                    // and leaves photo null.
                    try
                    {
                        var pickResult = await MediaGallery.PickAsync(new MediaPickRequest(1, MediaFileType.Image) { Title = "选择头像图片" });
                        // The request asks for one image; the null-conditionals cover a null
                        // result or file list.
                        photo = pickResult?.Files?.FirstOrDefault();
                    }
                    catch (OperationCanceledException) { }
                    catch (Exception) { toastService.ShowError("设置头像失败"); }
                }
                if (photo != null)
                {
                    // Guards against a non-image file before anything is copied or uploaded.
                    if (photo.Type != MediaFileType.Image)
                    {
                        toastService.ShowError("请选择图片文件");
                        return;
                    }
                    IsLoading = true;
                    // The copy, upload and delete run off the UI thread so the spinner can show;
                    // an exception inside is caught by the outer handler, which resets IsLoading.
                    await Task.Run(async () =>
                    {
                        // The photo is copied to a cache file named from its name and extension,
                        // and any earlier file at that path is removed first.
                        var savePath = AppService.GetService<ILocalFileService>().GetCacheFilePath(photo.NameWithoutExtension + "." + photo.Extension, "image");
                        if(System.IO.File.Exists(savePath))
                        {
                            System.IO.File.Delete(savePath);
                        }
                        // Both streams are closed before the upload so the file on disk is
                        // complete when the form upload reads it by path.
                        var stream = await photo.OpenReadAsync();
                        var fs = System.IO.File.Create(savePath);
                        await stream.CopyToAsync(fs);
                        stream.Close();
                        fs.Close();
                        photo.Dispose();
                        // On success the returned URL becomes both the user's AvatarUrl and the
                        // stored default avatar; on failure only a toast is shown.
                        var userImageUrl = await UploadUserImage(savePath);
                        if (userImageUrl != null)
                        {
                            var userInfo = LoginInfo.Current.UserInfo;
                            userInfo.AvatarUrl = SettingService.DefaultAvatar = userImageUrl;
                        }
                        else
                        {
                            toastService.ShowNormal("设置头像失败");
                        }
                        // The temporary copy is removed whether the upload succeeded or not.
                        System.IO.File.Delete(savePath);
                    });
                    // Not reached if the background work throws: the awaited Task.Run rethrows and
                    // the outer catch resets IsLoading instead.
                    IsLoading = false;
                }
            }
            catch (Exception)
            {
                IsLoading = false;
                toastService.ShowError("设置头像失败");
            }
        });

        /// <summary>
        /// Sends the local file as multipart form field "uploadFile" (IsFile marks Value as a path)
        /// and returns the server's Data, the new avatar URL, or null when Success is false.
        /// </summary>
        private async Task<string> UploadUserImage(string filePath)
        {
            var resultModel = await AppService.GetService<IRestApiService>().PostFormAsync<string>("account/avatar", new List<HttpFormItem> { new HttpFormItem { Key = "uploadFile", Value = filePath, IsFile = true } });
            if (resultModel.Success)
            {
                return resultModel.Data;
            }
            return null;
        }

        /// <summary>
        /// 重置头像命令
        /// </summary>
        ICommand resetHeadImageCommand;

        /// <summary>
        /// 修改登录密码命令
        /// </summary>
        public ICommand ChangePasswordCommand => changePasswordCommand ??= new AsyncRelayCommand(async () =>
        {
            await NavigationService.NavigateAsync<ChangePasswordViewModel>();
        });

        /// <summary>
        /// 修改登录密码命令
        /// </summary>
        ICommand changePasswordCommand;

        /// <summary>
        /// 清除缓存
        /// </summary>
        public ICommand ClearCacheCommand => clearCacheCommand ??= new AsyncRelayCommand(async () =>
        {
            // Cancelling returns before IsLoading is set, so nothing is touched.
            if (!await AppService.GetService<IAlertService>().DisplayAlertAsync(null, "删除后，将清空所有书的会话记录", "删除", "取消"))
            {
                return;
            }
            var dbService = AppService.GetService<IDatabaseService>();
            var localFileService = AppService.GetService<ILocalFileService>();
            IsLoading = true;
            // For each recent chat, the voice-file paths are read from its history rows before
            // those rows are deleted, since the paths are only known from the rows.
            var recents = await dbService.GetChatRecentItems();
            //删除相关会话
            foreach (var item in recents)
            {
                var histories = await dbService.GetChatHistoryItems(item.BookId, 0, 0);
                // Entries without a voice file are dropped; DeleteFiles is skipped when none
                // remain.
                var voicefiles = histories.Select(x => x.VoiceFile).Where(x => !string.IsNullOrEmpty(x)).ToArray();
                if (voicefiles.Length > 0)
                {
                    localFileService.DeleteFiles(voicefiles);
                }
                await dbService.DeleteChatHistory(item.BookId);
                await dbService.DeleteData(item);
            }
            //将书架列表置为空,以便下次重新加载
            SettingService.BookListVesion = 0;
            // Stored books and the reading resource folder are removed, then a
            // ResourceClearedMessage with a null payload is published so subscribers can react.
            await dbService.ClearTable(nameof(BookInfo));
            localFileService.DeleteReadingBookResourceFolder();
            AppService.GetService<IMessengerService>().Publish(new ResourceClearedMessage(null));
            clearedCache = true;
            IsLoading = false;
        });

        /// <summary>
        /// 清除缓存
        /// </summary>
        ICommand clearCacheCommand;

        /// <summary>
        /// 确认命令（用户名）
        /// </summary>
        public ICommand ConfirmCommand => confirmCommand ??= new AsyncRelayCommand(async () =>
        {
            // Empty names and names rejected by CheckName get an alert stating the rule and no
            // request is sent.
            if (string.IsNullOrEmpty(UserName) || !CommonUtils.CheckName(UserName))
            {
                await AppService.GetService<IAlertService>().DisplayAlertAsync(string.Empty, "用户名只能由2-15个汉字、字母、数字组成", "确定");
                return;
            }
            // An unchanged name sends no request.
            if (UserName == LoginInfo.Current.UserInfo.UserName)
            {
                return;
            }
            IsLoading = true;
            // The name is posted as form field "name"; on success both the bound UserName and the
            // stored user info take the name the server returns, which may differ from what was
            // typed.
            var resultModel = await AppService.GetService<IRestApiService>().PostAsync<UserBaseInfo>("account/update", new Dictionary<string, string> { { "name", UserName } });
            if (resultModel.Success)
            {
                UserName = LoginInfo.Current.UserInfo.UserName = resultModel.Data.UserName;
            }
            else
            {
                toastService.ShowError("设置用户名失败");
            }
            IsLoading = false;
        });

        /// <summary>
        /// 确认命令（用户名）
        /// </summary>
        ICommand confirmCommand;

        /// <summary>
        /// 语音设置命令
        /// </summary>
        public ICommand SetVoiceCommand => setVoiceCommand ??= new RelayCommand(() =>
        {
            // Unlike the others this is a synchronous RelayCommand, so the navigation task is
            // started but not awaited.
            NavigationService.NavigateAsync<VoiceSettingViewModel>();
        });

        /// <summary>
        /// 语音设置命令
        /// </summary>
        ICommand setVoiceCommand;
        /// <summary>
        /// 帮助跳转命令
        /// </summary>
        public ICommand HelpCommand => helpCommand ??= new AsyncRelayCommand(async () =>
        {
            // The help, points, FAQ and feedback commands all open the shared web page view model
            // with a tuple of URL constant, page title and false.
            await NavigationService.NavigateAsync<CommonWebPageViewModel, (string, string, bool), bool>((Common.AppHelp, "帮 助", false));
        });

        /// <summary>
        /// 帮助跳转命令
        /// </summary>
        ICommand helpCommand;


        /// <summary>
        /// 积分帮助跳转命令
        /// </summary>
        public ICommand PointsHelpCommand => pointsHelpCommand ??= new AsyncRelayCommand(async () =>
        {
            await NavigationService.NavigateAsync<CommonWebPageViewModel, (string, string, bool), bool>((Common.LevelHelp, "积分和等级说明", false));
        });

        /// <summary>
        /// 积分帮助跳转命令
        /// </summary>
        ICommand pointsHelpCommand;
        /// <summary>
        /// 常见问题跳转命令
        /// </summary>
        public ICommand FaqCommand => faqCommand ??= new AsyncRelayCommand(async () =>
        {
            await NavigationService.NavigateAsync<CommonWebPageViewModel, (string, string, bool), bool>((Common.Faq, "常见问题", false));
        });

        /// <summary>
        /// 常见问题跳转命令
        /// </summary>
        ICommand faqCommand;

        /// <summary>
        /// 投诉与反馈跳转命令
        /// </summary>
        public ICommand FeedbackCommand => feedbackCommand ??= new AsyncRelayCommand(async () =>
        {
            await NavigationService.NavigateAsync<CommonWebPageViewModel, (string, string, bool), bool>((Common.Feedback, "投诉与反馈", false));
        });

        /// <summary>
        /// 投诉与反馈跳转命令
        /// </summary>
        ICommand feedbackCommand;


        /// <summary>
        /// 关于命令
        /// </summary>
        public ICommand AboutCommand => aboutCommand ??= new AsyncRelayCommand(async () =>
        {
            // Navigation is ignored while a loading operation is running.
            if (IsLoading)
                return;
            await NavigationService.NavigateAsync<AppAboutViewModel>();
        });

        /// <summary>
        /// 关于命令
        /// </summary>
        ICommand aboutCommand;

        /// <summary>
        /// Starts as an empty object so GetRenewalState can read State and CancelRenewalCommand can
        /// set it even before a server reply arrives.
        /// </summary>
        [ObservableProperty]
        RenewalInfo renewalInfo = new RenewalInfo();

        /// <summary>
        /// Bound to the editable name; ConfirmCommand compares it with the stored name to decide
        /// whether to send an update.
        /// </summary>
        [ObservableProperty]
        string userName = string.Empty;

        /// <summary>
        /// Holds the server's points-expiry text; it stays null when the request fails.
        /// </summary>
        [ObservableProperty]
        string pointsWarning;

        /// <summary>
        /// Besides storing services, the constructor subscribes to RechargeSuccessMessage so a
        /// successful recharge or card activation replaces the stored rights with the message
        /// payload.
        /// </summary>
        public MyAccountViewModel(INavigationService navigationService, IRestApiService restApiService) : base(navigationService)
        {
            this.restApiService = restApiService;
            dbService = AppService.GetService<IDatabaseService>();
            toastService = AppService.GetService<IToastService>();
            updateManagerService = AppService.GetService<IUpdateManager>();
            // 充值(开卡)成功后刷新权益
            AppService.GetService<IMessengerService>().Subscribe<RechargeSuccessMessage, UserRightInfo>(this, right => LoginInfo.Current.UserInfo.RightInfo = right);
        }

        /// <summary>
        /// The three loaders are async void, so they run without being awaited and base.Initialize
        /// continues immediately.
        /// </summary>
        public override Task Initialize()
        {
            UserName = LoginInfo.Current.UserInfo.UserName;
            GetPointsWarning();
            GetRenewalState();
            GetProfile();
            return base.Initialize();
        }

        /// <summary>
        /// 刷新权益(时长、积分、成长值)
        /// </summary>
        private async void GetProfile()
        {
            // Only RightInfo is taken from the profile, and it is written on the main thread
            // because bound UI may observe it.
            var result = await restApiService.GetAsync<UserBaseInfo>(RestApi.Account.GetProfile);
            if (result.Success)
            {
                MainThread.BeginInvokeOnMainThread(() => LoginInfo.Current.UserInfo.RightInfo = result.Data.RightInfo);
            }
        }

        /// <summary>
        /// Hands clearedCache back as the bool result, so the opener knows whether book data was
        /// wiped and needs reloading.
        /// </summary>
        protected override async Task CloseAsync()
        {
            await ExecuteCloseAsync(clearedCache);
        }

        private async void GetPointsWarning()
        {
            // On success the warning is set on the main thread; on failure nothing changes.
            var result = await restApiService.GetAsync<string>("recharge/user/point_expiration_remind", null);
            if (result.Success)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    PointsWarning = result.Data;
                });
            }
        }

        /// <summary>
        /// 取消续费命令
        /// </summary>
        public ICommand CancelRenewalCommand => cancelRenewalCommand ??= new AsyncRelayCommand(async () =>
        {
            // Ignores repeated taps while a request is running.
            if(IsLoading)
            {
                return;
            }
            IsLoading = true;
            var result = await restApiService.PostAsync<object>("recharge/user/cancel_auto_sub");
            if(result.Success)
            {
                // On success the panel closes and the state matches GetRenewalState's rule: State
                // 0 means IsRenewalUser is false.
                IsRenewalInfoOpen = false;
                RenewalInfo.State = 0;
                IsRenewalUser = false;
            }
            else
            {
                // Failures show the server's message after the "操作失败:" prefix.
                await AppService.GetService<IAlertService>().DisplayAlertAsync(string.Empty, "操作失败:" + result.Message, "确定");
            }
            IsLoading = false;
        });

        ICommand cancelRenewalCommand;

        /// <summary>
        /// 打开续费命令
        /// </summary>
        public ICommand OpenRenewalInfoCommand => openRenewalInfoCommand ??= new AsyncRelayCommand(async () =>
        {
            if (IsLoading)
            {
                return;
            }           
            // Only opens the panel; a successful cancellation is what closes it in this class.
            IsRenewalInfoOpen = true;
        });
        ICommand openRenewalInfoCommand;


        /// <summary>
        /// A successful reply replaces RenewalInfo; IsRenewalUser is recomputed either way, so
        /// after a failure it reflects the current object, e.g. the initial empty one or the State
        /// of 0 set by a cancellation. A State of 1 gives true, 0 gives false.
        /// </summary>
        private async void GetRenewalState()
        {
            var result = await restApiService.GetAsync<RenewalInfo>("recharge/user/auto_state", null);
            if (result.Success)
            {
                RenewalInfo = result.Data;
            }
            IsRenewalUser = RenewalInfo.State > 0;
        }
    }
}
