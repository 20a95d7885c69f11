/*
 * A purchasable item read from JSON, with an observable order quantity that starts at 1 and an
 * observable selection flag for the UI. Boolean server fields go through ServerBoolConvert. The
 * quantity's JsonProperty sits on the private field itself, so JSON writes the "amount" value
 * straight into the field without raising change notification.
 */
using Newtonsoft.Json;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Com.Ixnotec.SmartDialog.Student.Models
{
    /// <summary>
    /// 可用商品列表的数据结构
    /// </summary>
    public partial class GoodsItem : ObservableObject
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; } = "";

        /// <summary>
        /// 商品含有的持续时长
        /// </summary>
        [JsonProperty(PropertyName = "par_value")]
        public string ParValue { get; set; }
        /// <summary>
        /// Read from the key "price" by name; ItemTotalPrice is a separate server value and is not
        /// computed from Price and OrderNumber here.
        /// </summary>
        public double Price { get; set; }

        /// <summary>
        /// 商品总价格
        /// </summary>
        [JsonProperty(PropertyName = "total_price")]
        public double ItemTotalPrice { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        [JsonProperty(PropertyName = "validity_period")]
        public string ValidityPeriod { get; set; }

        /// <summary>
        /// 指定数量的订阅商品数量
        /// </summary>
        [ObservableProperty, JsonProperty(PropertyName = "amount")]
        int orderNumber = 1;

        /// <summary>
        /// 商品图标
        /// </summary>
        [JsonProperty(PropertyName = "icon_url")]
        public Uri Url { get; set; }

        /// <summary>
        /// 固定时长订阅是否自动续费
        /// </summary>
        [JsonProperty(PropertyName = "is_auto_renewal"), JsonConverter(typeof(Utils.ServerBoolConvert))]
        public bool IsRenewal { get; set; }

        /// <summary>
        /// 是否为固定时长的商品
        /// </summary>
        [JsonProperty(PropertyName = "is_subscribe"), JsonConverter(typeof(Utils.ServerBoolConvert))]
        public bool IsFixedLength { get; set; }
        /// <summary>
        /// 是否为当前选中的商品
        /// </summary>
        [ObservableProperty]
        bool isSelected;

    }
}
