/*
 * Builds the page's XAML layout, then sets its first grid row's height to the shared safe top
 * margin.
 */
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.Utils;
using Com.Ixnotec.SmartDialog.Student.ViewModels;

namespace Com.Ixnotec.SmartDialog.Student.Views;

[NavigationPagePresentation]
public partial class AppAboutPage : BasePage<AppAboutViewModel>
{
    public AppAboutPage()
    {
        InitializeComponent();
        // This runs after InitializeComponent, because that call creates the rowDefinition1 field
        // from the XAML.
        rowDefinition1.Height = CommonUtils.SafeTopMargin;
    }
}
