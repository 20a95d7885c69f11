using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.ViewModels;

namespace Com.Ixnotec.SmartDialog.Student.Views;

[NavigationPagePresentation]
public partial class BookListPage : BasePage<BookListViewModel>
{
	public BookListPage()
	{
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Rebinding on every appearance refreshes the groups and tip each time the page is shown.
        ViewModel.BindGroupedBookList();
        ViewModel.SetTip();
        ViewModel.LoadingDataCommand.Execute(null);
    }
    List<ExpandCollapseListItem>? list = null;
    private void groupListView_ItemTapped(object sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
    {

        if(e.Item is Models.BookInfo)
        {
            if (list == null)
            {
                // Cached on first tap, so a later ItemsSource change is not picked up here.
                list = groupListView.ItemsSource as List<ExpandCollapseListItem>;
            }
            // Select runs only because ToList forces it; the result is unused. The assignment
            // inside sets the tapped book's group expanded and collapses every other group.
            var temp = list.Select(x => x == e.Group ? x.IsExpanded = true : x.IsExpanded = false).ToList();

            // Clearing ItemsSource before reassigning the same list makes the list view rebind and
            // redraw the new expand states.
            groupListView.ItemsSource = null;

            groupListView.ItemsSource = list;
        }
    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        ViewModel.GoMagCommand.Execute(null);
    }

    private void Btn_vip_Clicked(object sender, EventArgs e)
    {
        ViewModel.ShowVipCommand.Execute(ViewModel);
    }
}
