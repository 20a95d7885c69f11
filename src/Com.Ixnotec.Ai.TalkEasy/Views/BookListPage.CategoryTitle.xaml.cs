/*
 * Sets the page title each time the page appears, based on the list type string held by the
 * binding context.
 */
using Com.Ixnotec.Ai.TalkEasy.Models;
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using CommunityToolkit.Maui.Views;

namespace Com.Ixnotec.Ai.TalkEasy.Views;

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
        // If the string does not parse to a BookCategoryType, or parses to a member not handled
        // below, the title keeps its previous value.
        if (Enum.TryParse(BindingContext.BookListType, out BookCategoryType category_type))
        {
            switch (category_type)
            {
                case BookCategoryType.CategorySelect:
                    {
                        Title = "分类选择";
                        break;
                    }
                case BookCategoryType.Read:
                    {
                        // The title puts the current category's label before a fixed suffix, so it
                        // relies on CurrentCategory being set by the time the page appears.
                        Title =$"{ViewModel.CurrentCategory.Label} 阅读";
                        break;
                    }
            }
        }
    }
}
