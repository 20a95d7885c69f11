/*
 * An image that cycles through a comma-separated list of image files. Setting Items parses the
 * list into ImageSource frames and rebuilds an Animation with one time window per frame. Setting
 * IsPlaying to true commits that animation on the control, with 200 ms per frame, and it repeats
 * while IsPlaying stays true. Setting IsPlaying to false shows the last frame.
 */
using Microsoft.Maui.Controls.Xaml;
using System.Windows;
using Microsoft.Maui.Controls.Shapes;

namespace Com.Ixnotec.SmartDialog.Student.Controls {
    public class ImagesPlayer : Image {
        public static readonly BindableProperty ItemsProperty =
            BindableProperty.Create(nameof(Items), typeof(string), typeof(ImagesPlayer), default(string), BindingMode.OneWay,
                propertyChanged: (obj, oldVal, newVal) => {
                    var player = obj as ImagesPlayer;
                    if (newVal == null) {
                        player._imageList = null;
                        return;
                    }
                    else {
                        // Spaces are removed before splitting, so "a.png, b.png" yields "a.png"
                        // and "b.png"; empty entries between commas are dropped.
                        var itemsText = newVal.ToString().Replace(" ", "");
                        if (string.IsNullOrEmpty(itemsText)) {
                            player._imageList = null;
                            return;
                        }
                        player._imageList = itemsText.Split(ImageSplitter, StringSplitOptions.RemoveEmptyEntries).Select(x => ImageSource.FromFile(x)).ToArray();
                        // An existing Source is kept; otherwise the last frame is shown until
                        // playback starts.
                        if (player.Source is null) player.Source = player._imageList.Last();
                        player.InitAnimation();
                    }
                });
        public static readonly BindableProperty IsPlayingProperty =
            BindableProperty.Create(nameof(IsPlaying), typeof(bool), typeof(ImagesPlayer), default(bool), BindingMode.OneWay,
                propertyChanged: (obj, oldVal, newVal) => {
                    var player = obj as ImagesPlayer;
                    if ((bool)newVal) {
                        // Nothing to play until Items is set.
                        if (player._imageList == null) return;
                        // Builds the animation if it does not exist yet.
                        if (player._animation == null) player.InitAnimation();
                        // Each frame lasts 200 ms; 5 frames give a 1000 ms cycle, which repeats
                        // while IsPlaying stays true.
                        player._animation.Commit(player, "ImagesPlayerAnimation", rate: 200, length: (uint)(200 * player._imageList.Length),
                            repeat: () => player.IsPlaying);
                    }
                    else {
                        // Stopping shows the last frame; with no list this sets Source to null.
                        player.Source = player._imageList?.Last();
                    }
                });
        private static readonly char[] ImageSplitter = new char[] { ',' };

        public string Items {
            get { return (string)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        private ImageSource[] _imageList;
        private Animation _animation;

        public bool IsPlaying {
            get { return (bool)GetValue(IsPlayingProperty); }
            set { SetValue(IsPlayingProperty, value); }
        }

        /// <summary>
        /// Splits the 0–1 animation progress into equal windows, one per frame, each setting Source
        /// to its image while active. Example with 4 frames: step 0.25, so the windows are
        /// 0.01–0.25, 0.26–0.5, 0.51–0.75 and 0.76–1.0.
        /// </summary>
        private void InitAnimation() {
            _animation = new Animation();
            var step = 1.0 / _imageList.Length;
            for (int i = 0; i < _imageList.Length; i++) {
                var image = _imageList[i];
                _animation.Add(step * i + 0.01, step * (i + 1),
                    new Animation(x => Source = image));
            }
        }
    }
}
