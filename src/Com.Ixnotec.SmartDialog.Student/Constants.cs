/*
 * Shared constants: durations in seconds, a 1970 reference date, the recording limit, the low-time
 * reminder threshold, recharge labels and two book type ids.
 */
namespace Com.Ixnotec.SmartDialog.Student;

class Constants
{
    public const int TIMESTAMP_YEAR = 31536000;      // 年时效时间戳 (60 * 60 * 24 * 365)
    /// <summary>
    /// Half of TIMESTAMP_YEAR: 31536000 / 2 = 15768000.
    /// </summary>
    public const int TIMESTAMP_HALF_YEAR = 15768000; // 半年时效时间戳 (60 * 60 * 24 * 365 / 2)
    /// <summary>
    /// A month here is 30 days, so twelve of them, 12 × 2592000 = 31104000, fall short of
    /// TIMESTAMP_YEAR.
    /// </summary>
    public const int TIMESTAMP_MONTH = 2592000;      // 月时效时间戳 (60 * 60 * 24 * 30)
    public const int TIMESTAMP_DAY = 86400;          // 日时效时间戳 (60 * 60 * 24)

    /// <summary>
    /// Built with DateTimeKind.Local, so arithmetic against it treats 1970-01-01 00:00 as local
    /// time.
    /// </summary>
    public readonly static DateTime UtcStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);

    /// <summary>
    /// 录音用的辅助函数，若录音中的秒数超过 RECORDING_MAX_TIME 则停止录音
    /// </summary>
    public const int RECORDING_MAX_TIME = 60;

    /// <summary>
    /// 时间以小时为单位，剩余时间小于 15 分钟，显示红色
    /// </summary>
    public const double REMINDER_REMAINING_TIME = 15;

    public const int APP_VER = 1;

    /// <summary>
    /// 发送给回声教室中的 keyhash
    /// </summary>
    public const string APP_KEY = "YOUR_APP_KEY";

    /// <summary>
    /// 课程充值接口参数
    /// </summary>
    public const string RECHARGE_NAME_CARD = "开卡充值";
    public const string RECHARGE_NAME_ONLINE = "在线充值";
    public const string RECHARGE_NAME_SYSTEM = "系统赠送";
    public const string RECHARGE_NAME_RENEWAL = "自动续费";
    public const string RECHARGE_TYPE_HOUR = "可用时长";
    public const string RECHARGE_TYPE_FIXED = "固定期限";

    /// <summary>
    /// 体验课包 要展示的权限
    /// </summary>
    public const int BOOK_TYPE_ZIYAN = 11;
    public const int BOOK_TYPE_XINGAINIAN = 21;
}
