/*
 * Connects the AI dialog page's controls to its view model when the page loads, and opens the
 * session the first time the page appears. LoadPage attaches the handlers: back closes the page,
 * send awaits ProcessSend, the input's Completed event goes through the send button, the voice
 * switch turns on voice mode and saves it, and the file button awaits SelectFiles. OnPrepareAppear
 * starts the session only when the page is not already in the stack, then starts listening after a
 * short delay if voice mode is on.
 */
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using Com.Ixnotec.Ai.TalkEasy.Models;
using Com.Ixnotec.Ai.TalkEasy.Utils;

namespace Com.Ixnotec.Ai.TalkEasy.Views
{
    /// <summary>
    /// AI会话页面代码隐藏文件（AiDialogPage partial class）
    /// 职责：与AI助手进行对话，支持文本/语音输入、打断、停止和重试功能
    /// 架构模式：MVVM（Model-View-ViewModel）
    /// </summary>
    [NavigationPagePresentation]
    public partial class AiDialogPage : BasePage<AiDialogViewModel>
    {
        #region 初始化

        /// <summary>
        /// 页面加载完成后的初始化逻辑
        /// </summary>
        /// <remarks>
        /// 初始化顺序：
        /// 1. 绑定按钮点击事件（文本发送、语音模式切换、文件选择等）
        /// </remarks>
        protected override void LoadPage()
        {
            // The base setup runs before any handlers are attached.
            base.LoadPage();

            #region 事件绑定

            headerBackBtn.Tapped += delegate
            {
                ClosePage();
            };

            textSendBt.Clicked += async delegate
            {
                try
                {
                    // If ProcessSend throws, the catch swallows the exception and HideKeyboard is
                    // skipped.
                    await ViewModel.ProcessSend();
                    HideKeyboard();
                }
                catch { }
            };

            textInputTvBox.Completed += delegate
            {
                // Submitting from the keyboard goes through the send button, passing a new
                // MainThreadService on each submit.
                textSendBt.SendCompleted(new MainThreadService());
                HideKeyboard();
            };

            // 语音切换按钮（切换回语音输入模式）
            voiceSwitchBt.Clicked += delegate
            {
                ViewModel.IsVoiceMode = true;
                // 持久化当前输入模式，下次打开时自动恢复
                OptionManager.SetValue(OptionFields.AiVoiceMode, true);
                // 状态更新：立刻停止并关闭连续对话模式（立即退出按钮会有2s等待时间）
                ViewModel.ContinuousDialogCloseImmediately = true;
                // 切换到语音模式后，隐藏自由选择默认音色列表按钮
                ViewModel.IsDefaultSoundListBtnShow = false;
            };

            // 文件选择按钮（文本模式下选择文件并发送）
            selectFileBt.Clicked += async delegate
            {
                await ViewModel.SelectFiles();
            };

            #endregion
        }

        #endregion

        #region 页面生命周期

        /// <summary>
        /// 页面首次出现时的逻辑
        /// </summary>
        protected override void OnPrepareAppear(bool isInStack)
        {
            // Returning to a page already in the stack skips reopening the session.
            if (!isInStack)
            {
                // 首次进入AI开启会话逻辑
                ViewModel.OpenSessionPage();

                // 语音模式下, 延迟启动语音监听
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await Task.Delay(500);
                    // Voice mode is checked after the 500 ms wait, so switching to text mode
                    // within that time keeps listening from starting.
                    if (ViewModel != null && ViewModel.IsVoiceMode)
                    {
                        ViewModel.StartSpeechListening("_onLoad_autoSpeechListen");
                    }
                });
            }
        }

        #endregion
    }
}
