using CommunityToolkit.Maui.Views;
using Com.Ixnotec.SmartDialog.Student.Controls;
using Com.Ixnotec.SmartDialog.Student.Utils;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Microsoft.Maui.Controls;

namespace Com.Ixnotec.SmartDialog.Student.Views;

using global::Com.Ixnotec.SmartDialog.Student.Services;
using global::Com.Ixnotec.SmartDialog.Student.Models;
using Base = BasePage<BookListViewModel>;
using FFImageLoading.Maui;

[NavigationPagePresentation]
public partial class BookListPage : BasePage<BookListViewModel>
{
    private DataTemplate CreateBookCategoryTemplate()
    {
        // The factory runs once per realized item, so every category gets its own label and tap
        // recognizer; sharing one instance across items would not work.
        return new DataTemplate(() =>
        {
            var label = new Label();
            // The page's own resources are checked first, then the application's; if neither
            // defines the style, the label keeps default styling.
            if (Resources.TryGetValue("CategoryLabelL2Style", out var style)
                || (Application.Current != null && Application.Current.Resources.TryGetValue("CategoryLabelL2Style", out style)))
            {
                label.Style = (Style)style;
            }
            label.SetBinding(Label.TextProperty, nameof(BookCategory.Label));

            var tap = new TapGestureRecognizer();
            // Source is the page because the item's binding context is the category, not the view
            // model.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewModel.SelectBookTypeCommand", source: this));
            // "." passes the whole category object as the command parameter.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            label.GestureRecognizers.Add(tap);

            return label;
        });
    }
}
