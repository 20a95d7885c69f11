using Com.Ixnotec.Ai.TalkEasy.Models;
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.Utils;
using Com.Ixnotec.Ai.TalkEasy.Utils.Http.Bo;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;

namespace Com.Ixnotec.Ai.TalkEasy.Views;

[NavigationPagePresentation]
public partial class MyAccountPage : BasePage<MyAccountViewModel>
{
    private sealed partial class ActionState
    {
    }
}
