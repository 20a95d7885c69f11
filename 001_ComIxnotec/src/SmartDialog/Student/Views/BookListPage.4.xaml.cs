using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Microsoft.Maui.Controls;

namespace Com.Ixnotec.SmartDialog.Student.Views;

[NavigationPagePresentation]
public partial class BookListPage : BasePage<BookListViewModel>
{
    


}
