// placeholders until their jobs join: the view models other developers write, stubbed only as far as
// MyAccountViewModel and SystemOrderListViewModel call them. The lead deletes this file at merge.
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;

namespace Com.Ixnotec.SmartDialog.Student.ViewModels;


public partial class AiDialogViewModel : BaseViewModel<BookInfo>
{
    public AiDialogViewModel(INavigationService navigationService) : base(navigationService)
    {
    }

    public override void Prepare(BookInfo parameter)
    {
    }
}
