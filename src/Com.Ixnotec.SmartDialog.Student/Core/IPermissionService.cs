using Microsoft.Maui.ApplicationModel;

namespace Com.Ixnotec.SmartDialog.Student.Core
{
    /// <summary>
    /// Returns whether permission T is held after checking it and, if needed, requesting it.
    /// </summary>
    public interface IPermissionService
    {
        /// <summary>
        /// 检测并请求权限
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="message">权限异常提示信息</param>
        /// <param name="delayAfterGranted">权限授予发生后需要延时的时间</param>
        /// <returns></returns>
        Task<bool> CheckAndRequestPermission<T>(string message, int delayAfterGranted = 0) where T : Permissions.BasePermission, new();
    }
}
