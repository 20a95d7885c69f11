/*
 * Collects stateless helpers for input checks and display text. They cover regex validation of
 * user names and card credentials, phone masking, and formatting of minutes, prices and discount
 * ratios. SHA1 hex digests and Base64-to-UTF-8 decoding are also included; the only state is the
 * settable top margin.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Com.Ixnotec.SmartDialog.Student.Utils
{
    /// <summary>
    /// 通用工具
    /// </summary>
    public static class CommonUtils
    {
        /// <summary>
        /// 状态栏高度(安全区域上边距), 由 MainActivity 设置
        /// </summary>
        public static int SafeTopMargin { get; set; }

        /// <summary>
        /// 用户名: 2-15个汉字、字母、数字
        /// </summary>
        public static bool CheckName(string name) => Regex.IsMatch(name ?? string.Empty, @"^[\u4e00-\u9fa5A-Za-z0-9]{2,15}$");

        /// <summary>
        /// 充值卡: 卡号为数字或字母(8-20位), 密码为数字或字母(6-20位)
        /// </summary>
        public static bool CheckCardAndPassword(string card, string password) =>
            Regex.IsMatch(card ?? string.Empty, "^[A-Za-z0-9]{8,20}$") && Regex.IsMatch(password ?? string.Empty, "^[A-Za-z0-9]{6,20}$");

        /// <summary>
        /// 手机号中间四位显示为*
        /// </summary>
        public static string MaskPhoneNumber(string phone)
        {
            if (string.IsNullOrEmpty(phone))
                return string.Empty;
            // Numbers shorter than 7 characters are returned unmasked. Otherwise the first 3 and
            // last 4 are kept, e.g. 12345678901 becomes 123****8901.
            return phone.Length < 7 ? phone : phone[..3] + "****" + phone[^4..];
        }

        /// <summary>
        /// 时长(分钟, 服务端余额的单位)显示为 x小时x分钟
        /// </summary>
        public static string GetDisplayBalance(long minutes)
        {
            // Integer division: 125 minutes gives 2 hours with remainder 5, shown as 2小时5分钟. Under
            // 60, only minutes are shown.
            var hours = minutes / 60;
            return hours > 0 ? $"{hours}小时{minutes % 60}分钟" : $"{minutes}分钟";
        }

        /// <summary>
        /// Two decimals, e.g. 9.9 shows as ¥9.90, using the current culture's separator.
        /// </summary>
        public static string GetDisplayPrice(double price) => $"¥{price:0.00}";

        /// <summary>
        /// 折扣比例(0-1)显示为 x折
        /// </summary>
        public static string GetDisplayDiscount(double ratio) => ratio <= 0 || ratio >= 1 ? string.Empty : $"{Math.Round(ratio * 10, 1)}折";

        /// <summary>
        /// SHA1 摘要, 十六进制; length 大于0时截取前 length 位
        /// </summary>
        public static string GetSHA1(string text, int length)
        {
            // Lower-case hex of the SHA1 of the UTF-8 bytes, 40 characters long.
            var hex = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
            // A length of 0 or less, or 40 or more, returns all 40 characters.
            return length > 0 && length < hex.Length ? hex[..length] : hex;
        }

        /// <summary>
        /// Throws FormatException when the input is not valid Base64.
        /// </summary>
        public static string DecodeBase64(string text) => Encoding.UTF8.GetString(Convert.FromBase64String(text));
    }
}
