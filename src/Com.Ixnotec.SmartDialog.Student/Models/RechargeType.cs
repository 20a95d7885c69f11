namespace Com.Ixnotec.SmartDialog.Student.Models
{
    /// <summary>
    /// 充值类型
    /// </summary>
    public enum RechargeType
    {
        /// <summary>
        /// 自行支付
        /// </summary>
        Self = 1,

        /// <summary>
        /// 代理支付
        /// </summary>
        Agency = 2,

        /// <summary>
        /// 系统赠送
        /// </summary>
        System = 3,

        /// <summary>
        /// 充值卡充值
        /// </summary>
        Card
    }
}
