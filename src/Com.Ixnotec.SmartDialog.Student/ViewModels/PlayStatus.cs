namespace Com.Ixnotec.SmartDialog.Student.ViewModels
{
    /// <summary>
    /// Stop is 0, so a default-initialised status means nothing is playing.
    /// </summary>
    public enum PlayStatus
    {
        /// <summary>
        /// 停止状态
        /// </summary>
        Stop,

        /// <summary>
        /// 播放单句状态
        /// </summary>
        PlayOneSentence,

        /// <summary>
        /// 播放单页状态
        /// </summary>
        PlaySinglePage,

        /// <summary>
        /// 整体播放
        /// </summary>
        PlayAll,
    }
}
