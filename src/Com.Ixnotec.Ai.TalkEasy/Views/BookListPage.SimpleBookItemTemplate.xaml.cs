/*
 * Builds the row template for the book list, where each row stacks a book's cover above its title
 * and a tap passes that book to the page's selection command.
 */
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using Com.Ixnotec.Ai.TalkEasy.Models;
using Microsoft.Maui.Controls;
namespace Com.Ixnotec.Ai.TalkEasy.Views;
[NavigationPagePresentation]
public partial class BookListPage : BasePage<BookListViewModel>
{
    private DataTemplate CreateBookItemTemplate()
    {
        // The factory runs for each row created, so every row gets its own controls and
        // recognizer.
        return new DataTemplate(() =>
        {
            var cover = new Image();
            cover.SetBinding(Image.SourceProperty, nameof(BookInfo.CoverImageUrl));

            var title = new Label();
            title.SetBinding(Label.TextProperty, nameof(BookInfo.Title));

            var tap = new TapGestureRecognizer();
            // The row's context is the book, so the command comes from the page's ViewModel.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewModel.SelectBookCommand", source: this));
            // The "." path passes the whole book item as the parameter.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

            var layout = new VerticalStackLayout
            {
                Children = { cover, title }
            };
            // Attached to the layout, so a tap on the cover or the title fires the command.
            layout.GestureRecognizers.Add(tap);
            return layout;
        });
    }
}
