/*
 * Popup for choosing the teacher voice, the assistant voice and the playback speed, saving each
 * choice to SettingService as soon as it is made. A hidden MediaElement is added to the grid when
 * the popup is built and reused to play a sample clip whenever either picker selects a different
 * voice. The slider writes speed to the setting directly, and the next sample uses it. Width and
 * Height size the popup relative to the main display.
 */
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using CommunityToolkit.Maui.Views;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.Sliders;
using Syncfusion.Maui.Popup;

namespace Com.Ixnotec.SmartDialog.Student.Views;

[NavigationPagePresentation]
public partial class VoiceSettingPopup : PopupBasePage<VoiceSettingViewModel>
{
	private MediaElement _mediaElement;

	public double Width
	{
		get
		{
			DisplayInfo mainDisplayInfo = DeviceDisplay.Current.MainDisplayInfo;
			// Pixels divided by density give device-independent units; a 1080 px wide screen at
			// density 3 gives 360, and 90% of that is 324.
			return mainDisplayInfo.Width / mainDisplayInfo.Density * 0.9;
		}
	}

	public double Height
	{
		get
		{
			DisplayInfo mainDisplayInfo = DeviceDisplay.Current.MainDisplayInfo;
			// Sixty percent of the display height; 2400 px at density 3 gives 800, so 480.
			return mainDisplayInfo.Height / mainDisplayInfo.Density * 0.6;
		}
	}

	public VoiceSettingPopup()
	{
		InitializeComponent();
		LoadMediaElement();
		// 设置为true时，可以点击popup外部区域关闭popup
		base.CanBeDismissedByTappingOutsideOfPopup=true;
	}

	private void LoadMediaElement()
	{
        // The starting speed is 0.85 times the stored setting, so a setting of 1.0 gives 0.85
        // until a sample sets it again.
        _mediaElement = new MediaElement
        {
            IsVisible = false,
            ShouldAutoPlay = false,
            Speed = 0.85 * SettingService.VoiceSpeed
        };
        _grid.Add(_mediaElement);
    }

	private void OnSliderLabelCreated(object sender, SliderLabelCreatedEventArgs e)
	{
		// Only the "1" label becomes "1.0x" in bold; the others just gain an "x", so "2" becomes
		// "2x".
		if (e.Text == "1")
		{
			e.Text = "1.0x";
			e.Style.ActiveFontAttributes = FontAttributes.Bold;
		}
		else
		{
			e.Text += "x";
		}
	}

	private void SfSlider_ValueChanged(object sender, SliderValueChangedEventArgs e)
	{
		SettingService.VoiceSpeed = e.NewValue;
	}

	private void VoicePicker_SelectedIndexChanged(object sender, EventArgs e)
	{
		if (sender is Picker picker)
		{
			if (VoicePicker == picker)
			{
                // Reselecting the voice already stored does nothing, so the sample is not
                // replayed.
                if (picker.SelectedItem is VoicePackageInfo vp && vp.Key != SettingService.TeacherVoice)
                {
                    SettingService.TeacherVoice = vp.Key;
                    // 设置主语音性别
                    SettingService.TeacherGender = vp.Gender;
                    _mediaElement.Source = vp.VoiceUrl;
                    // Speed is taken from the current setting at play time, so slider changes
                    // apply to the next sample.
                    _mediaElement.Speed = SettingService.VoiceSpeed;
                    _mediaElement.Play();
                }
            }
			else if (AssVoicePicker == picker)
			{
                // Same rule for the assistant picker: only a different key is saved and previewed.
                if (picker.SelectedItem is VoicePackageInfo aivp && aivp.Key != SettingService.AssistantTeacherVoice)
                {
                    SettingService.AssistantTeacherVoice = aivp.Key;
                    // 设置AI助教性别
                    SettingService.AssistantTeacherGender = aivp.Gender;
                    _mediaElement.Source = aivp.VoiceUrl;
                    _mediaElement.Speed = SettingService.VoiceSpeed;
                    _mediaElement.Play();
                }
            }
		}
	}
}
