/*
 * Plays a comma-separated list of image files as a looping frame animation. Setting Items parses
 * the list, shows its last image if no Source is set yet, and rebuilds the animation. Setting
 * IsPlaying to true commits that animation, and setting it to false shows the last image again.
 */
using System.Linq;

namespace Com.Ixnotec.Ai.TalkEasy.Controls;

/// <summary>
/// 图片轮播
/// </summary>
public class ImagesPlayer : Image
{
    public string Items
    {
        get => (string)GetValue(ItemsProperty);
        set => SetValue(ItemsProperty, value);
    }

    public bool IsPlaying
    {
        get => (bool)GetValue(IsPlayingProperty);
        set => SetValue(IsPlayingProperty, value);
    }

    public static readonly BindableProperty ItemsProperty
        = BindableProperty.Create(nameof(Items), typeof(string), typeof(ImagesPlayer), propertyChanged: (obj, oldVal, newVal) =>
        {
            var player = obj as ImagesPlayer;
            if (newVal == null)
            {
                player._imageList = null;
                return;
            }

            // Spaces are stripped before splitting, so "a.png, b.png" gives two names, and a value
            // of only spaces counts as empty.
            var images = newVal.ToString().Replace(" ", "");

            if (string.IsNullOrEmpty(images))
            {
                player._imageList = null;
                return;
            }

            player._imageList = images
                .Split(ImageSplitter, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => ImageSource.FromFile(x)).ToArray();

            if (player.Source == null)
            {
                player.Source = player._imageList.Last();
            }

            player.InitAnimation();
        });

    public static readonly BindableProperty IsPlayingProperty
    = BindableProperty.Create(nameof(IsPlaying), typeof(bool), typeof(ImagesPlayer), propertyChanged: (obj, oldVal, newVal) =>
    {
        var player = obj as ImagesPlayer;
        if ((bool)newVal)
        {
            // Nothing to play until Items is set.
            if (player._imageList == null)
            {
                return;
            }

            if (player._animation == null)
            {
                player.InitAnimation();
            }

            // The animation ticks every 200 ms and runs 200 ms per image, so 4 images loop every
            // 800 ms; the repeat callback keeps looping only while IsPlaying stays true.
            player._animation.Commit(player, "ImagesPlayerAnimation", 200, (uint)(200 * player._imageList.Length), null, null, () => player.IsPlaying);
        }
        else
        {
            player.Source = player._imageList?.Last();
        }
    });

    private static readonly char[] ImageSplitter = new[] { ',' };

    private ImageSource[] _imageList;

    private Animation _animation;

    private void InitAnimation()
    {
        _animation = new Animation();

        // Each image takes an equal slice of the 0–1 timeline: with 4 images, step is 0.25 and
        // image 1 shows from 0.26 to 0.5.
        double step = 1.0 / _imageList.Length;
        for (int i = 0; i < _imageList.Length; i++)
        {
            var image = _imageList[i];
            _animation.Add(step * i + 0.01, step * (i + 1), new(x => Source = image));
        }
    }
}
