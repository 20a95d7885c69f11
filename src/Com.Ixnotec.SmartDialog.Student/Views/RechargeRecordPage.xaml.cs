/*
 * Page for RechargeRecordViewModel via BasePage, shown with animated navigation; its constructor
 * builds the XAML layout, then sizes one row.
 */
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.Utils;
using Com.Ixnotec.SmartDialog.Student.ViewModels;

namespace Com.Ixnotec.SmartDialog.Student.Views {
    
    
    [NavigationPagePresentation(Animated=true)]
    public partial class RechargeRecordPage : BasePage<RechargeRecordViewModel> {
        
        public RechargeRecordPage()
        {
            this.InitializeComponent();
            // Must follow InitializeComponent, which assigns rowDefinition1 from the XAML.
            rowDefinition1.Height = CommonUtils.SafeTopMargin;
        }
    }
}
