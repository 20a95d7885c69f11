using CommunityToolkit.Maui.Core;

namespace Com.Ixnotec.SmartDialog.Student.Core
{
    /// <summary>
    /// 连续弹出多次会顶掉当前打开的Toast框
    /// </summary>
    public interface IToastService
    {
        /// <summary>
        /// 普通的弹出提示框
        /// </summary>
        /// <param name="message"></param>
        void ShowNormal(string message);

        /// <summary>
        /// 错误的弹出提示框
        /// </summary>
        /// <param name="message"></param>
        void ShowError(string message);

        /// <summary>
        /// 需要自定义样式时使用的提示框
        /// </summary>
        /// <param name="message"></param>
        /// <param name="options"></param>
        void ShowCustom(string message, SnackbarOptions options, bool shortDur = true);
    }
}
