/*
 * Page bound to SystemOrderListViewModel through BasePage; it builds its XAML layout, then sizes
 * one grid row from CommonUtils.SafeTopMargin.
 */
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.Utils;
using Com.Ixnotec.SmartDialog.Student.ViewModels;

namespace Com.Ixnotec.SmartDialog.Student.Views;

[NavigationPagePresentation(Animated = true)]
public partial class SystemOrderListPage : BasePage<SystemOrderListViewModel>
{
	public SystemOrderListPage()
	{
		InitializeComponent();
		// This must follow InitializeComponent, because rowDefinition1 is a XAML-named field that
		// stays null until the layout is loaded.
		rowDefinition1.Height = CommonUtils.SafeTopMargin;
	}
}
