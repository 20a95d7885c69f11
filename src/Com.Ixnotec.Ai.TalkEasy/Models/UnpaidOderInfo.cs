/*
 * Order record bound from JSON that adds display text and selection state for a UI list.
 * IsSelected and IsOpen raise change notifications. The date and owner strings are recomputed on
 * every read, while the state label is cached.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Com.Ixnotec.Ai.TalkEasy.Models
{
    public partial class UnpaidOderInfo :ObservableObject
    {
        public int Id { get; set; }

        public string Name { get; set; }
        /// <summary>
        /// If avatar_url is absent, the default is kept; an explicit JSON null overwrites it with
        /// null.
        /// </summary>
        [JsonProperty("avatar_url")]
        public string AvatarUrl { get; set; }= "avatar_default.png";
        [JsonProperty("phone_num")]
        public string Account { get; set; }
        public string Title { get; set; }
        public int State { get; set; }
        public bool Own { get; set; }

        /// <summary>
        /// The toolkit generates IsSelected from this field, which is why the class is partial.
        /// </summary>
        [ObservableProperty]
        bool isSelected;
        [ObservableProperty]
        bool isOpen;
        [JsonProperty("order_price")]
        public double OrderPrice { get; set; }
        public List<GoodsItem> Goods { get; set; }
        [JsonProperty("created_time")]
        public DateTime CreatedTime { get; set; }

        public string ShortDisplayCreatedTime => CreatedTime.ToString("yyyy年MM月dd日");
        public string LongDisplayCreatedTime => CreatedTime.ToString("yyyy-MM-dd HH:mm:ss");

        private string orderStateString = string.Empty;
        [JsonIgnore]
        public string OrderStateString
        {
            get
            {
                // The label is computed lazily and cached. State -3 or State 0 fills it, with Own
                // choosing between the two State 0 labels. Any other State leaves it empty, so the
                // getter returns empty. Once the label is set, later changes to State or Own do
                // not refresh it.
                if(string.IsNullOrEmpty(orderStateString))
                {
                    if (State == -3)
                    {
                        orderStateString = "已转发";
                    }
                    if (State == 0)
                    {
                        orderStateString = Own ? "未支付" : "代付";
                    }
                    
                }
                return orderStateString;
                
            }
            set
            {
                // SetProperty raises PropertyChanged only when the value actually differs. Setting
                // an empty value makes the next read derive the label again.
                SetProperty(ref orderStateString, value);
            }
        }

        /// <summary>
        /// When Own is true, a self marker replaces Name.
        /// </summary>
        [JsonIgnore]
        public string DisplayName => "下单人：" + (Own ? "(本人)" : Name);
    }
}
