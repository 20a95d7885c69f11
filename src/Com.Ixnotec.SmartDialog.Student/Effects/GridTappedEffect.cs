/*
 * Routing effect that carries a TouchAction event. OnTouchAction forwards one double to every
 * subscriber.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Platform;

namespace Com.Ixnotec.SmartDialog.Student.Effects
{
  public class GridTappedEffect : RoutingEffect
  {
    public event TouchActionEventHandler TouchAction;

    public void OnTouchAction(double x)
    {
      // With no subscribers the null-conditional call does nothing.
      TouchAction?.Invoke(x);
    }
  }
}
