using Android.App;

namespace Com.Ixnotec.SmartDialog.Student.Droid.Utils
{
    /// <summary>
    /// 状态栏工具
    /// </summary>
    public static class StatusBarUtil
    {
        /// <summary>
        /// 状态栏高度(dp)
        /// </summary>
        public static int GetStatusBarHeight(Activity activity) => 24;

        /// <summary>
        /// 状态栏浅色模式(深色图标)
        /// </summary>
        public static void StatusBarLightMode(Activity activity)
        {
        }
    }
}
