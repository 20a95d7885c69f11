namespace Com.Ixnotec.SmartDialog.Student.ViewModels
{
    /// <summary>
    /// Values start at 1, so default(LoginType) is not a named member.
    /// </summary>
    public enum LoginType
    {
        /// <summary>
        /// 密码登录
        /// </summary>
        Password = 1,

        /// <summary>
        /// 验证码登录
        /// </summary>
        VerifyCode = 2,

        /// <summary>
        /// 一键登录
        /// </summary>
        OneKey = 3
    }
}
