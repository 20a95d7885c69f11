namespace Com.Ixnotec.SmartDialog.Student.Core
{
    /// <summary>
    /// Signatures mirror MAUI's Page.DisplayAlert and DisplayActionSheet. There the bool result is
    /// true for the accept button, and the sheet yields the text of the tapped button.
    /// </summary>
    public interface IAlertService
    {
        /// <summary>
        /// 在应用程序窗口中使用标题、消息和接受按钮显示警报
        /// </summary>
        /// <returns>带有警报对话框的Task</returns>
        /// <param name="title">提示框标题</param>
        /// <param name="message">提示消息</param>
        /// <param name="cancel">取消按钮的文本</param>
        Task DisplayAlertAsync(string title, string message, string cancel);

        /// <summary>
        /// 在应用程序窗口中显示一条警告，其中包含标题、消息、接受按钮和取消按钮
        /// </summary>
        /// <returns>带有警报对话框的Task</returns>
        /// <param name="title">提示框标题</param>
        /// <param name="message">提示内容</param>
        /// <param name="accept">接受按钮的文本</param>
        /// <param name="cancel">取消按钮的文本</param>
        Task<bool> DisplayAlertAsync(string title, string message, string accept, string cancel);

        /// <summary>
        /// 在应用程序窗口中显示操作表
        /// </summary>
        /// <param name="title">提示框标题</param>
        /// <param name="cancel">取消按钮的文本</param>
        /// <param name="destruction">销毁文本</param>
        /// <param name="buttons">对话框的按钮划交给用户选择</param>
        /// <returns></returns>
        Task<string> DisplayActionSheetAlertAsync(string title, string cancel, string destruction, params string[] buttons);
    }
}
