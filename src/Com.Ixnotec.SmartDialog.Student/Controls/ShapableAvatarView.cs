/*
 * An AvatarView whose ShapeType is its own bindable property. When the shape is Ellipse, each
 * property change and each size allocation sets CornerRadius to half the height.
 */
using CommunityToolkit.Maui.Views;

namespace Com.Ixnotec.SmartDialog.Student.Controls {
    public class ShapableAvatarView : AvatarView {
        public static readonly BindableProperty ShapeTypeProperty =
            BindableProperty.Create(
                nameof(ShapeType),
                typeof(AvatarViewShape),
                typeof(ShapableAvatarView),
                AvatarViewShape.Ellipse,
                BindingMode.OneWay,
                propertyChanged: (obj, oldVal, newVal) => (obj as ShapableAvatarView).UpdateShape()
            );

        /// <summary>
        /// The new keyword hides AvatarView's ShapeType, so this property and the base one are
        /// separate.
        /// </summary>
        public new AvatarViewShape ShapeType {
            get => (AvatarViewShape)GetValue(ShapeTypeProperty);
            set => SetValue(ShapeTypeProperty, value);
        }

        protected override void OnSizeAllocated(double width, double height) {
            base.OnSizeAllocated(width, height);
            UpdateShape();
        }

        private void UpdateShape() {
            switch (ShapeType) {
                // Height is -1 before layout, so the guard skips that case. Example: height 48
                // gives a radius of 24.
                case var shapeType when shapeType == AvatarViewShape.Ellipse && Height > 0:
                    CornerRadius = (CornerRadius)(Height / 2.0);
                    break;

                // RoundedSquare and other shapes leave CornerRadius as it is.
                case AvatarViewShape.RoundedSquare:
                    break;

                default:
                    break;
            }
        }
    }
}
