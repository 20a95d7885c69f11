/*
 * A view that holds two bindable values, CurrentValue (default 0) and IsPlaying (default false).
 * The class itself does no drawing and has no logic.
 */
using Microsoft.Maui.Graphics;

namespace Com.Ixnotec.SmartDialog.Student.Controls {
    public class SoundWaveView : View {
        /// <summary>
        /// The change callback is empty, so setting the value here triggers no extra work.
        /// </summary>
        public static readonly BindableProperty CurrentValueProperty =
            BindableProperty.Create(nameof(CurrentValue),
            typeof(int), typeof(SoundWaveView),
            0, propertyChanged: (obj, oldVal, newVal) => { });

        public static readonly BindableProperty IsPlayingProperty =
            BindableProperty.Create(nameof(IsPlaying), typeof(bool), typeof(SoundWaveView), false);

        public int CurrentValue {
            get { return (int)GetValue(CurrentValueProperty); }
            set { SetValue(CurrentValueProperty, value); }
        }

        public bool IsPlaying {
            get { return (bool)GetValue(IsPlayingProperty); }
            set { SetValue(IsPlayingProperty, value); }
        }
    }
}
