using Microsoft.Maui.Controls;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.ViewModels;

namespace Com.Ixnotec.SmartDialog.Student.Views;

/// <summary>
/// 单词表列表页
/// </summary>
[NavigationPagePresentation]
public partial class BookListPage : BasePage<BookListViewModel>
{
    /// <summary>
    /// Xaml标签模版加载事件（标签集合）
    /// </summary>
    /// <returns></returns>
    public object LoadDataTemplate()
    {
        // The style is looked up in Resources, so BookTagLabelStyle must be defined there or the
        // cast fails.
        var label = new Label
        {
            Style = (Style)Resources["BookTagLabelStyle"],
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
        };
        // "." binds the text to the whole item, so each item is shown as its own text.
        label.SetBinding(Label.TextProperty, ".");

        return new Grid()
        {
            Style = (Style)(Resources["BookTagListSelectionItemStyle"]),
            HeightRequest = 35,
            Margin = new Thickness(0, 0, 0, 0.3),
            Children =
            {
                label
            }
        };
    }

    /// <summary>
    /// Xaml标签模版加载事件（标题）
    /// </summary>
    /// <returns></returns>
    public object LoadTagImageTemplate()
    {
        var tapGestureRecognizer = new TapGestureRecognizer();
        // The binding source is _page rather than the item, because the item's binding context is
        // the tag itself; the command is reached through ViewModel.
        tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewModel.SelectUserBookTypeCommand", source: _page));
        // "." passes the tapped tag item as the command parameter.
        tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

        var image = new Microsoft.Maui.Controls.Image()
        {
            Aspect = Microsoft.Maui.Aspect.AspectFit,
            HeightRequest = 40,
            WidthRequest = 80,
            GestureRecognizers =
            {
                tapGestureRecognizer,
            },
        };
        // Each item's Label value becomes a file name, e.g. a Label of "word" loads
        // "word_text.png"; the image only appears if a file with that name exists.
        image.SetBinding(Microsoft.Maui.Controls.Image.SourceProperty, new Binding("Label", stringFormat: "{0}_text.png"));

        return image;
    }
}
