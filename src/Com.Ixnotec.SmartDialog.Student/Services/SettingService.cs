/*
 * Exposes app settings as typed static properties over the platform Preferences store. Each value
 * is keyed by its own property name and returns a fixed default until it is first set. Nothing is
 * cached, so every get reads the store and every set writes it, and values persist across
 * launches.
 */
namespace Com.Ixnotec.SmartDialog.Student.Services
{
    /// <summary>
    /// 应用设置, 保存在 Preferences 中
    /// </summary>
    public static class SettingService
    {
        /// <summary>
        /// 首次运行时间, 数据库秘钥由它生成
        /// </summary>
        public static DateTime InitDateTime
        {
            // Returns Constants.UtcStart until a first-run time has been stored.
            get => Preferences.Get(nameof(InitDateTime), Constants.UtcStart);
            set => Preferences.Set(nameof(InitDateTime), value);
        }

        /// <summary>
        /// 是否已显示(同意)用户协议
        /// </summary>
        public static bool ShownUserAgreement
        {
            get => Preferences.Get(nameof(ShownUserAgreement), false);
            set => Preferences.Set(nameof(ShownUserAgreement), value);
        }

        /// <summary>
        /// 默认头像(上次登录用户的头像)
        /// </summary>
        public static string DefaultAvatar
        {
            // Falls back to the file name avatar_default.png until another avatar is stored.
            get => Preferences.Get(nameof(DefaultAvatar), "avatar_default.png");
            set => Preferences.Set(nameof(DefaultAvatar), value);
        }

        /// <summary>
        /// 本地缓存的书籍列表版本
        /// </summary>
        public static int BookListVesion
        {
            // Reads 0 until a version has been stored.
            get => Preferences.Get(nameof(BookListVesion), 0);
            set => Preferences.Set(nameof(BookListVesion), value);
        }

        /// <summary>
        /// 语速
        /// </summary>
        public static double VoiceSpeed
        {
            // Stored as a double with a default of 1.0.
            get => Preferences.Get(nameof(VoiceSpeed), 1.0);
            set => Preferences.Set(nameof(VoiceSpeed), value);
        }

        /// <summary>
        /// Empty until chosen. The dialog view model passes it to speech synthesis for non-role
        /// dialog types.
        /// </summary>
        public static string TeacherVoice
        {
            get => Preferences.Get(nameof(TeacherVoice), string.Empty);
            set => Preferences.Set(nameof(TeacherVoice), value);
        }

        /// <summary>
        /// Stored as an int, 0 until set.
        /// </summary>
        public static int TeacherGender
        {
            get => Preferences.Get(nameof(TeacherGender), 0);
            set => Preferences.Set(nameof(TeacherGender), value);
        }

        /// <summary>
        /// Used for synthesis when the selected dialog type is a role-play type.
        /// </summary>
        public static string AssistantTeacherVoice
        {
            get => Preferences.Get(nameof(AssistantTeacherVoice), string.Empty);
            set => Preferences.Set(nameof(AssistantTeacherVoice), value);
        }

        public static int AssistantTeacherGender
        {
            get => Preferences.Get(nameof(AssistantTeacherGender), 0);
            set => Preferences.Set(nameof(AssistantTeacherGender), value);
        }
    }
}
