/*
 * Observable account rights whose fields become generated properties, plus two computed
 * FormattedString summaries for labels. Changes to Balance, TermTime and TodayBalance raise change
 * notices for both summaries, while BookTermTime raises them only for BalanceDisplay, so bound
 * labels rebuild. Points, Growth and Level notify only themselves. Each summary is built fresh on
 * every read from spans styled by LabelSpan and InfoSpan.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Com.Ixnotec.Ai.TalkEasy.Utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics.Text;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Com.Ixnotec.Ai.TalkEasy.Models
{
    public partial class UserRightInfo : ObservableObject
    {
        #region 字段
        [ObservableProperty]
        long points;
        [NotifyPropertyChangedFor(nameof(BalanceDisplayShort))]
        [NotifyPropertyChangedFor(nameof(BalanceDisplay))]
        [ObservableProperty]
        float balance;
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(BalanceDisplayShort))]
        [NotifyPropertyChangedFor(nameof(BalanceDisplay))]
        [property: JsonProperty("term_time")]
        long termTime;
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(BalanceDisplay))]
        [property: JsonProperty("book_term_time")]
        long bookTermTime;
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(BalanceDisplayShort))]
        [NotifyPropertyChangedFor(nameof(BalanceDisplay))]
        [property: JsonProperty("today_balance")]
        float todayBalance;
        [ObservableProperty]
        [property: JsonProperty("growth")]
        long growth;
        [ObservableProperty]
        string level = "普通用户";
        #endregion
        #region 页面显示使用的属性
        [JsonIgnore]
        public FormattedString BalanceDisplay
        {
            get
            {
                var tmp = new FormattedString();
                tmp.Spans.Add(LabelSpan("绘本阅读: "));
                // BookTermTime holds a date as digits: an eight-digit value ABCDEFGH is shown as
                // ABCD-EF-GH. A positive value with fewer than eight digits makes Substring throw.
                if (BookTermTime > 0)
                {
                    var date = BookTermTime.ToString();
                    tmp.Spans.Add(InfoSpan($"{date.Substring(0, 4)}-{date.Substring(4, 2)}-{date.Substring(6, 2)}"));
                    tmp.Spans.Add(LabelSpan(" 到期\n"));
                }
                else
                {
                    tmp.Spans.Add(InfoSpan("已到期\n"));
                }
                // TermTime, unlike BookTermTime, is Unix seconds: 86400 would show the day after
                // the epoch, taken in UTC. The whole line is left out when the value is zero or
                // less.
                if (TermTime > 0)
                {
                    tmp.Spans.Add(LabelSpan("智能会话: "));
                    tmp.Spans.Add(InfoSpan(DateTimeOffset.FromUnixTimeSeconds(TermTime).Date.ToString("yyyy-MM-dd")));
                    tmp.Spans.Add(LabelSpan(" 到期\n"));                    
                }
                tmp.Spans.Add(LabelSpan("可用时长: "));
                tmp.Spans.Add(InfoSpan(CommonUtils.GetDisplayBalance((long)Balance)));
                return tmp;
            }
        }
        [JsonIgnore]
        public FormattedString BalanceDisplayShort
        {
            get
            {
                var tmp = new FormattedString();
                // The today line appears only while TermTime is positive; the available-time line
                // always appears.
                if (TermTime > 0)
                {
                    tmp.Spans.Add(LabelSpan("今日剩余: "));
                    tmp.Spans.Add(InfoSpan(CommonUtils.GetDisplayBalance((long)TodayBalance) + "\n"));
                }
                tmp.Spans.Add(LabelSpan("可用时长: "));
                tmp.Spans.Add(InfoSpan(CommonUtils.GetDisplayBalance((long)Balance)));
                return tmp;
            }
        }
        static Span LabelSpan(string text)
        {
            // Colours come from the first merged resource dictionary. A missing key throws, and a
            // value that is not a Color leaves TextColor null.
            return new Span { Text = text, FontSize = 11, TextColor = Application.Current!.Resources.MergedDictionaries.First()["Gray400"] as Microsoft.Maui.Graphics.Color };
        }
        static Span InfoSpan(string text)
        {
            return new Span { Text = text, FontSize = 13, TextColor = Application.Current!.Resources.MergedDictionaries.First()["Gray600"] as Microsoft.Maui.Graphics.Color };
        }
        #endregion
    }
}
