/*
 * Turns one recharge record from JSON into display strings. GoodType 2 switches every display
 * property to fixed-term wording, while any other value describes consumable time.
 */
using Com.Ixnotec.Ai.TalkEasy.Utils;
using Newtonsoft.Json;
using System;

namespace Com.Ixnotec.Ai.TalkEasy.Models
{
    public class GoodsRecordItem
    {
        public int Id { get; set; }
        [JsonProperty("recharge_type")]
        public int PayType { get; set; }
        [JsonProperty("good_type")]
        public int GoodType { get; set; }
        public string DisplayPayType
        {
            get
            {
                // PayType codes 1 to 4 each pick a specific label, and any other code keeps this
                // generic one. The GoodType suffix is added in parentheses either way.
                var item = "充值";
                switch (PayType)
                {
                    case 1:
                        item = "开卡充值";
                        break;
                    case 2:
                        item = "在线充值";
                        break;
                    case 3:
                        item = "系统赠送";
                        break;
                    case 4:
                        item = "自动续费";
                        break;
                }
                return $"{item}({(GoodType == 2 ? "固定期限" : "消耗时长")})";
            }
        }
        [JsonProperty("created_at")]
        public DateTime PayTime { get; set; }
        [JsonProperty("add_par_value")]
        public double Duration { get; set; }
        public string DisplayDuration
        {
            get
            {
                if (GoodType == 2)
                {
                    return $"+{Duration}天";
                }
                // Non-fixed-term durations are minutes: 45 shows as +45 minutes, and 100 becomes
                // 100/60 rounded to 1.67 hours.
                return Duration < 60 ? $"+{Duration}分钟" : $"+{Math.Round(Duration / 60, 2)}小时";
            }
        }
        [JsonProperty("user_balance")]
        public double RemainingDuration { get; set; }
        [JsonProperty("user_term_time")]
        public DateTime? TermTime { get; set; }
        public string DisplayRemainingDuration
        {
            get
            {
                if (GoodType == 2)
                {
                    // A null TermTime leaves the date part empty.
                    return $"到期时间 {TermTime?.ToString("yyyy-MM-dd")}";
                }
                // The cast to long drops any fraction before formatting.
                return $"剩余 {CommonUtils.GetDisplayBalance((long)RemainingDuration)}";
            }
        }

    }
}
