/*
 * Only loads its XAML; nothing else is set up in the code-behind.
 */
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.ViewModels;

namespace Com.Ixnotec.SmartDialog.Student.Views;

[NavigationPagePresentation]
public partial class CommonWebPage : BasePage<CommonWebPageViewModel>
{
    public CommonWebPage()
    {
        InitializeComponent();
    }
}
