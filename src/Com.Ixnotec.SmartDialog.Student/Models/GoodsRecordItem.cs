/*
 * A recharge history record from JSON, with read-only display strings derived from its numeric
 * fields. GoodType 2 is treated as a fixed term, measured in days and an expiry date. Every other
 * value is treated as a usable-duration balance.
 */
using Newtonsoft.Json;

namespace Com.Ixnotec.SmartDialog.Student.Models
{

    public class GoodsRecordItem
    {
        public int Id { get; set; }
        /// <summary>
        /// 充值类型
        /// 1-开卡充值 2-在线充值 3-系统赠送 4-自动续费
        /// </summary>
        [JsonProperty(PropertyName = "recharge_type")]
        public int PayType { get; set; }

        /// <summary>
        /// 商品类型
        /// 1-可用时长 2-固定期限
        /// </summary>
        [JsonProperty(PropertyName = "good_type")]
        public int GoodType { get; set; }

        /// <summary>
        /// Each pay type code picks its label, and unknown codes keep the generic one. The good
        /// type is appended in parentheses; for example, PayType 2 with GoodType 1 gives
        /// 在线充值(可用时长).
        /// </summary>
        public string DisplayPayType
        {
            get
            {
                string tag = "充值";
                switch (PayType)
                {
                    case 1: tag = "开卡充值"; break;
                    case 2: tag = "在线充值"; break;
                    case 3: tag = "系统赠送"; break;
                    case 4: tag = "自动续费"; break;
                }
                return tag + "(" + (GoodType == 2 ? "固定期限" : "可用时长") + ")";
            }
        }
        [JsonProperty(PropertyName = "created_at")]

        public DateTime PayTime { get; set; }
        [JsonProperty(PropertyName = "add_par_value")]

        public double Duration { get; set; }
        /// <summary>
        /// Fixed-term goods show days. Otherwise Duration is shown in minutes below 60, and in
        /// hours rounded to two places from 60 up; for example, 90 gives +1.5小时 and 45 gives +45分钟.
        /// </summary>
        public string DisplayDuration
        {
            get
            {
                if (GoodType == 2)
                {
                    return $"+{Duration}天";
                }
                else
                {
                    if (Duration < 60)
                        return $"+{Duration}分钟";
                    else
                        return $"+{Math.Round(Duration / 60, 2)}小时";
                }
            }
        }
        [JsonProperty(PropertyName = "user_balance")]

        public double RemainingDuration { get; set; }
        [JsonProperty(PropertyName = "user_term_time")]

        public DateTime? TermTime { get; set; }
        /// <summary>
        /// A fixed-term record with a null TermTime shows only the label. Otherwise the balance is
        /// truncated to long before GetDisplayBalance formats it, so 12.9 is passed as 12.
        /// </summary>
        public string DisplayRemainingDuration
        {
            get
            {
                if (GoodType == 2)
                {
                    return "到期时间 " + TermTime?.ToString("yyyy-MM-dd");
                }
                else
                {
                    return "剩余 " + Utils.CommonUtils.GetDisplayBalance((long)RemainingDuration);
                }
            }
        }
    }
}
