/*
 * Holds the signed-in session as a SQLite row keyed by Id and shares it app-wide through the
 * static Current. The login methods post credentials to the REST service and return its result
 * without touching Current. AutoLoginAsync validates a stored token, then sets or clears Current.
 * LoadUserInfo, UpdateLoginTime and SaveCurrent all work on Current, so they need it to be
 * non-null before they are called.
 */
using Com.Ixnotec.Ai.TalkEasy.Core;
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.Utils;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Com.Ixnotec.Ai.TalkEasy.Models
{
    [JsonObject(MemberSerialization.OptOut)]
    public class LoginInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Static and marked Ignore, so SQLite does not map it as a column.
        /// </summary>
        [Ignore]
        public static LoginInfo? Current { get; set; }
        [PrimaryKey]
        public int Id { get; set; }
        public string Token { get; set; }
        public long LastLoginTime { get; set; }
        UserBaseInfo? userInfo;
        /// <summary>
        /// Not stored in the database, so a session loaded from storage has no profile until
        /// LoadUserInfo runs.
        /// </summary>
        [Ignore]
        public UserBaseInfo? UserInfo
        {
            set
            {
                userInfo = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UserInfo)));
            }
            get => userInfo;
        }
        public event PropertyChangedEventHandler? PropertyChanged;

        public Task LoadUserInfo()
        {
            return Task.Run(async () =>
            {
                // A placeholder with default values is set first, so bindings have an object while
                // the profile request is pending.
                if (Current!.UserInfo == null)//Login from localstorage,no userinfo
                {
                    Current.UserInfo = new UserBaseInfo();
                }
                var userRes = await AppService.GetService<IRestApiService>().GetAsync<UserBaseInfo?>("account/profile");
                if (userRes.Success)
                {
                    Current!.UserInfo = userRes.Data;
                    // An empty avatar URL falls back to the bundled default image.
                    SettingService.DefaultAvatar = (string.IsNullOrEmpty(Current.UserInfo.AvatarUrl)?"avatar_default.png":Current.UserInfo.AvatarUrl)!;                    
                }
            });
        }
        #region 登录接口
        public static Task<RestApiRequestResult<LoginInfo?>> DoLoginAsync(Dictionary<string, string> param, bool init = false)
        {
            var serv = AppService.GetService<IRestApiService>();
            // With init set, the service is initialised with a null token before posting.
            if (init)
            {
                serv.Init(null);
            }
            return serv.PostAsync<LoginInfo?>(urlString: "account/login", param);
        }

        public static RestApiRequestResult<LoginInfo?> DoLogin(Dictionary<string, string> param, bool init = false)
        {
            var serv = AppService.GetService<IRestApiService>();
            if (init)
            {
                serv.Init(null);
            }
            return serv.Post<LoginInfo?>(urlString: "account/login", param);
        }
        #endregion

        /// <summary>
        /// 一键登录api
        /// </summary>
        /// <param name="phoneNum"></param>
        /// <param name="token"></param>
        /// <param name="init"></param>
        /// <returns></returns>
        public static Task<RestApiRequestResult<LoginInfo?>> OneClickLoginAsync(string phoneNum, string token, bool init = false)
        {
            var serv = AppService.GetService<IRestApiService>();
            if (init)
            {
                serv.Init(null);
            }
            var param = new Dictionary<string, string>()
            {
                {"phone_number",phoneNum },
                {"token",token}
            };
            return serv.PostAsync<LoginInfo?>(urlString: "account/one_key_login", param);
        }
        /// <summary>
        /// 刷新登录状态及Token
        /// </summary>
        public static async Task<bool> AutoLoginAsync(LoginInfo info)
        {
            var service = AppService.GetService<IRestApiService>();
            // The stored token must be in place before the validate call, and the last login time
            // is sent as its decimal text.
            service.Init(info.Token);
            var param = new Dictionary<string, string>()
            {
                {"last",info.LastLoginTime.ToString() }
            };
            var res = await service.PostAsync<LoginInfo>("account/validate", param);
            if (res.Success)
            {
                // The server's LoginInfo replaces Current and its token is installed, so later
                // calls use the refreshed token.
                Current = res.Data!;
                service.Init(Current.Token);
                return true;
            }
            // Any failed validation drops the session, and callers get false.
            Current = null;
            return false;
        }
        public static async Task UpdateLoginTime()
        {
            var res = await AppService.GetService<IRestApiService>().GetAsync<long>("time");
            if (res.Success)
            {
                // Only updates memory; SaveCurrent must follow for the new time to reach the
                // database.
                Current!.LastLoginTime = res.Data;
            }
        }

        public static async Task SaveCurrent()
        {
            await AppService.GetService<IDatabaseService>().InsertOrUpdate(Current);
        }
    }
}
