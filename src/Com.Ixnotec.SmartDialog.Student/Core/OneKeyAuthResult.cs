/*
 * Login outcome values, given to IOneKeyAuthResult.OnFailed; Success is zero.
 */
namespace Com.Ixnotec.SmartDialog.Student.Core
{
    /// <summary>
    /// 一键登录结果
    /// </summary>
    public enum OneKeyAuthResult
    {
        Success = 0,
        UserCancel = 1,
        Other = 2
    }
}
