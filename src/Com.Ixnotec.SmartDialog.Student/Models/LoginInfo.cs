/*
 * The login session. The static Current holds the signed-in user, and its Token and LastLoginTime
 * persist to SQLite keyed by Id. The login helpers post to the account endpoints and only return
 * the result; AutoLoginAsync is the only method here that assigns Current. It validates a stored
 * session, then replaces Current on success or sets it to null on failure. LoadUserInfo,
 * UpdateLoginTime and SaveCurrent all act on Current, so they need it set beforehand.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using Com.Ixnotec.SmartDialog.Student.Core;
using SQLite;
using Com.Ixnotec.SmartDialog.Student.Services;

namespace Com.Ixnotec.SmartDialog.Student.Models
{
    /// <summary>
    /// OptOut serializes every public instance member unless it is marked JsonIgnore. UserInfo is
    /// therefore included in JSON even though SQLite ignores it, while the static Current is
    /// skipped.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class LoginInfo : INotifyPropertyChanged
    {
        UserBaseInfo userInfo;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 校验成功后的登录用户信息
        /// 全局的唯一用户
        /// </summary>
        [Ignore]
        public static LoginInfo Current { get; set; }

        [PrimaryKey]
        public int Id { get; set; }
        public string Token { get; set; }
        public long LastLoginTime { get; set; }
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the same object is
        /// assigned again.
        /// </summary>
        [Ignore]
        public UserBaseInfo UserInfo
        {
            get
            {
                return userInfo;
            }
            set
            {
                userInfo = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UserInfo)));
            }
        }

        /// <summary>
        /// 读取用户信息
        /// </summary>
        /// <returns></returns>
        public Task LoadUserInfo()
        {
            // Runs on the thread pool and works on Current, not on this instance. A placeholder
            // profile with the current default avatar is set first. On success the server profile
            // replaces it and the default avatar is updated, using avatar_default.png when the
            // profile has no avatar URL. On failure, whatever profile was already there stays.
            return Task.Run(async () =>
            {
                if (Current.UserInfo == null)
                {
                    Current.UserInfo = new UserBaseInfo() {  AvatarUrl = Services.SettingService.DefaultAvatar };
                }
                var result = await AppService.GetService<IRestApiService>()
                .GetAsync<UserBaseInfo>("account/profile");
                if (result.Success)
                {
                    Current.UserInfo = result.Data;

                    Services.SettingService.DefaultAvatar = String.IsNullOrEmpty(Current.UserInfo.AvatarUrl) ? "avatar_default.png" : Current.UserInfo.AvatarUrl;
                }
            });
        }

        public static Task<RestApiRequestResult<LoginInfo>> DoLoginAsync(Dictionary<string, string> param, bool init = false)
        {
            var service = AppService.GetService<IRestApiService>();
            // When init is true, Init is called with a null token before posting the credentials.
            if (init)
                service.Init(null);
            return service.PostAsync<LoginInfo>(
               "account/login",
                param);
        }

        /// <summary>
        /// Blocking counterpart of DoLoginAsync, using the same endpoint and parameters.
        /// </summary>
        public static RestApiRequestResult<LoginInfo> DoLogin(Dictionary<string, string> param, bool init = false)
        {
            var service = AppService.GetService<IRestApiService>();
            if (init)
                service.Init(null);
            return service.Post<LoginInfo>(
               "account/login",
                param);
        }

        /// <summary>
        /// Posts the phone number and the token as the form fields phone_number and token.
        /// </summary>
        public static Task<RestApiRequestResult<LoginInfo>> OneClickLoginAsync(string phoneNum, string token, bool init = false)
        {
            var service = AppService.GetService<IRestApiService>();
            if (init)
                service.Init(null);
            return service.PostAsync<LoginInfo>(
               "account/one_key_login",
                new Dictionary<string, string>() { { "phone_number", phoneNum }, { "token", token } });
        }

        /// <summary>
        /// 自动登录
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static async Task<bool> AutoLoginAsync(LoginInfo info)
        {
            var service = AppService.GetService<IRestApiService>();

            // The service is set up with the stored token before the validate call.
            service.Init(info.Token);

            // Sends the stored login time as the form field last.
            var result = await service.PostAsync<LoginInfo>("account/validate", new Dictionary<string, string>() { { "last", info.LastLoginTime.ToString() } });

            if (result.Success)
            {
                // The LoginInfo returned by the server becomes Current, and the service is set up
                // again with its token, which may differ from the stored one.
                Current = result.Data;
                service.Init(Current.Token);
                return true;
            }
            else
            {
                Current = null;
                return false;
            }
        }

        public static async Task UpdateLoginTime()
        {
            var service = AppService.GetService<IRestApiService>();

            // Only the in-memory Current is updated with the server time; SaveCurrent must run
            // afterwards to persist it.
            var result = await service.GetAsync<long>("time");
            if (result.Success)
            {
                Current.LastLoginTime = result.Data;
            }

        }

        public static async Task SaveCurrent()
        {
            var service = AppService.GetService<IDatabaseService>();
            // InsertOrUpdate keys on Id, so saving again overwrites the stored session for that
            // user.
            await service.InsertOrUpdate(Current);
        }
    }
}
