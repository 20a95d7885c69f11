/*
 * Gives two button controls press feedback. Each constructor attaches a ViewTouchEffect, and the
 * ITouchAction methods TouchesBegan, TouchesEnded and TouchesCancelled drive the feedback: the
 * control shrinks to its ScaleFactor while pressed and returns to scale 1 afterwards. The image
 * button routes these moments into the base ImageButton's pressed, released and clicked handling.
 * The bordered content button goes through the shared static helper, which raises its own Pressed,
 * Released and Tapped events and runs its Command. In both, a tap counts only when the touch ends
 * while the control is enabled; a cancelled touch only releases.
 */
using System.Windows.Input;
using Com.Ixnotec.SmartDialog.Student.Core;

namespace Com.Ixnotec.SmartDialog.Student.Controls
{
    /// <summary>
    /// 按下时缩小的按钮动作: 按下(Pressed), 抬起(Released), 点击(Tapped + Command)
    /// </summary>
    internal static class AnimateButtonTouch
    {
        /// <summary>
        /// The same control arrives as both view and action from AnimateContentButton, so the
        /// shrink factor is its own ScaleFactor; pressed is raised with the view as sender.
        /// </summary>
        public static void Began(VisualElement view, ITouchAction action, EventHandler pressed)
        {
            view.Scale = action.ScaleFactor;
            pressed?.Invoke(view, EventArgs.Empty);
        }

        /// <summary>
        /// Scale is reset and release is raised before the enabled check, so a disabled view never
        /// stays shrunk. Tap and command follow only when enabled, and the command runs only if it
        /// is non-null and CanExecute returns true.
        /// </summary>
        public static void Ended(VisualElement view, EventHandler released, EventHandler tapped, ICommand command, object parameter)
        {
            view.Scale = 1;
            released?.Invoke(view, EventArgs.Empty);
            if (!view.IsEnabled)
                return;
            tapped?.Invoke(view, EventArgs.Empty);
            if (command?.CanExecute(parameter) == true)
                command.Execute(parameter);
        }
    }

    /// <summary>
    /// 图片按钮
    /// </summary>
    public class AnimateImageButton : ImageButton, ITouchAction
    {
        /// <summary>
        /// A default of 0.9 draws the image at 90% of its size while pressed.
        /// </summary>
        public static readonly BindableProperty ScaleFactorProperty = BindableProperty.Create(nameof(ScaleFactor), typeof(double), typeof(AnimateImageButton), 0.9);

        /// <summary>
        /// Raised on an enabled tap just before the base Clicked, so listeners get both.
        /// </summary>
        public event EventHandler Tapped;

        public AnimateImageButton()
        {
            Effects.Add(new ViewTouchEffect());
        }

        public double ScaleFactor { get => (double)GetValue(ScaleFactorProperty); set => SetValue(ScaleFactorProperty, value); }

        public void TouchesBegan()
        {
            Scale = ScaleFactor;
            ((IButtonController)this).SendPressed();
        }

        public void TouchesEnded(object sender)
        {
            Scale = 1;
            ((IButtonController)this).SendReleased();
            // Disabled buttons still restore their size and send release, but produce neither
            // Tapped nor Clicked.
            if (!IsEnabled)
                return;
            Tapped?.Invoke(this, EventArgs.Empty);
            ((IButtonController)this).SendClicked();
        }

        /// <summary>
        /// A cancelled touch restores size and releases without clicking.
        /// </summary>
        public void TouchesCancelled()
        {
            Scale = 1;
            ((IButtonController)this).SendReleased();
        }
    }

    /// <summary>
    /// 内容按钮(边框内放任意内容)
    /// </summary>
    public class AnimateContentButton : Border, ITouchAction
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(AnimateContentButton));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(AnimateContentButton));
        /// <summary>
        /// A default of 0.95 gives a smaller shrink than the image button's 0.9.
        /// </summary>
        public static readonly BindableProperty ScaleFactorProperty = BindableProperty.Create(nameof(ScaleFactor), typeof(double), typeof(AnimateContentButton), 0.95);
        /// <summary>
        /// When true, the border shape is rebuilt as a pill on every size change; setting it later
        /// has no effect until the next size change.
        /// </summary>
        public static readonly BindableProperty AutoCornerRadiusProperty = BindableProperty.Create(nameof(AutoCornerRadius), typeof(bool), typeof(AnimateContentButton), false);

        public event EventHandler Tapped;
        public event EventHandler Pressed;
        public event EventHandler Released;

        public AnimateContentButton()
        {
            Effects.Add(new ViewTouchEffect());
            // 自动圆角: 半径为高度的一半
            SizeChanged += (_, _) =>
            {
                if (AutoCornerRadius && Height > 0)
                    StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = Height / 2 };
            };
        }

        public bool AutoCornerRadius { get => (bool)GetValue(AutoCornerRadiusProperty); set => SetValue(AutoCornerRadiusProperty, value); }

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public double ScaleFactor { get => (double)GetValue(ScaleFactorProperty); set => SetValue(ScaleFactorProperty, value); }

        public void TouchesBegan() => AnimateButtonTouch.Began(this, this, Pressed);
        public void TouchesEnded(object sender) => AnimateButtonTouch.Ended(this, Released, Tapped, Command, CommandParameter);
        /// <summary>
        /// Cancel reuses Ended with no tap handler, command or parameter, so only the scale reset
        /// and Released happen.
        /// </summary>
        public void TouchesCancelled() => AnimateButtonTouch.Ended(this, Released, null, null, null);
    }
}
