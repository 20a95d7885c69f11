/*
 * Describes a purchasable item bound to the UI. Observable OrderNumber and IsSelected are
 * generated from the fields below, and the rest is filled from JSON.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Com.Ixnotec.Ai.TalkEasy.Utils;
using Newtonsoft.Json;
using System;
using Microsoft.Maui.Devices;

namespace Com.Ixnotec.Ai.TalkEasy.Models
{
    public partial class GoodsItem : ObservableObject
    {
        /// <summary>
        /// The amount key sits on the private field, so Newtonsoft writes straight into the field
        /// and skips OrderNumber's change notification. Without the key the value stays 1.
        /// </summary>
        [ObservableProperty]
        [JsonProperty("amount")]
        int orderNumber = 1;
        [ObservableProperty]
        bool isSelected;
        public int Id { get; set; }
        public string Name { get; set; }
        [JsonProperty("par_value")]
        public string ParValue { get; set; }
        public double Price { get; set; }
        [JsonProperty("total_price")]
        public double ItemTotalPrice { get; set; }
        [JsonProperty("validity_period")]
        public string ValidityPeriod { get; set; }
        [JsonProperty("icon_url")]
        public Uri Url { get; set; }
        [JsonProperty("is_auto_renewal")]
        [JsonConverter(typeof(ServerBoolConvert))]
        public bool IsRenewal { get; set; }
        [JsonProperty("is_subscribe")]
        [JsonConverter(typeof(ServerBoolConvert))]
        public bool IsFixedLength { get; set; }
        public string Description { get; set; } = "";
        /// <summary>
        /// Evaluated on every read: true only for non-renewing items on platforms other than iOS.
        /// </summary>
        [JsonIgnore]
        public bool AllowMultiple => !IsRenewal && DeviceInfo.Platform != DevicePlatform.iOS;
    }
}
