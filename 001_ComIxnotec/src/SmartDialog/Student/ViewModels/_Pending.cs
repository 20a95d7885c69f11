// placeholders until their jobs join: the view models other developers write, stubbed only as far as
// MyAccountViewModel and SystemOrderListViewModel call them. The lead deletes this file at merge.
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;

namespace Com.Ixnotec.SmartDialog.Student.ViewModels;

public partial class RechargeViewModel : BaseViewModelResult<bool> { public RechargeViewModel(INavigationService n) : base(n) { } }

public partial class PaySelectionViewModel : BaseViewModel<List<UnpaidOderInfo>, bool>
{
    public PaySelectionViewModel(INavigationService n) : base(n) { }
    public override void Prepare(List<UnpaidOderInfo> parameter) { }
}
