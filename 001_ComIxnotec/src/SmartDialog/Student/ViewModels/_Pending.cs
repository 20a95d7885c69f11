using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Models;

namespace Com.Ixnotec.SmartDialog.Student.ViewModels;

// Placeholders so the book list compiles: each job's own view model replaces its line here.

// ReadingViewModel (reading page) joins with its job: the reading job replaces this placeholder.
public partial class ReadingViewModel : BaseViewModel<BookInfo>
{
    public ReadingViewModel(INavigationService navigationService) : base(navigationService) { }

    public override void Prepare(BookInfo parameter) { }
}

// MyAccountViewModel (account page) joins with its job: the account job replaces this placeholder.
public partial class MyAccountViewModel : BaseViewModelResult<bool>
{
    public MyAccountViewModel(INavigationService navigationService) : base(navigationService) { }
}
