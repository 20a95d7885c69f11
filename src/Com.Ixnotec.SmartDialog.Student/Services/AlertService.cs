/*
 * Shows modal alerts and action sheets by forwarding each call to the current application's main
 * page. Each of the three methods first checks that Application.Current and its MainPage exist and
 * throws InvalidOperationException if either is missing, so none of them can be used before a main
 * page is set. The returned tasks finish when the user dismisses the dialog.
 */
using System;
using System.Threading.Tasks;
using Com.Ixnotec.SmartDialog.Student.Core;
using Microsoft.Maui.Controls;

namespace Com.Ixnotec.SmartDialog.Student.Services;

public class AlertService : IAlertService
{
    /// <summary>
    /// 显示一个带有标题、消息和取消按钮的警告对话框。
    /// </summary>
    /// <param name="title">警告对话框的标题。</param>
    /// <param name="message">警告对话框的消息内容。</param>
    /// <param name="cancel">取消按钮的文本。</param>
    public Task DisplayAlertAsync(string title, string message, string cancel)
    {
        // The same guard is repeated in each method, so the exception is raised before any UI call
        // is made.
        if (Application.Current is null || Application.Current.MainPage == null)
            throw new InvalidOperationException("Application.Current or Application.Current.MainPage cannot be null.");

        return Application.Current.MainPage.DisplayAlert(title, message, cancel);
    }

    /// <summary>
    /// 显示一个带有标题、消息和两个按钮（确认和取消）的警告对话框。
    /// </summary>
    /// <param name="title">警告对话框的标题。</param>
    /// <param name="message">警告对话框的消息内容。</param>
    /// <param name="accept">确认按钮的文本。</param>
    /// <param name="cancel">取消按钮的文本。</param>
    /// <returns>用户是否点击了确认按钮。</returns>
    public Task<bool> DisplayAlertAsync(string title, string message, string accept, string cancel)
    {
        if (Application.Current is null || Application.Current.MainPage == null)
            throw new InvalidOperationException("Application.Current or Application.Current.MainPage cannot be null.");

        return Application.Current.MainPage.DisplayAlert(title, message, accept, cancel);
    }

    /// <summary>
    /// Shows a list of buttons plus optional cancel and destruction buttons; the task yields the
    /// text of the button the user chose.
    /// </summary>
    public Task<string> DisplayActionSheetAlertAsync(string title, string cancel, string destruction, params string[] buttons)
    {
        if (Application.Current is null || Application.Current.MainPage == null)
            throw new InvalidOperationException("Application.Current or Application.Current.MainPage cannot be null.");

        return Application.Current.MainPage.DisplayActionSheet(title, cancel, destruction, buttons);
    }
}
