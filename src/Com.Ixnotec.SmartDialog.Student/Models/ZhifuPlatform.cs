namespace Com.Ixnotec.SmartDialog.Student.Models
{
    /// <summary>
    /// 支付途径
    /// </summary>
    public enum ZhifuPlatform
    {
        /// <summary>
        /// 未知
        /// </summary>
        Unknown,

        /// <summary>
        /// 支付宝
        /// </summary>
        Alipay,

        /// <summary>
        /// 微信支付
        /// </summary>
        WechatPay,

        /// <summary>
        /// IOS 支付
        /// </summary>
        iOSIap,
    }
}
