/*
 * Settings page whose view model is typed as SettingViewModel.
 */
using Com.Ixnotec.SmartDialog.Student.ViewModels;

namespace Com.Ixnotec.SmartDialog.Student.Views;

public partial class SettingPage : BasePage<SettingViewModel>
{
	public SettingPage()
	{
		InitializeComponent();
    }
}
