/*
 * Loads the voice packages from the REST API when the popup initializes, and preselects the
 * teacher and assistant-teacher entries whose Key matches the voices saved in SettingService. The
 * speed is persisted to SettingService on every change, while nothing in this class writes the two
 * voice choices back.
 */
using System.Collections.ObjectModel;
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Com.Ixnotec.SmartDialog.Student.ViewModels;

/// <summary>
/// 语音设置弹窗: 语速, 老师和助教的音色(选择由弹窗写入 SettingService)
/// </summary>
public partial class VoiceSettingViewModel : BaseViewModel, IPopupViewModel
{
    private readonly IRestApiService restApiService;

    [ObservableProperty] private ObservableCollection<VoicePackageInfo> voicePackageItems = new();
    [ObservableProperty] private VoicePackageInfo? tVoiceInfo;
    [ObservableProperty] private VoicePackageInfo? assTVoiceInfo;
    /// <summary>
    /// Starts from the saved speed, so the popup opens where the user left it; this initializer
    /// sets the field directly and does not run OnVoiceSpeedChanged.
    /// </summary>
    [ObservableProperty] private double voiceSpeed = SettingService.VoiceSpeed;

    public Func<Task<bool>> RequestClose { get; set; }

    public VoiceSettingViewModel(INavigationService navigationService, IRestApiService restApiService) : base(navigationService)
    {
        this.restApiService = restApiService;
    }

    partial void OnVoiceSpeedChanged(double value) => SettingService.VoiceSpeed = value;

    public override async Task Initialize()
    {
        IsLoading = true;
        var result = await restApiService.GetAsync<List<VoicePackageInfo>>(RestApi.AiDialog.GetVoiceRoles);
        IsLoading = false;
        if (!result.Success)
        {
            AppService.GetService<IToastService>().ShowError(result.Message);
            return;
        }
        VoicePackageItems = new ObservableCollection<VoicePackageInfo>(result.Data);
        // 选中已保存的音色
        TVoiceInfo = VoicePackageItems.FirstOrDefault(x => x.Key == SettingService.TeacherVoice);
        AssTVoiceInfo = VoicePackageItems.FirstOrDefault(x => x.Key == SettingService.AssistantTeacherVoice);
        await base.Initialize();
    }
}
