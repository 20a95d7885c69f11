using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using Microsoft.Maui.Controls.Xaml;

namespace Com.Ixnotec.Ai.TalkEasy.Views;

[NavigationPagePresentation]
[XamlFilePath("Views\\AiDialogPage.xaml")]
public partial class AiDialogPage : BasePage<AiDialogViewModel>
{
}
