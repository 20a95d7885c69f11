/*
 * Declares a touch delegate taking a double x, and a touch interface with a scale factor and
 * began, ended and cancelled callbacks.
 */
namespace Com.Ixnotec.SmartDialog.Student.Effects
{
    public delegate void TouchActionEventHandler(double x);
}

namespace Com.Ixnotec.SmartDialog.Student.Core
{
    public interface ITouchAction
    {
        double ScaleFactor { get; set; }

        void TouchesBegan();

        void TouchesEnded(object sender);

        void TouchesCancelled();
    }
}
