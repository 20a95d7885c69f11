using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;

namespace Com.Ixnotec.Ai.TalkEasy.Views;
[NavigationPagePresentation]
public partial class AiDialogPage : BasePage<AiDialogViewModel>
{
}
