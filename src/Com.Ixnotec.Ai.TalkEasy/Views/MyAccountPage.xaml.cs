/*
 * Code-behind for the account page: losing focus on an entry runs the view model's ConfirmCommand,
 * and tapping the level info button opens a popup aligned below it.
 */
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;

namespace Com.Ixnotec.Ai.TalkEasy.Views;

[NavigationPagePresentation]
public partial class MyAccountPage : BasePage<MyAccountViewModel>
{
	public MyAccountPage()
	{
		InitializeComponent();
	}

    private void _entry_Unfocused(object sender, FocusEventArgs e)
    {
        ViewModel.ConfirmCommand.Execute(null);
    }

    private void Entry_Completed(object sender, EventArgs e)
    {
        // Completing the entry only removes focus, so confirming the name is left to the Unfocused
        // handler.
        nameEntry.Unfocus();
    }

    private void LevelInfo_Tapped(object sender, EventArgs e)
    {
        levelPopup.ShowRelativeToView(levelInfoBtn,Syncfusion.Maui.Popup.PopupRelativePosition.AlignBottomLeft);
    }
}
