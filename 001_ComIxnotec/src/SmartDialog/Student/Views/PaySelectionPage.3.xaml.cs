using Com.Ixnotec.SmartDialog.Student.ViewModels;

namespace Com.Ixnotec.SmartDialog.Student.Views;

/// <summary>
/// 支付选择页
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PaySelectionPage : BasePage<PaySelectionViewModel>
{
}
