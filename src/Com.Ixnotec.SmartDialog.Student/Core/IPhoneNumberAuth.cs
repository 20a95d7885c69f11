namespace Com.Ixnotec.SmartDialog.Student.Core
{
    /// <summary>
    /// Expected order: InitSDK, then IsAvailable to pre-fetch the number, then OneKeyLogin.
    /// </summary>
    public interface IPhoneNumberAuth
    {
        /// <summary>
        /// 把申请appId和appSecret替换成的您自己的
        /// </summary>
        /// <returns></returns>
        public Task<bool> InitSDK();

        /// <summary>
        /// 预取号
        /// </summary>
        /// <returns></returns>
        public Task<bool> IsAvailable();

        /// <summary>
        /// 一键登录
        /// </summary>
        /// <returns></returns>
        public void OneKeyLogin(IOneKeyAuthResult callback);
    }
}
