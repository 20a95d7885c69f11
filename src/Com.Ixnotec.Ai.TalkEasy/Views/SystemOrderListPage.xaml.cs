/*
 * Code-behind for a MAUI page built on BasePage with SystemOrderListViewModel, shown with animated
 * navigation.
 */
namespace Com.Ixnotec.Ai.TalkEasy.Views;

using Com.Ixnotec.Ai.TalkEasy.Models;
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.Utils;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using Microsoft.Maui.Controls;

[NavigationPagePresentation(Animated = true)]
public partial class SystemOrderListPage : BasePage<SystemOrderListViewModel>
{
    public SystemOrderListPage()
    {
        // Builds the controls from the paired XAML, so it must run before any code uses them.
        InitializeComponent();
    }

    private void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
    }
}
