using System.Linq;
#if ANDROID
using Android.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Platform;
using AndroidView = Android.Views.View;
#endif

namespace Com.Ixnotec.SmartDialog.Student.Core
{
  public class ViewTouchEffect : RoutingEffect
  {
    public ViewTouchEffect()
    {
    }
  }

  public class ViewTouchPlatformEffect : Microsoft.Maui.Controls.Platform.PlatformEffect
  {
#if ANDROID
    protected override void OnAttached()
    {
      // Control is null for layouts, so the container view receives touches instead.
      AndroidView view = Control == null ? Container : Control;

      // Subscribes only when this element carries a ViewTouchEffect.
      if (Element.Effects.FirstOrDefault(e => e is ViewTouchEffect) is ViewTouchEffect effect && view != null)
      {
        view.Touch += View_Touch;
      }
    }

    protected override void OnDetached()
    {
      AndroidView view = Control == null ? Container : Control;
      if (view != null)
      {
        // Detaching may run after the native view is disposed, so a failed unsubscribe is logged
        // rather than thrown.
        try
        {
          view.Touch -= View_Touch;
        }
        catch (System.Exception ex)
        {
          System.Console.WriteLine(ex);
        }
      }
    }

    /// <summary>
    /// Move is ignored; Down begins and Up ends, and any other action, such as a pointer down,
    /// counts as cancel.
    /// </summary>
    private void View_Touch(object sender, AndroidView.TouchEventArgs e)
    {
      // Elements that do not implement ITouchAction get no callbacks.
      if (Element is not ITouchAction action)
      {
        return;
      }

      switch (e.Event.ActionMasked)
      {
        case MotionEventActions.Down:
          action.TouchesBegan();
          break;
        case MotionEventActions.Up:
          action.TouchesEnded(Element);
          break;
        case MotionEventActions.Move:
          break;
        case MotionEventActions.Cancel:
        default:
          action.TouchesCancelled();
          break;
      }
    }
  #else
    // Without native views (this build), touches reach ITouchAction from the host directly.
    protected override void OnAttached() { }

    protected override void OnDetached() { }
#endif
}
}
