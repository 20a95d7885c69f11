/*
 * A dialog-mode tag read from JSON, with a usage type and a display label. The UI toggles
 * IsSelected, and the label together with that state picks an icon file name.
 */
using Newtonsoft.Json;
using CommunityToolkit.Mvvm.ComponentModel;
namespace Com.Ixnotec.SmartDialog.Student.Models
{

    public partial class DialogTypeTag : ObservableObject
    {
        public int Id { get; set; }

        [JsonProperty(PropertyName = "usage_type")]
        public TagUsageType UsageType { get; set; }

        [JsonProperty(PropertyName = "label")]
        public string Label { get; set; } = string.Empty;

        /// <summary>
        /// NotifyPropertyChangedFor makes the generated IsSelected setter also raise a change for
        /// ItemTitleImage; without it, bound icons would not switch when selection changes.
        /// </summary>
        [JsonIgnore, ObservableProperty, NotifyPropertyChangedFor(nameof(ItemTitleImage))]
        bool isSelected;

        /// <summary>
        /// Selected and unselected icons are chosen by matching the label exactly. For example,
        /// label "角色A" gives role_a_selected.png when selected and role_a.png otherwise. "Text"
        /// uses text.png in both states, and any unlisted label yields null.
        /// </summary>
        public string ItemTitleImage => IsSelected ? Label switch
        {
            "跟读" => "followup_reading_selected.png",
            "角色B" => "role_b_selected.png",
            "角色A" => "role_a_selected.png",
            "指导" => "teaching_selected.png",
            "讨论" => "talk_selected.png",
            "Text" => "text.png",
            _ => null
        } : Label switch
        {
            "跟读" => "followup_reading.png",
            "角色B" => "role_b.png",
            "角色A" => "role_a.png",
            "指导" => "teaching.png",
            "讨论" => "talk.png",
            "Text" => "text.png",
            _ => null
        };

        /// <summary>
        /// Returning Label lets controls that show the object directly display the tag's label
        /// text.
        /// </summary>
        public override string ToString()
        {
            return Label;
        }
    }
}
