using Android.Webkit;
using Android.Widget;
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using System.Collections.Concurrent;
using System.ComponentModel.Design;
using static System.Net.Mime.MediaTypeNames;

namespace Com.Ixnotec.Ai.TalkEasy.Views;

[NavigationPagePresentation]
public partial class AiDialogPage : BasePage<AiDialogViewModel>
{
    
}
