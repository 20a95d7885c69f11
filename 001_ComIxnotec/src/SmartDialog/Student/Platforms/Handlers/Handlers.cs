using Com.Ixnotec.SmartDialog.Student.Controls;
using Microsoft.Maui.Handlers;

namespace Com.Ixnotec.SmartDialog.Student.Platforms.Handlers
{
    /// <summary>
    /// 录音波形: 按 CurrentValue(音量)绘制
    /// </summary>
    public class SoundWaveViewHandler : ViewHandler<SoundWaveView, Droid.WaveView>
    {
        public static readonly IPropertyMapper<SoundWaveView, SoundWaveViewHandler> Mapper = new PropertyMapper<SoundWaveView, SoundWaveViewHandler>(ViewMapper)
        {
            // 音量 → 波形高度
            [nameof(SoundWaveView.CurrentValue)] = (handler, view) => handler.PlatformView.SetVolume(view.CurrentValue),
            [nameof(SoundWaveView.IsPlaying)] = (handler, view) =>
            {
                handler.PlatformView.Playing = view.IsPlaying;
                handler.PlatformView.Run();
            },
        };

        public SoundWaveViewHandler() : base(Mapper) { }

        protected override Droid.WaveView CreatePlatformView() => new Droid.WaveView(Platform.AppContext);
    }

    /// <summary>
    /// 可截图的视图
    /// </summary>
    public class SnapshotableViewHandler : ContentViewHandler
    {
    }

    /// <summary>
    /// 按宽度自动缩小字号的 Label
    /// </summary>
    public class AutoFontSizeLabelHandler : LabelHandler
    {
    }
}

namespace Com.Ixnotec.SmartDialog.Student.Controls
{
    public class AutoFontSizeLabel : Label
    {
    }
}

namespace Com.Ixnotec.SmartDialog.Student.Effects
{
    public class GridTappedPlatformEffect : Microsoft.Maui.Controls.Platform.PlatformEffect
    {
        protected override void OnAttached() { }

        protected override void OnDetached() { }
    }
}
