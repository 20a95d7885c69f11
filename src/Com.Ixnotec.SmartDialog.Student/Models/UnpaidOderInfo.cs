/*
 * Order model filled from JSON and bound in the UI. Raw fields come from snake_case keys, and most
 * display strings are derived from them on each read. OrderStateString is the one derived value
 * that is cached. IsSelected and IsOpen are generated observable flags.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;

namespace Com.Ixnotec.SmartDialog.Student.Models
{
  public partial class UnpaidOderInfo : ObservableObject
  {
    public int Id { get; set; }

    public string Name { get; set; }

    [JsonProperty("phone_num")]
    public string Account { get; set; }

    /// <summary>
    /// Applies only when avatar_url is absent; an explicit JSON null overwrites it with null.
    /// </summary>
    [JsonProperty("avatar_url")]
    public string AvatarUrl { get; set; } = "avatar_default.png";

    public string Title { get; set; }

    public int State { get; set; }

    public bool Own { get; set; }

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
      // Derived only while the field is empty. For example, State 0 with Own false gives the
      // pay-for-others text. Any state other than -3 or 0 stays empty and is rechecked on each
      // read. Once filled, the text stays even if State or Own change later.
      get
      {
        if (string.IsNullOrEmpty(orderStateString))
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

      // Assigning an empty string makes the next read derive the text again.
      set => SetProperty(ref orderStateString, value);
    }

    [JsonIgnore]
    public string MaskedAccount => Utils.CommonUtils.MaskPhoneNumber(Account);

    /// <summary>
    /// When Own is false and Name is null, only the prefix remains.
    /// </summary>
    [JsonIgnore]
    public string DisplayName => "下单人：" + (Own ? "(本人)" : Name);

    [ObservableProperty]
    private bool isSelected;

    [ObservableProperty]
    private bool isOpen;
  }
}
