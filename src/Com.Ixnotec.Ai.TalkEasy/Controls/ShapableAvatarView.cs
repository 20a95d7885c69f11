/*
 * Extends the toolkit AvatarView with a ShapeType that is reapplied on every size allocation and
 * on each change. Only Ellipse has an effect, setting the corner radius to half the height.
 */
using CommunityToolkit.Maui.Views;

namespace Com.Ixnotec.Ai.TalkEasy.Controls;

/// <summary>
/// 可设置形状的头像
/// </summary>
public class ShapableAvatarView : AvatarView
{
    public AvatarViewShape ShapeType
    {
        get => (AvatarViewShape)GetValue(ShapeTypeProperty);
        set => SetValue(ShapeTypeProperty, value);
    }

    public static readonly BindableProperty ShapeTypeProperty
        = BindableProperty.Create(nameof(ShapeType), typeof(AvatarViewShape), typeof(ShapableAvatarView), AvatarViewShape.Ellipse, propertyChanged: (obj, oldVal, newVal) =>
        {
            var view = (ShapableAvatarView)obj;
            view.UpdateShape();
        });

    public ShapableAvatarView()
    {
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        UpdateShape();
    }

    private void UpdateShape()
    {
        switch (ShapeType)
        {
            case AvatarViewShape.Ellipse:
                // Height is not positive before the first layout, so the radius is left as it is
                // until a real size arrives; a height of 60 gives a radius of 30.
                if (this.Height > 0)
                {
                    this.CornerRadius = this.Height / 2d;
                }
                break;
        }

    }
}
