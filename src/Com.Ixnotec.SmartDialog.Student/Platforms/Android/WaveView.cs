/*
 * Draws an animated voice waveform on Android: a thin horizontal bar across the vertical centre
 * plus LINE_COUNT stacked sine curves whose height follows the reported volume. While Playing is
 * true, each OnDraw draws both layers, advances the animation state and invalidates the view
 * again, so frames keep coming. SetVolume only raises targetVolume and sets isSet. LineChange, run
 * at the start of each voice-line draw, moves volume toward that target, then lets it fall back to
 * a floor of 10. volume, targetVolume, isSet, translateX and lastTime are shared between these
 * calls.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Color = Android.Graphics.Color;
using Paint = Android.Graphics.Paint;
using Path = Android.Graphics.Path;
using View = Android.Views.View;

namespace Com.Ixnotec.SmartDialog.Student.Droid
{
    public class WaveView : View
    {
        /// <summary>
        /// Number of Path objects created and sine curves drawn each frame.
        /// </summary>
        private const int LINE_COUNT = 12;
        private Color middleLineColor = new Color(255, 52, 0);
        private Color voiceLineColor = new Color(255, 52, 0);
        private float middleLineHeight = 4;
        private Paint? paint = null;
        private Paint? paintVoiceLine = null;

        /// <summary>
        /// Together with maxVolume it sets the SetVolume threshold: 100 * 4 / 25 = 16, so inputs of
        /// 16 or less are ignored.
        /// </summary>
        private int sensibility = 4;
        private float maxVolume = 100;
        private float amplitude = 1;
        /// <summary>
        /// Current peak curve height in pixels; LineChange ramps it and never leaves it below 10.
        /// </summary>
        private float volume = 10;
        /// <summary>
        /// Horizontal step in pixels between plotted points; 1 plots every pixel column.
        /// </summary>
        private int fineness = 1;
        /// <summary>
        /// Phase offset in radians subtracted inside the sine, advanced by 1.5 on each animation
        /// tick to make the curves scroll.
        /// </summary>
        private float translateX = 0f;
        private float targetVolume = 1f;
        /// <summary>
        /// Minimum milliseconds between animation ticks in LineChange.
        /// </summary>
        private int lineSpeed = 90;
        /// <summary>
        /// True while volume is still climbing toward targetVolume.
        /// </summary>
        private bool isSet = false;
        private long lastTime = 0;

        public bool Playing
        {
            get;
            set;
        }

        private List<Path>? paths = null;
        

        public WaveView(Context context) : base(context)
        {
            InitPaths();
        }

        public WaveView(Context context, IAttributeSet? attrs) : base(context, attrs)
        {
            InitPaths();
        }

        public WaveView(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            InitPaths();
        }

        private void InitPaths()
        {
            paths = new List<Path>(LINE_COUNT);
            for (int i = 0; i < LINE_COUNT; i++)
            {
                paths.Add(new Path());
            }
        }

        protected override void OnDraw(Canvas? canvas)
        {
            // Without Invalidate the redraw loop stops here until something invalidates the view
            // again.
            if (!Playing)
            {
                base.OnDraw(canvas);
                return;
            }
            DrawMiddleLine(canvas!);
            DrawVoiceLine(canvas!);
            // Invalidating from inside OnDraw schedules the next frame, which keeps the animation
            // running.
            Run();
        }

        private void DrawMiddleLine(Canvas? canvas)
        {
            if (paint == null)
            {
                paint = new Paint();
                paint.Color = middleLineColor;
                paint.AntiAlias = true;
            }

            canvas!.Save();
            // Rectangle middleLineHeight pixels tall, centred on Height / 2 (integer division) and
            // spanning the full width.
            canvas.DrawRect(0, (Height / 2) - (middleLineHeight / 2), Width, (Height / 2) + (middleLineHeight / 2), paint);
            canvas.Restore();
        }

        private void DrawVoiceLine(Canvas canvas)
        {
            // Runs before plotting so this frame uses the updated phase and volume.
            LineChange();
            if (paintVoiceLine == null)
            {
                paintVoiceLine = new Paint();
                paintVoiceLine.Color = voiceLineColor;
                paintVoiceLine.AntiAlias = true;
                paintVoiceLine.SetStyle(Paint.Style.Stroke);
                paintVoiceLine.StrokeWidth = 2; // 可以根据实际需求调整
            }
            canvas.Save();
            int middle = Height / 2;

            for (int i = 0; i < paths!.Count; i++)
            {
                paths[i].Reset();
                // Each curve starts at the right edge on the centre line and is drawn leftward.
                paths[i].MoveTo(Width, Height / 2);
            }

            // Curve i's offset is (2i - 15) / 12 of the sine value. For i = 1 that is -13/12 and
            // for i = 12 it is 9/12, so curves below i = 8 are mirrored.
            for (float x = Width - 1; x >= 0; x -= fineness)
            {
                // Envelope 4·volume·(x/W)(1 - x/W) is zero at both edges and peaks at volume
                // mid-width. With W = 400 and volume 10, x = 200 gives 10 and x = 100 gives 7.5.
                amplitude = 4 * volume * x / Width -
                        4 * volume * x * x / Width / Width;
                // 控制绘制的正弦曲线数量
                for (int i = 1; i <= paths!.Count; i++)
                {
                    // 计算当前正弦曲线的点的y坐标
                    float y = amplitude * (float)System.Math.Sin((x - System.Math.Pow(1.22, i)) * System.Math.PI / 180 - translateX);
                    // 将点添加到对应的Path中
                    paths[i - 1].LineTo(x, 2 * i * y / paths.Count -
                            15 * y / paths.Count +
                            middle);
                }
            }

            // The last curve is opaque; the others get i * 130 / 12, which is 0, 10, 21 and so on
            // up to 108.
            for (int i = 0; i < paths.Count; i++)
            {
                if (i == paths.Count - 1)
                {
                    paintVoiceLine.Alpha = 255;
                }
                else
                {
                    paintVoiceLine.Alpha = (i * 130 / paths.Count);
                }
                // Curve 0 gets alpha 0 and is skipped.
                if (paintVoiceLine.Alpha > 0)
                {
                    canvas.DrawPath(paths[i], paintVoiceLine);
                }
            }
            canvas.Restore();
        }

        public void SetVolume(int volume)
        {
            // targetVolume is half the height scaled by volume / maxVolume. With Height 400 and
            // volume 50 it is 400 * 50 / 2 / 100 = 100 pixels.
            if (volume > maxVolume * sensibility / 25)
            {
                isSet = true;
                targetVolume = (Height * volume / 2) / maxVolume;
            }
        }

        private void LineChange()
        {
            // The first call ticks at once. Later calls tick only after more than lineSpeed ms;
            // otherwise they return without touching phase or volume.
            if (lastTime == 0)
            {
                lastTime = Java.Lang.JavaSystem.CurrentTimeMillis();
                translateX += 1.5f;
            }
            else if (Java.Lang.JavaSystem.CurrentTimeMillis() - lastTime > lineSpeed)
            {
                lastTime = Java.Lang.JavaSystem.CurrentTimeMillis();
                translateX += 1.5f;
            }
            else
            {
                return;
            }
            // Rises by Height / 30 per tick, using integer division: 13 pixels for a Height of
            // 400.
            if (volume < targetVolume && isSet)
            {
                volume += Height / 30;
                return;
            }
            // Once the target is reached the rise is over, and the following steps decay the
            // volume.
            isSet = false;
            // Clamps to the floor, including after a decay step went below it.
            if (volume <= 10)
            {
                volume = 10;
                return;
            }
            // For Height 400 this applies when volume is between 10 and 13: it drops by 6, and the
            // next tick clamps it to 10.
            if (volume < Height / 30)
            {
                volume -= Height / 60;
                return;
            }
            volume -= Height / 30;
        }

        public void Run()
        {
            Invalidate(); // 触发重绘
        }
    }
}
