using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.ViewModels;

namespace Com.Ixnotec.SmartDialog.Student.Views;
[NavigationPagePresentation]
public partial class MyAccountPage : BasePage<MyAccountViewModel>
{
	public MyAccountPage() : base()
	{
		// Loads the XAML, including the account item template used for rows.
		InitializeComponent();
	}
}
