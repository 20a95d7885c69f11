/*
 * Collects the service's endpoint paths as string constants grouped by area, and builds absolute
 * URLs for a few of them. Most constants are relative paths. The Common helpers prepend the API
 * base for service calls, or the host root for public document pages. The base comes from the
 * API_BASE_URL environment variable when it is set and non-empty, otherwise from the built-in
 * default, and it is read again on each property access.
 */
namespace Com.Ixnotec.SmartDialog.Student.Services
{
    /// <summary>
    /// The nested classes only group constants; nothing here holds state.
    /// </summary>
    internal class RestApi
    {
        internal class Account
        {
            internal const string Login = "account/login";
            internal const string ResetPassword = "account/reset_pwd";
            /// <summary>
            /// Braced segments such as {phone_num} are literal text in the constant; this class
            /// performs no substitution.
            /// </summary>
            internal const string GetAvatar = "account/{phone_num}/avatar";
            internal const string SendCode = "code/send";
            internal const string VerifyCode = "code/verify";
            internal const string Logout = "account/logout";
            internal const string Delete = "account/remove";
            internal const string AutoLogin = "account/validate";
            internal const string ChangePassword = "account/change_pwd";
            internal const string HasPassword = "account/has_pwd";
            internal const string GetProfile = "account/profile";
            internal const string UpdateProfile = "account/update";
            internal const string UpdateAvatar = "account/avatar";
            internal const string HasReadingPermission = "account/book_permission/{bid}";
            internal const string UserConsume = "account/balance/consume";
            internal const string PhoneNumber = "phone_number";
            internal const string OneKeyLogin = "account/one_key_login";
            internal const string UserLevel = "account/level";
            internal const string SearchMember = "account/search_member";
        }

        internal class Book
        {
            internal const string Books = "book/books";
            internal const string Search = "book/search";
            internal const string Content = "book/{id}/content";
            internal const string BookDownloadUrl = "book/{id}/res_url";
            /// <summary>
            /// Both placeholders, {id} and {type}, stay in the path as written.
            /// </summary>
            internal const string ExerciseList = "book/{id}/exercises/{type}";
            internal const string SubmitExercises = "book/submit_exercises";
            internal const string Categories = "book/categories";
            internal const string Reading = "book/reading";
            internal const string Favorite = "book/favorite";
            internal const string FavoriteList = "book/my_favorites";
            internal const string BookDetails = "book/{id}";
            internal const string BookVersion = "book/version";
            internal const string CompletedBooks = "book/complete_books/{cid}";
        }

        internal class AiDialog
        {
            internal const string Tags = "book/{id}/interaction_types";
            internal const string RoleScript = "book/{id}/role_script";
            internal const string NuiConfig = "interaction/nuiconfig";
            internal const string SendMessage = "interaction/send";
            internal const string TagDetails = "interaction/type/{id}";
            internal const string TypeWarmup = "interaction/type/warmup";
            internal const string Translate = "interaction/translate";
            internal const string GetVoiceRoles = "interaction/voice_roles";
        }

        internal class Recharge
        {
            internal const string RechargeItems = "recharge/items";
            internal const string UserRechargeRecords = "account/recharge/records";
            internal const string UserRechargeByCard = "recharge/card";
            internal const string UserRechargeMakeOrder = "recharge/order";
            internal const string UserRechargePrice = "recharge/price";
            internal const string UserRechargePriceSelected = "recharge/price/selected";
            internal const string UserRechargeOrderSelected = "recharge/order/selected";
            internal const string RechargeResultWx = "recharge/wxpay/result";
            internal const string RechargeResultAli = "recharge/alipay/result";
            internal const string RechargeResultIOS = "recharge/ios/result";
            internal const string UserPointExpirationRemind = "recharge/user/point_expiration_remind";
            internal const string UserForwardOrders = "recharge/user/forward_orders";
            internal const string UserUnpaidOrders = "recharge/user/unpaid_orders";
            internal const string UserCloseOrder = "recharge/user/close_order";
            internal const string UserRechargePoints = "recharge/points";
            internal const string UserOrderFail = "recharge/order_fail";
            internal const string UserUnpaidOrdersCount = "recharge/user/unpaid_orders/count";
            internal const string OrderForwardUser = "recharge/order/forward_user/{id}";
            internal const string UserAutoState = "recharge/user/auto_state";
            internal const string UserCancelAutoSub = "recharge/user/cancel_auto_sub";
        }

        internal class Common
        {
            internal const string DOMAIN = "service.example";
            internal const string Time = "time";
            internal const string AppInstaller = "app/last_version";
            /// <summary>
            /// Unlike the const paths, these properties return full URLs computed each time they
            /// are read, so a changed API_BASE_URL takes effect on the next read.
            /// </summary>
            internal static string Feedback => GetApiUrl("app/feedback");
            internal const string AppAbout = "app/common_msg";
            /// <summary>
            /// The trailing slash carries into the URL, so the result ends with "promotion/".
            /// </summary>
            internal static string PromotionAdver => GetApiUrl("adver/promotion/");
            internal const string AddException = "exceptions/add";
            internal const string PromotionUrl = "adver/url";
            internal static string AppHelp => GetPublicUrl("doc/app_help");
            /// <summary>
            /// The query holds the current DateTime ticks, so two reads at different moments give
            /// different URLs for the same page.
            /// </summary>
            internal static string PrivacyPolicy => GetPublicUrl("doc/privacy_policy", $"?t={DateTime.Now.Ticks}");
            internal static string UserAgreement => GetPublicUrl("doc/user_agreement", $"?t={DateTime.Now.Ticks}");
            internal static string Faq => GetPublicUrl("doc/faq");
            internal static string LevelHelp => GetPublicUrl("doc/level_help");

            /// <summary>
            /// 服务地址: 环境变量 API_BASE_URL, 默认为正式服务
            /// </summary>
            private static string ApiBase => Environment.GetEnvironmentVariable("API_BASE_URL") is { Length: > 0 } url ? url : "https://service.example/api/";

            /// <summary>
            /// Resolving "/" against the base drops its path and keeps only scheme, host and port.
            /// For example, a base ending in "/api/" with api "doc/faq" gives the host root
            /// followed by "doc/faq.htm", and any query is appended after ".htm". The Uri
            /// constructor throws UriFormatException when the base is not an absolute URI.
            /// </summary>
            private static string GetPublicUrl(string api, string query = "")
            {
                // Public pages are on the same host as the API.
                return $"{new Uri(new Uri(ApiBase), "/")}{api}.htm{query}";
            }

            /// <summary>
            /// This is plain concatenation with no separator handling, so the base must end with
            /// "/" for the path to start a new segment. A base ending in "api" joined with
            /// "app/feedback" would give "apiapp/feedback".
            /// </summary>
            public static string GetApiUrl(string api)
            {
                return ApiBase + api;
            }
        }
    }
}
