/*
 * Declares two bindable values for a sound wave view, an integer CurrentValue and an IsPlaying
 * flag, and contains no drawing logic of its own.
 */
namespace Com.Ixnotec.Ai.TalkEasy.Controls;

/// <summary>
/// 音波控件
/// </summary>
public class SoundWaveView:View
{
    public int CurrentValue
    {
        get => (int)GetValue(CurrentValueProperty);
        set => SetValue(CurrentValueProperty, value);
    }

    public bool IsPlaying
    {
        get => (bool)GetValue(IsPlayingProperty);
        set => SetValue(IsPlayingProperty, value);
    }

    /// <summary>
    /// The change callback is empty, so a new value is only stored and announced.
    /// </summary>
    public static readonly BindableProperty CurrentValueProperty = BindableProperty.Create(nameof(CurrentValue), typeof(int), typeof(SoundWaveView), 0, propertyChanged: (obj, oldVal, newVal) =>
    {
    });

    public static readonly BindableProperty IsPlayingProperty = BindableProperty.Create(nameof(IsPlaying), typeof(bool), typeof(SoundWaveView), false);
}
