namespace Com.Ixnotec.Ai.TalkEasy.Views;

using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;

/// <summary>
/// 充值记录界面
/// </summary>
[NavigationPagePresentation(Animated = true)]
public partial class RechargeRecordPage : BasePage<RechargeRecordViewModel>
{
    /// <summary>
    /// Initialize the <see cref="RechargeRecordPage"/> class.
    /// </summary>
    public RechargeRecordPage()
    {
        // Builds the XAML layout; its compiled bindings expect RechargeRecordViewModel as the
        // binding context.
        this.InitializeComponent();
    }
}
