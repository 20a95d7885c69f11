/*
 * Observable user profile whose generated properties carry the JSON keys through the
 * property-targeted attributes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace Com.Ixnotec.Ai.TalkEasy.Models
{
    public partial class UserBaseInfo: ObservableObject
    {
        [ObservableProperty]
        [property: JsonProperty("phone_num")]
        [NotNull]
        string? account;
        [ObservableProperty]
        [property: JsonProperty("name")]
        [NotNull]
        string? userName;
        /// <summary>
        /// These defaults keep an avatar and a rights object available before any profile has been
        /// loaded.
        /// </summary>
        [ObservableProperty]
        [property: JsonProperty("avatar_url")]
        [NotNull]
        string? avatarUrl = "avatar_default.png";
        
        [ObservableProperty]
        [property: JsonProperty("user_right")]
        [NotNull]
        UserRightInfo? rightInfo = new UserRightInfo();
        /// <summary>
        /// Stays -1 until deserialization supplies an id.
        /// </summary>
        public int Id { get; set; } = -1;
    }
}
