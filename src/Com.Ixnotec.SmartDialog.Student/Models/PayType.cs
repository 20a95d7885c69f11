namespace Com.Ixnotec.SmartDialog.Student.Models
{
    /// <summary>
    /// 支付类型 int 类型， 1 微信支付[wechat_h5 - 微信h5，wechat_qrcode 微信pc 二维码]， 2 支付宝支付[alipay_pc 支付宝pc,扫码枪]
    /// </summary>
    public enum PayType
    {
        /// <summary>
        /// 1 and 2 are the numbers given in the summary, so keep them.
        /// </summary>
        WeChat = 1,
        Alipay = 2,

        /// <summary>
        /// 3 他人代付(服务器 pay_type=3)
        /// </summary>
        Behalf = 3
    }
}
