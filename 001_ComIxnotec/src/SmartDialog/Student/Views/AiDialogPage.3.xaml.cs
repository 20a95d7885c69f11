using Com.Ixnotec.SmartDialog.Student.Controls;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.Logging;

namespace Com.Ixnotec.SmartDialog.Student.Views;

[NavigationPagePresentation]
public partial class AiDialogPage : BasePage<AiDialogViewModel>
{
	public AiDialogPage()
	{
		InitializeComponent();
	}

    protected override async void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        // Cleared before awaiting so stale messages vanish immediately when the binding context
        // changes.
        this.ChatHistorys.Clear();

        while (this.ViewModel is null)
        {
            // Polls every 50 ms with no timeout; if ViewModel never becomes non-null, this loop
            // never ends.
            await Task.Delay(50);
        }

        ReloadChatHistory(this.ViewModel);
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
    }
}
