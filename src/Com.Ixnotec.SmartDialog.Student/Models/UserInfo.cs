/*
 * Profile and entitlement models that the UI binds to. UserBaseInfo holds account identity and
 * nests a UserRightInfo, created up front so it exists before any JSON arrives. UserRightInfo
 * keeps balances and expiry values as observable fields and builds styled FormattedString
 * summaries from them on each read. Attributes on those fields raise change notifications for the
 * summaries, so bound labels rebuild when an input changes.
 */
using System;
using System.Linq;
using Com.Ixnotec.SmartDialog.Student.Utils;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;
using SQLite;

namespace Com.Ixnotec.SmartDialog.Student.Models
{
    public partial class UserBaseInfo : ObservableObject
    {
        /// <summary>
        /// The property: target puts JsonProperty on the generated Account property, so Json.NET
        /// maps phone_num to it.
        /// </summary>
        [ObservableProperty]
        [property: JsonProperty("phone_num")]
        private string account;

        [ObservableProperty]
        [property: JsonProperty("name")]
        private string userName;

        public int Id { get; set; } = -1;

        [ObservableProperty]
        [property: JsonProperty("avatar_url")]
        private string avatarUrl = "avatar_default.png";

        [ObservableProperty]
        [property: JsonProperty("user_right")]
        private UserRightInfo rightInfo = new UserRightInfo();
    }

    public partial class UserRightInfo : ObservableObject
    {
        [JsonIgnore]
        public FormattedString BalanceDisplay
        {
            // Builds a new FormattedString on each read. The picture-book line always appears,
            // showing either its expiry or the expired text. The session line appears only when
            // TermTime is positive. The available-time line always comes last.
            get
            {
                var formatted = new FormattedString();
                formatted.Spans.Add(LabelSpan("绘本阅读: "));
                if (BookTermTime > 0)
                {
                    // Read as yyyyMMdd digits, so 12345678 shows as 1234-56-78. Digits past the
                    // eighth are dropped, and fewer than eight digits make Substring throw
                    // ArgumentOutOfRangeException.
                    var term = BookTermTime.ToString();
                    formatted.Spans.Add(InfoSpan($"{term.Substring(0, 4)}-{term.Substring(4, 2)}-{term.Substring(6, 2)}"));
                    formatted.Spans.Add(LabelSpan(" 到期\n"));
                }
                else
                {
                    formatted.Spans.Add(InfoSpan("已到期\n"));
                }

                if (TermTime > 0)
                {
                    formatted.Spans.Add(LabelSpan("智能会话: "));
                    // TermTime is Unix seconds; Date takes the UTC calendar day and drops the time
                    // of day.
                    formatted.Spans.Add(InfoSpan(DateTimeOffset.FromUnixTimeSeconds(TermTime).Date.ToString("yyyy-MM-dd")));
                    formatted.Spans.Add(LabelSpan(" 到期\n"));
                }

                formatted.Spans.Add(LabelSpan("可用时长: "));
                // The cast truncates the fraction, so a Balance of 90.7 passes 90.
                formatted.Spans.Add(InfoSpan(CommonUtils.GetDisplayBalance((long)Balance)));
                return formatted;
            }
        }

        [JsonIgnore]
        public FormattedString BalanceDisplayShort
        {
            get
            {
                var formatted = new FormattedString();
                if (TermTime > 0)
                {
                    formatted.Spans.Add(LabelSpan("今日剩余: "));
                    formatted.Spans.Add(InfoSpan(CommonUtils.GetDisplayBalance((long)TodayBalance) + "\n"));
                }

                formatted.Spans.Add(LabelSpan("可用时长: "));
                formatted.Spans.Add(InfoSpan(CommonUtils.GetDisplayBalance((long)Balance)));
                return formatted;
            }
        }

        /// <summary>
        /// Labels use 11 pt Gray400 and values use 13 pt Gray600, both looked up in the first
        /// merged resource dictionary. Application.Current must exist with at least one merged
        /// dictionary, or First throws.
        /// </summary>
        private static Span LabelSpan(string text)
        {
            return new Span
            {
                Text = text,
                FontSize = 11,
                TextColor = Application.Current.Resources.MergedDictionaries.First()["Gray400"] as Color
            };
        }

        private static Span InfoSpan(string text)
        {
            return new Span
            {
                Text = text,
                FontSize = 13,
                TextColor = Application.Current.Resources.MergedDictionaries.First()["Gray600"] as Color
            };
        }

        [ObservableProperty]
        private string level = "普通用户";

        [ObservableProperty]
        private long points = 0;

        /// <summary>
        /// Setting Balance notifies both summaries, since each prints the available time.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(BalanceDisplayShort))]
        [NotifyPropertyChangedFor(nameof(BalanceDisplay))]
        private float balance;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(BalanceDisplayShort))]
        [NotifyPropertyChangedFor(nameof(BalanceDisplay))]
        [property: JsonProperty("term_time")]
        private long termTime = 0;

        /// <summary>
        /// Only BalanceDisplay is notified, because the short summary does not show the
        /// picture-book term.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(BalanceDisplay))]
        [property: JsonProperty("book_term_time")]
        private long bookTermTime = 0;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(BalanceDisplayShort))]
        [NotifyPropertyChangedFor(nameof(BalanceDisplay))]
        [property: JsonProperty("today_balance")]
        private float todayBalance = 0;

        [ObservableProperty]
        [property: JsonProperty("growth")]
        private long growth = 0;
    }
}
