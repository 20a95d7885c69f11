/*
 * Code-behind for a book list page that shows recent items in a searchable list and online items
 * in a grid, plus a detail overlay and a template selector keyed on category. On appearing, the
 * page binds both lists to the view model's RecentItems and OnlineItems, fetching recent items
 * first if RecentItems is still null. Typing in the toolbar rebinds the recent list and filters it
 * by title against the toolbar's current search key. The "load more" commands on both book lists
 * request the next online page while RecordContext reports that one exists.
 */
using Android.Webkit;
using Com.Ixnotec.SmartDialog.Student.Controls;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using CommunityToolkit.Maui.Behaviors;
using FFImageLoading.Maui;
using Syncfusion.Maui.DataSource;
using Syncfusion.Maui.ListView;
using System.Diagnostics;

namespace Com.Ixnotec.SmartDialog.Student.Views;

[NavigationPagePresentation]
public partial class BookListPage : BasePage<BookListViewModel>
{
    private int pageIndex = 1;
    private int pageSize = 100;

    public BookListPage()
    {
        InitializeComponent();

        variableRowsLayout.RowSpacing = 20;
        variableRowsLayout.ColumnSpacing = 20;
        // Half the column width is used as both the default and the minimum, so columns never
        // shrink below that size.
        variableRowsLayout.DefaultColumnWidth = (float)(columnWidth / 2.0);
        variableRowsLayout.MinimumColumnWidth = (float)(columnWidth / 2.0);
        variableRowsLayout.HorizontalOptions = LayoutOptions.Center;

		imgSearch.WidthRequest = (float)(columnWidth / 4.0);
        imgSearch.HeightRequest = (float)(columnWidth / 4.0);

        // Both list views share one handler, so either load-more tap fetches online books.
        OnlineListView.LoadTappedCommand = new AsyncCommand(OnScrollToEnd);
		OfflineListView.LoadTappedCommand = new AsyncCommand(OnScrollToEnd);
    }


    protected override void OnAppearing()
    {
        base.OnAppearing();

        // A null RecentItems marks the first visit; later visits rebind the existing collections
        // without fetching again.
        if (((BookListViewModel)BindingContext).RecentItems == null)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {


                // Binding waits for this fetch, so the lists get the filled collections.
                await ((BookListViewModel)BindingContext).GetRecent();


                // Clearing ItemsSource before reassigning it makes the list rebind even when the
                // same collection instance is set again.
                searchlistView.ItemsSource = null;
                searchlistView.ItemsSource = ((BookListViewModel)BindingContext).RecentItems;
                searchlistView.DataSource.Filter = FilterContent;

                subjectDataView.ItemsSource = null;
                subjectDataView.ItemsSource = ((BookListViewModel)BindingContext).OnlineItems;


			});
		}
        else
        {
            // While a search key is active, the recent list is left alone so the filtered results
            // stay on screen.
            if (string.IsNullOrEmpty(toolbarView.CurrentSearchKey))
            {
                searchlistView.ItemsSource = null;
                searchlistView.ItemsSource = ((BookListViewModel)BindingContext).RecentItems;
                searchlistView.DataSource.Filter = FilterContent;
                searchlistView.RefreshView();
            }

            subjectDataView.ItemsSource = null;
            subjectDataView.ItemsSource = ((BookListViewModel)BindingContext).OnlineItems;
            subjectDataView.RefreshView();

        }
    }

    private void CoverImageGrid_Tapped(object sender, TappedEventArgs e)
    {
    }

    private void BorderExtentionTapGesture_Tapped(object sender, TappedEventArgs e)
    {
        // The Border carries the course id in ItemNameProperty; the lookup assumes a matching
        // course exists in CourseInfoContainer.
        string courseId = (sender as Border)!.GetValue(ItemNameProperty).ToString();
        this.videoIntroductionImage.Source = CourseInfoContainer.Instance.Data.FirstOrDefault(x => x.CourseId == courseId)!.VideoIntroduction;
        

        this.detailView.IsVisible = true;
    }

    private void ImgClose_Tapped(object sender, TappedEventArgs e)
    {
        detailView.IsVisible = false;
        this.videoIntroductionImage.Content = null;
    }



    /// <summary>
    /// The loading indicator ends hidden whether or not a next page existed; errors from the fetch
    /// are only logged.
    /// </summary>
    private async Task OnScrollToEnd()
    {
        if (RecordContext.Instance.IsExistNextPage)
        {
            try
            {
				Loading.IsRunning = true;
				Loading.IsVisible = true;

				await ((BookListViewModel)this.BindingContext).GetBookList(BookShowType.Online);
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"BookListPage Update Failed :{ex}");
            }
            finally
            {
				Loading.IsRunning = false;
				Loading.IsVisible = false;
            }

            return;
        }

        Loading.IsRunning = false;
        Loading.IsVisible = false;
    }

    private void SearchToolbarView_TextChanged(object? sender, SearchToolbarView.TextChangedEventArgs e)
    {
        searchlistView.ItemsSource = null;
        searchlistView.ItemsSource = ((BookListViewModel)(this.BindingContext)).RecentItems;
        searchlistView.DataSource.Filter = FilterContent;
        searchlistView.RefreshView();

        // The search container is shown only when the text is non-empty, e.g. "a" shows it and ""
        // hides it.
        viewSearchContainer.IsVisible = null != e.Text && e.Text.Length > 0;
    }

    private bool FilterContent(object item)
    {
        if (null == item) return false;

        var recentItem = item as AIChatRecentItem;

        // Items that are not AIChatRecentItem are filtered out; the match is a substring test on
        // the title.
        return null != recentItem && recentItem.Title.Contains(toolbarView.CurrentSearchKey);
    }
}


public class BookListDataTemplateSelector : DataTemplateSelector

{
    public DataTemplate? DefaultTemplate { get; set; }


    public DataTemplate? ZiYanTemplate { get; set; }


    public DataTemplate? XinGaiNianTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        // Items of any other type keep category 0 and get DefaultTemplate.
        var categoryId = 0;
        if (item is BookInfo book)
        {
            categoryId = book.CategoryId;
        }
        else if (item is AIChatRecentItem aIChatRecentItem)
        {
            categoryId = aIChatRecentItem.CategoryId;
        }

        switch (categoryId)
        {
           
            // Category 11 selects ZiYanTemplate, category 21 XinGaiNianTemplate, anything else
            // DefaultTemplate.
            case 11:
                return ZiYanTemplate;
            case 21:
                return XinGaiNianTemplate;
 
            default:
                return DefaultTemplate;
        }
    }
}
