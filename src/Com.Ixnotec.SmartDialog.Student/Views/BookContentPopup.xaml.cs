/*
 * Popup for book content that closes when the user taps outside it; Width and Height size it from
 * the main display.
 */
using CommunityToolkit.Maui.Core;
using Com.Ixnotec.SmartDialog.Student.Controls;
using Com.Ixnotec.SmartDialog.Student.ViewModels;

namespace Com.Ixnotec.SmartDialog.Student.Views;

public partial class BookContentPopup : PopupBasePage<BookContentViewModel>
{
    public BookContentPopup()
    {
        InitializeComponent();
        this.CanBeDismissedByTappingOutsideOfPopup = true;

    }
    public double Width {
          get
          {
            var displayInfo = Microsoft.Maui.Devices.DeviceDisplay.Current.MainDisplayInfo;
               // Pixels divided by density give device-independent units, e.g. 1080 px at density
               // 3 gives 360, and 360 × 0.9 gives 324.
               return displayInfo.Width/displayInfo.Density * 0.9;
          }
    }
    public double Height
    {
        get
        {
            var displayInfo = Microsoft.Maui.Devices.DeviceDisplay.Current.MainDisplayInfo;
            return displayInfo.Height/displayInfo.Density * 0.4;
        }
    }
}
