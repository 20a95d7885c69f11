/*
 * Backs the account page: Initialize shows the stored user name and starts two unawaited requests
 * that fill the points-expiration warning and the auto-renewal state. The rest of the class is
 * commands, each built on first access and cached in its backing field. Some commands open other
 * pages; others rename the user, replace the avatar, cancel auto-renewal, log off, or delete local
 * chat records. IsLoading is shared across the commands: the long ones set it while they run, and
 * cancel-renewal, open-renewal and About do nothing while it is true. Clearing the cache sets a
 * flag that CloseAsync hands back as the page's bool result.
 */
using Com.Ixnotec.Ai.TalkEasy.Core;
using Com.Ixnotec.Ai.TalkEasy.Models;
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.Services.RestApi;
using Com.Ixnotec.Ai.TalkEasy.Utils;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using NativeMedia;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Com.Ixnotec.Ai.TalkEasy.ViewModels {
    public partial class MyAccountViewModel : BaseViewModelResult<bool> {
        /// <summary>
        /// Only the REST service is injected through the constructor; the other services are
        /// resolved from AppService there.
        /// </summary>
        private IRestApiService restApiService;
        private IDatabaseService dbService;
        private IUpdateManager updateManagerService;
        private IToastService toastService;

        /// <summary>
        /// The backing field stays null until the first get, so one command instance is reused for
        /// the life of the view model; every command property below follows this pattern.
        /// </summary>
        public ICommand SelectQRCodeCommand => selectQRCodeCommand ?? (selectQRCodeCommand = new AsyncRelayCommand(async () => {
            await NavigationService.NavigateAsync<MyPosterViewModel>();
        }));

        private ICommand selectQRCodeCommand;
        private ICommand activateCardCommand;
        private ICommand rechargeCommand;
        private ICommand rechargeRecordCommand;
        private ICommand systemOrderCommand;
        private ICommand openRenewalInfoCommand;
        private ICommand cancelRenewalCommand;
        /// <summary>
        /// True after OpenRenewalInfoCommand runs, and false again after a successful cancel.
        /// </summary>
        [ObservableProperty]
        private bool isRenewalInfoOpen;
        /// <summary>
        /// Recomputed as RenewalInfo.State &gt; 0 by GetRenewalState, and forced to false by a
        /// successful cancel.
        /// </summary>
        [ObservableProperty]
        private bool isRenewalUser;
        /// <summary>
        /// Starts as an instance rather than null, so GetRenewalState can read State even when the
        /// request fails.
        /// </summary>
        [ObservableProperty]
        private RenewalInfo renewalInfo = new RenewalInfo();


        [ObservableProperty]
        private string userName = string.Empty;

        /// <summary>
        /// Becomes true only after ClearCacheCommand finishes, and is what CloseAsync returns to
        /// the page that opened this one.
        /// </summary>
        private bool clearedCache = false;

        private ICommand logoffCommand;
        private ICommand resetHeadImageCommand;
        private ICommand changePasswordCommand;
        private ICommand clearCacheCommand;
        private ICommand confirmCommand;
        private ICommand setVoiceCommand;
        private ICommand helpCommand;
        private ICommand pointsHelpCommand;
        private ICommand faqCommand;
        private ICommand feedbackCommand;
        private ICommand aboutCommand;


        public MyAccountViewModel(INavigationService navigationService,IRestApiService restApiService) : base(navigationService) {
            this.restApiService= restApiService;
            dbService=AppService.GetService<IDatabaseService>();
            toastService= AppService.GetService<IToastService>();
            updateManagerService= AppService.GetService<IUpdateManager>();
        }

        /// <summary>
        /// GetPointsWarning and GetRenewalState are async void, so they are not awaited:
        /// base.Initialize runs right away and the two properties update when their replies arrive.
        /// </summary>
        public override Task Initialize() {
            UserName = LoginInfo.Current.UserInfo.UserName;

            GetPointsWarning();

            this.GetRenewalState();
            return base.Initialize();
        }

        protected override async Task CloseAsync() {
            await this.ExecuteCloseAsync(clearedCache);
        }

        /// <summary>
        /// On failure PointsWarning keeps its previous value; on success the assignment is posted
        /// to the main thread so the bound view is updated there.
        /// </summary>
        private async void GetPointsWarning() {
            RestApiRequestResult<string> result=await this.restApiService.GetAsync<string>("recharge/user/point_expiration_remind");
            if(result.Success) {
                MainThread.BeginInvokeOnMainThread(()=> {
                    this.PointsWarning=result.Data;
                });
            }
        }

        public ICommand ActivateCardCommand => activateCardCommand ?? (activateCardCommand = new AsyncRelayCommand(async () => {
           await this.NavigationService.NavigateAsync<ActivateCardViewModel,bool>();
        }));

        public ICommand RechargeCommand => rechargeCommand ?? (rechargeCommand = new AsyncRelayCommand(async () => {
            await NavigationService.NavigateAsync<RechargeViewModel, bool>();
        }));

        public ICommand RechargeRecordCommand => rechargeRecordCommand ?? (rechargeRecordCommand = new AsyncRelayCommand(async () => {
            await NavigationService.NavigateAsync<RechargeRecordViewModel>();
        }));

        public ICommand SystemOrderCommand => systemOrderCommand ?? (systemOrderCommand = new AsyncRelayCommand(async () => {
            await NavigationService.NavigateAsync<SystemOrderListViewModel>();
        }));

        public ICommand CancelRenewalCommand => cancelRenewalCommand ?? (cancelRenewalCommand = new AsyncRelayCommand(async () => {
            // Stops a second cancel request from being sent while one is in flight, because
            // IsLoading stays true until the reply is handled.
            if (IsLoading) {
                return;
            }
            this.IsLoading=true;
            RestApiRequestResult<object> cancelResult=await restApiService.PostAsync<object>("recharge/user/cancel_auto_sub");
            if(cancelResult.Success) {
                // On success the local state is set to match a cancelled renewal (panel closed,
                // State 0, not a renewal user), without fetching the state again.
                this.IsRenewalInfoOpen=false;
                this.RenewalInfo.State=0;
                this.IsRenewalUser=false;
            } else {
                await AppService.GetService<IAlertService>().DisplayAlertAsync("", "操作失败:"+cancelResult.Message, "确定");
            }
            this.IsLoading=false;

        }));

        public ICommand OpenRenewalInfoCommand => openRenewalInfoCommand ?? (openRenewalInfoCommand = new AsyncRelayCommand(async () => {
            // While another operation holds IsLoading, the renewal panel is not opened.
            if (IsLoading) {
                return;
            }
            this.IsRenewalInfoOpen = true;
        }));

        /// <summary>
        /// If the request fails, RenewalInfo keeps its earlier value, and IsRenewalUser is still
        /// recomputed from that value.
        /// </summary>
        private async void GetRenewalState() {
            RestApiRequestResult<RenewalInfo> stateResult = await this.restApiService.GetAsync<RenewalInfo>("recharge/user/auto_state");
            if (stateResult.Success) {
                this.RenewalInfo=stateResult.Data;
            }
            this.IsRenewalUser=RenewalInfo.State>0;
        }



        /// <summary>
        /// Nothing happens unless the user confirms. The logout request's result is not checked, so
        /// the local login table is cleared and the login page loaded either way.
        /// </summary>
        public ICommand LogoffCommand => logoffCommand ?? (logoffCommand = new AsyncRelayCommand(async () => {
            if (await AppService.GetService<IAlertService>().DisplayAlertAsync(null, "确认退出登录吗？","退出","取消")) {
                await AppService.GetService<IRestApiService>().PostAsync<object>("account/logout");
                await AppService.GetService<IDatabaseService>().ClearTable("LoginInfo");
                    ((App)Application.Current).LoadLoginPage();
            }
        }));

        /// <summary>
        /// Validation comes first. An unchanged name, for example the same text as the stored user
        /// name, returns without a request.
        /// </summary>
        public ICommand ConfirmCommand => confirmCommand ?? (confirmCommand = new AsyncRelayCommand(async () => {
            if (string.IsNullOrEmpty(UserName) || !CommonUtils.CheckName(UserName)) {
                await AppService.GetService<IAlertService>().DisplayAlertAsync("", "用户名只能由2-15个汉字、字母、数字组成", "确定");
                return;
            }

            if (UserName == LoginInfo.Current.UserInfo.UserName) {
                return;
            }

            this.IsLoading = true;
            var result = await AppService.GetService<IRestApiService>().PostAsync<UserBaseInfo>("account/update", new Dictionary<string, string> { { "name", this.UserName } });
            if (result.Success) {
                // The name the server returns is assigned to UserName and then copied into the
                // login info, so both hold the server's spelling.
                LoginInfo.Current.UserInfo.UserName = UserName = result.Data.UserName;

            } else {
                toastService.ShowError("设置用户名失败");
            }

            this.IsLoading = false;
        }));

        /// <summary>
        /// Produces at most one image, from the camera or the gallery. Camera capture needs device
        /// support and a granted permission; gallery cancel or errors leave photo null, and then
        /// nothing further happens.
        /// </summary>
        public ICommand ResetHeadImageCommand => resetHeadImageCommand ?? (resetHeadImageCommand = new AsyncRelayCommand(async () => {
            try {
                var action = await AppService.GetService<IAlertService>().DisplayActionSheetAlertAsync(null, "取 消", null, "拍照", "从相册选择");
                IMediaFile? photo = null;
                if (action == "拍照") {
                    //拍照
                    if (MediaGallery.CheckCapturePhotoSupport()) {
                        if (await AppService.GetService<IPermissionService>().CheckAndRequestPermission<Permissions.Camera>("需要获取摄像头权限拍摄头像图片")) {
                            photo = await MediaGallery.CapturePhotoAsync();
                        }
                    }
                } else if (action == "从相册选择") {
                    //从相册选择
                    try {
                        var mediaPickResult = await MediaGallery.PickAsync(new MediaPickRequest(1, MediaFileType.Image) { Title = "选择头像图片" });
                        photo = mediaPickResult?.Files?.FirstOrDefault();
                    } catch (OperationCanceledException) {
                    } catch (Exception) {
                    }
                }

                if (photo != null) {
                    // Picked media that is not an image is rejected with a toast before any copy
                    // or upload.
                    if (photo.Type != MediaFileType.Image) {
                        toastService.ShowError("请选择图片文件");
                        return;
                    }


                    // Copies the picked media into a cache file named after the original, uploads
                    // that file, stores the returned URL, then deletes the cache file.
                    async Task copyFileAsync() {
                        var localpath = AppService.GetService<ILocalFileService>().GetCacheFilePath($"{photo.NameWithoutExtension}.{photo.Extension}", "image");
                        // Any existing cache file with the same name is removed before the new
                        // copy is created.
                        if (File.Exists(localpath)) {
                            File.Delete(localpath);
                        }

                        var stream = await photo.OpenReadAsync();
                        var fileStream = File.Create(localpath);
                        await stream.CopyToAsync(fileStream);
                        stream.Close();
                        fileStream.Close();

                        // The media handle is released once its bytes are on disk; from here on
                        // the upload works only from localpath.
                        photo.Dispose();

                        var url = await this.UploadUserImage(localpath);
                        if (url != null) {
                            // The new URL goes both to the current user info and to
                            // SettingService.DefaultAvatar.
                            var info = LoginInfo.Current.UserInfo; info.AvatarUrl = SettingService.DefaultAvatar = url;
                        } else {
                            this.toastService.ShowNormal("设置头像失败");
                        }
                        // The cache file is deleted whether or not the upload returned a URL, as
                        // long as nothing threw earlier.
                        File.Delete(localpath);
                    }

                    this.IsLoading = true;
                    // The copy and upload run on a thread-pool thread. If it throws, the outer
                    // catch shows the error toast and clears IsLoading.
                    await Task.Run(copyFileAsync);

                    this.IsLoading = false;
                }
            } catch (Exception) {
                // Any failure in picking, copying or uploading ends here: the busy state is
                // cleared and a failure toast is shown.
                this.IsLoading = false;
                toastService.ShowError("设置头像失败");
            }
        }));

        public ICommand ChangePasswordCommand => changePasswordCommand ?? (changePasswordCommand = new AsyncRelayCommand(async () => {
            await NavigationService.NavigateAsync<ChangePasswordViewModel>();
        }));

        public ICommand ClearCacheCommand => clearCacheCommand ?? (clearCacheCommand = new AsyncRelayCommand(async () => {
            // Runs only after confirmation. Then, for each recent chat entry, it deletes the voice
            // files in that book's history, the history rows and the entry itself; after that it
            // resets the home-page book data.
            if (!await AppService.GetService<IAlertService>().DisplayAlertAsync("", "删除后，将清空所有书的会话记录", "删除", "取消")) {
                return;
            }

            var dbService=AppService. GetService <IDatabaseService>();
            var localFileService = AppService.GetService<ILocalFileService>();
            this.IsLoading = true;
            var items = await dbService.GetChatRecentItems();
            foreach (var item in items) {
                // Entries with a null or empty VoiceFile are dropped. For example, a history of
                // three messages where one has a voice file yields a single path, and DeleteFiles
                // is skipped when none remain.
                var files = (await dbService.GetChatHistoryItems(item.BookId)).Select(x => x.VoiceFile).Where(x => !string.IsNullOrEmpty(x)).ToArray(); ;
                if (files.Length > 0) {
                    localFileService.DeleteFiles(files);
                }
                await dbService.DeleteChatHistory(item.BookId);
                await dbService.DeleteData(item);
            }

            //clear home page info
            SettingService.BookListVesion = 0;
            // Together with the version reset above, this empties the cached book list.
            await dbService.ClearTable("BookInfo");

            localFileService.DeleteReadingBookResourceFolder();
            // Other listeners learn that resources were removed; clearedCache then makes the page
            // return true on close.
            AppService.GetService<IMessengerService>().Publish(new ResourceClearedMessage());
            clearedCache = true;
            this.IsLoading = false;
        }));

        /// <summary>
        /// A plain RelayCommand, so the navigation task is started but not awaited.
        /// </summary>
        public ICommand SetVoiceCommand => setVoiceCommand ?? (setVoiceCommand = new RelayCommand(() => {
            NavigationService.NavigateAsync<VoiceSettingViewModel>();
        }));

        public ICommand HelpCommand => helpCommand ?? (helpCommand = new AsyncRelayCommand(async () => {
            // The web page gets a tuple of URL, page title and immBack false, and returns a bool
            // result that is not used here; the next three commands differ only in URL and title.
            await this.NavigationService.NavigateAsync<CommonWebPageViewModel, (string url, string pagetitle, bool immBack), bool>((Common.AppHelp, "帮 助", false));
        }));

        public ICommand PointsHelpCommand => pointsHelpCommand ?? (pointsHelpCommand = new AsyncRelayCommand(async () => {
            await this.NavigationService.NavigateAsync<CommonWebPageViewModel, (string url, string pagetitle, bool immBack), bool>((Common.LevelHelp, "积分和等级说明", false));
        }));

        public ICommand FaqCommand => faqCommand ?? (faqCommand = new AsyncRelayCommand(async () => {
            await this.NavigationService.NavigateAsync<CommonWebPageViewModel, (string url, string pagetitle, bool immBack), bool>((Common.Faq, "常见问题", false));
        }));

        public ICommand FeedbackCommand => feedbackCommand ?? (feedbackCommand = new AsyncRelayCommand(async () => {
            await this.NavigationService.NavigateAsync<CommonWebPageViewModel, (string url, string pagetitle, bool immBack), bool>((Common.Feedback, "投诉与反馈", false));
        }));

        public ICommand AboutCommand => aboutCommand ?? (aboutCommand = new AsyncRelayCommand(async () => {
            // While IsLoading is true, the About page is not opened.
            if (IsLoading) {
                return;
            }
            await this.NavigationService.NavigateAsync<AppAboutViewModel>();

        }));
        /// <summary>
        /// Sends the file as the form field uploadFile and returns the server's data as the avatar
        /// URL on success. On failure it returns null, which the caller reports as a failed avatar
        /// change.
        /// </summary>
        private async Task<string?> UploadUserImage(string filePath) {
            var result = await AppService.GetService<IRestApiService>().PostFormAsync<string?>("account/avatar", new List<HttpFormItem> { new HttpFormItem() { Key = "uploadFile", Value = filePath, IsFile = true } });

            if (result.Success) {
                return result.Data;

            }
            return null;
        }

        /// <summary>
        /// Filled only by GetPointsWarning, and only when the request succeeds.
        /// </summary>
        [ObservableProperty]
        private string pointsWarning;
    }
}
