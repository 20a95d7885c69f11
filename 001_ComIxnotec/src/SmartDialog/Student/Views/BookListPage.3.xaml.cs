using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using FFImageLoading.Maui;
using FFImageLoading.Transformations;
using FFImageLoading.Work;

namespace Com.Ixnotec.SmartDialog.Student.Views;

[NavigationPagePresentation]
public partial class BookListPage : BasePage<BookListViewModel>
{
    object LoadDataTemplate()
    {
        var bookImage = new CachedImage
        {
            Aspect = Aspect.AspectFill,
            ErrorPlaceholder = "book_default.jpg",
            FadeAnimationForCachedImages = false,
            Triggers =
            {
                new DataTrigger(typeof(CachedImage))
                {
                    // While the bound Completed value matches "False", the cover is greyscaled and
                    // dimmed to 0.8 opacity; once the book is completed the setters drop away and
                    // the full-colour cover shows.
                    Binding = new Binding("Completed"),
                    Value = "False",
                    Setters =
                    {
                        new Setter { Property = VisualElement.OpacityProperty, Value = 0.8 },
                        new Setter { Property = CachedImage.TransformationsProperty, Value = new List<ITransformation> { new GrayscaleTransformation() } }
                    }
                }
            }
        };
        bookImage.SetBinding(CachedImage.SourceProperty, new Binding("CoverImageUrl"));

        var bookImageBorder = new Border
        {
            StyleId = "BookImageBorder",
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Start,
            Style = (Style)FindResource("_bookCoverBorderStyle"),
            Content = bookImage
        };
        // The border shape comes from the page, so every tile shares the same shape.
        bookImageBorder.SetBinding(Border.StrokeShapeProperty, new Binding("FristShape", source: _page));

        var clampPath = new Microsoft.Maui.Controls.Shapes.Path
        {
            Fill = (Color)FindResource("Gray300"),
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Start,
            Rotation = 40,
            Stroke = (Color)FindResource("White"),
            StrokeThickness = 3
        };
        // The clamp geometry comes from the page, so every tile shares it.
        clampPath.SetBinding(Microsoft.Maui.Controls.Shapes.Path.DataProperty, new Binding("FristClamp", source: _page));

        var levelLabel = new Label
        {
            FontSize = DeviceInfo.Idiom == DeviceIdiom.Tablet ? 15 : 13,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            TextColor = (Color)FindResource("White")
        };
        levelLabel.SetBinding(Label.TextProperty, new Binding("Level", stringFormat: "L{0}"));

        var coverGrid = new Grid
        {
            Style = (Style)FindResource("_bookCoverGridStyle"),
            Children =
            {
                bookImageBorder,
                clampPath,
                new Grid
                {
                    Padding = new Thickness(0),
                    HeightRequest = 28,
                    WidthRequest = 28,
                    Margin = new Thickness(-3, 0, 0, -2),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.End,
                    Children =
                    {
                        new BoxView
                        {
                            // A radius of 14 is half the 28-unit badge size, which turns the box
                            // into a circle behind the level text.
                            CornerRadius = 14,
                            Opacity = 0.5,
                            Color = (Color)FindResource("Black")
                        },
                        levelLabel
                    }
                }
            }
        };

        var titleLabel = new Label
        {
            Style = (Style)FindResource("BookShelfItemLabelStyle")
        };
        // Row 1 places the title under the cover grid in row 0.
        Grid.SetRow(titleLabel, 1);
        titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
        // The title takes the cover border's WidthRequest, so its text wraps within the cover's
        // width instead of widening the tile.
        titleLabel.SetBinding(VisualElement.WidthRequestProperty, new Binding("WidthRequest", source: bookImageBorder));

        var itemGrid = new Grid
        {
            RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = GridLength.Auto } },
            RowSpacing = 3,
            Style = (Style)FindResource("BookShelfItemStyle"),
            Children = { coverGrid, titleLabel }
        };

        var tapGesture = new TapGestureRecognizer();
        // The item's binding context is the book, not the page, so the command binding takes _page
        // as its source to reach the view model.
        tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewModel.SelectBookCommand", source: _page));
        // "." passes the tile's own binding context, the book, as the command parameter.
        tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        itemGrid.GestureRecognizers.Add(tapGesture);

        return itemGrid;
    }

    /// <summary>
    /// Page resources come first and application resources second. Null is returned when neither
    /// holds the key.
    /// </summary>
    object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        Application.Current.Resources.TryGetValue(key, out value);
        return value;
    }
}
