namespace Com.Ixnotec.SmartDialog.Student.Models
{
    /// <summary>
    /// 标签用法
    /// </summary>
    public enum TagUsageType
    {
        /// <summary>
        /// 用于普通会话
        /// </summary>
        NormalDialog = 1,

        /// <summary>
        /// 陪着练 - AI扮演B角色
        /// </summary>
        AsRoleB,

        /// <summary>
        /// 陪着练 - AI扮演A角色
        /// </summary>
        AsRoleA,

        /// <summary>
        /// 做题
        /// </summary>
        DoExercises
    }
}
