/*
 * Constructs the dialog page, building its XAML-defined controls.
 */
namespace Com.Ixnotec.Ai.TalkEasy.Views;

using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;

[NavigationPagePresentation]
public partial class AiDialogPage : BasePage<AiDialogViewModel>
{
    public AiDialogPage()
	{
		// Creates the controls declared in this page's XAML markup.
		InitializeComponent();
	}
}
