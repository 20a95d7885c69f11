/*
 * Builds, in code, one book-shelf item: a bordered cover image with a clamp shape and a level
 * badge stacked on top, and the title in a second row, all inside a tappable grid. Bindings
 * without a source read from the item's binding context, while those with source set to the page
 * read page properties or the page's view model. Resources are found on the page first, then on
 * the application, and colors are turned into brushes where a brush is needed.
 */
using Com.Ixnotec.Ai.TalkEasy.Controls;
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using Path = Microsoft.Maui.Controls.Shapes.Path;

namespace Com.Ixnotec.Ai.TalkEasy.Views;


[NavigationPagePresentation]
public partial class BookListPage : BasePage<BookListViewModel>
{
    private Grid CreateBookShelfItem()
    {
        var bookImageBorder = new Border
        {
            StyleId = "BookImageBorder",
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Start,
        };
        // The shape comes from the page's FristShape property rather than from the item, so every
        // item uses the same page value.
        bookImageBorder.SetBinding(Border.StrokeShapeProperty, new Binding("FristShape", source: this));
        bookImageBorder.Style = (Style)FindResource("_bookCoverBorderStyle");
        // Items start faded at 0.3; the trigger below raises opacity to 1 only while the item's
        // Completed value matches "True".
        bookImageBorder.Opacity = 0.3;

        var completedTrigger = new DataTrigger(typeof(Border))
        {
            Binding = new Binding("Completed"),
            Value = "True"
        };
        completedTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 1d });
        bookImageBorder.Triggers.Add(completedTrigger);

        var coverImage = new BookCoverImage { Aspect = Aspect.AspectFill };
        coverImage.SetBinding(Image.SourceProperty, new Binding("CoverImageUrl"));

        // The opposite case blurs the cover instead, so items that are not completed are both
        // faded and blurred.
        var notCompletedTrigger = new DataTrigger(typeof(BookCoverImage))
        {
            Binding = new Binding("Completed"),
            Value = "False"
        };
        notCompletedTrigger.Setters.Add(new Setter { Property = BookCoverImage.BlurRadiusProperty, Value = 12f });
        coverImage.Triggers.Add(notCompletedTrigger);

        bookImageBorder.Content = coverImage;

        var clampPath = new Path();
        clampPath.SetBinding(Path.DataProperty, new Binding("FristClamp", source: this));
        clampPath.Fill = AsBrush(FindResource("Gray300"));
        clampPath.HorizontalOptions = LayoutOptions.Start;
        clampPath.VerticalOptions = LayoutOptions.Start;
        clampPath.Rotation = 40d;
        clampPath.Stroke = AsBrush(FindResource("White"));
        clampPath.StrokeThickness = 3d;

        var levelBackground = new BoxView
        {
            CornerRadius = new CornerRadius(14d),
            Opacity = 0.5,
            Color = (Color)FindResource("Black")
        };

        // Tablets get 15-point text and other devices 13, sized to fit the fixed 28 by 28 badge
        // below.
        var levelLabel = new Label
        {
            FontSize = DeviceInfo.Idiom == DeviceIdiom.Tablet ? 15d : 13d,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
        };
        // A Level of 3 is shown as "L3".
        levelLabel.SetBinding(Label.TextProperty, new Binding("Level", stringFormat: "L{0}"));
        levelLabel.TextColor = (Color)FindResource("White");

        var levelGrid = new Grid
        {
            Padding = new Thickness(0d),
            HeightRequest = 28d,
            WidthRequest = 28d,
            Margin = new Thickness(-3d, 0d, 0d, -2d),
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.End,
        };
        levelGrid.Children.Add(levelBackground);
        levelGrid.Children.Add(levelLabel);

        var coverGrid = new Grid
        {
            Style = (Style)FindResource("_bookCoverGridStyle")
        };
        // Insertion order sets the stacking: the border is at the bottom, the clamp sits over it
        // and the badge is on top.
        coverGrid.Children.Add(bookImageBorder);
        coverGrid.Children.Add(clampPath);
        coverGrid.Children.Add(levelGrid);

        var titleLabel = new Label
        {
            Style = (Style)FindResource("BookShelfItemLabelStyle")
        };
        Grid.SetRow(titleLabel, 1);
        titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
        // The title takes the border's requested width, so its text stays as wide as the cover.
        titleLabel.SetBinding(VisualElement.WidthRequestProperty, new Binding("WidthRequest", source: bookImageBorder));

        var itemGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            },
            RowSpacing = 3d,
            Style = (Style)FindResource("BookShelfItemStyle")
        };

        var tapGesture = new TapGestureRecognizer();
        tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewModel.SelectBookCommand", source: this));
        // The "." path passes the item's own binding context, the book, to the page view model's
        // SelectBookCommand.
        tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        itemGrid.GestureRecognizers.Add(tapGesture);

        itemGrid.Children.Add(coverGrid);
        itemGrid.Children.Add(titleLabel);
        return itemGrid;
    }

    /// <summary>
    /// Page resources win over application resources with the same key; if Application.Current is
    /// null the result is null.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }
        return Application.Current?.Resources[key];
    }

    private static Brush AsBrush(object value)
    {
        // A Color becomes a new SolidColorBrush; any other value is cast to Brush, so a value that
        // is neither makes the cast throw.
        return value is Color color ? new SolidColorBrush(color) : (Brush)value;
    }
}
