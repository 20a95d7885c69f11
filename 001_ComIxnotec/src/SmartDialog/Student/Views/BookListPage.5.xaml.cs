using System.Collections.Generic;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using FFImageLoading.Maui;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;

namespace Com.Ixnotec.SmartDialog.Student.Views;
[NavigationPagePresentation]
public partial class BookListPage : BasePage<BookListViewModel>
{
    private DataTemplate CreateBookItemTemplate()
    {
        // The factory runs once per realized tile, so every tile gets its own controls, gesture
        // and trigger.
        return new DataTemplate(() =>
        {
            var itemGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto)),
                RowSpacing = 3d,
                Style = FindStyle("BookShelfItemStyle")
            };

            var tapGesture = new TapGestureRecognizer();
            // The command binds to the page rather than the item, because inside the template the
            // binding context is the book; the parameter binding below passes that book.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewModel.SelectBookCommand", source: this));
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            itemGrid.GestureRecognizers.Add(tapGesture);

            var coverGrid = new Grid
            {
                Style = FindStyle("_bookCoverGridStyle")
            };

            var bookImageBorder = new Border
            {
                StyleId = "BookImageBorder",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Style = FindStyle("_bookCoverBorderStyle"),
                StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(0d, 10d, 0d, 10d) }
            };

            var coverImage = new CachedImage
            {
                Aspect = Aspect.AspectFill,
                ErrorPlaceholder = (ImageSource)new FFImageLoading.Maui.ImageSourceConverter().ConvertFromInvariantString("book_default.jpg"),
                FadeAnimationForCachedImages = false
            };
            coverImage.SetBinding(CachedImage.SourceProperty, new Binding(nameof(BookInfo.CoverImageUrl)));

            // Value is the string "False", relying on the trigger's conversion when comparing with
            // the bound Completed value; only unfinished books get the fade and grayscale.
            var unfinishedTrigger = new DataTrigger(typeof(CachedImage))
            {
                Binding = new Binding("Completed"),
                Value = "False"
            };
            // Both setters are reverted when Completed stops matching, so a book that becomes
            // finished regains full opacity and colour.
            unfinishedTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.8 });
            unfinishedTrigger.Setters.Add(new Setter
            {
                Property = CachedImage.TransformationsProperty,
                Value = new List<ITransformation> { new GrayscaleTransformation() }
            });
            coverImage.Triggers.Add(unfinishedTrigger);

            bookImageBorder.Content = coverImage;
            coverGrid.Children.Add(bookImageBorder);

            var reelImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Start,
                Source = ImageSource.FromFile("reel.png")
            };
            // The reel height follows the page's BookImageHeight, keeping it level with the cover.
            reelImage.SetBinding(VisualElement.HeightRequestProperty, new Binding("BookImageHeight", source: this));
            coverGrid.Children.Add(reelImage);

            itemGrid.Children.Add(coverGrid);

            var titleLabel = new Label
            {
                Style = FindStyle("BookShelfItemLabelStyle")
            };
            Grid.SetRow(titleLabel, 1);
            titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(BookInfo.Title)));
            // The title width follows the cover border's WidthRequest, so long titles wrap to the
            // cover width instead of widening the tile.
            titleLabel.SetBinding(VisualElement.WidthRequestProperty, new Binding(nameof(VisualElement.WidthRequest), source: bookImageBorder));
            itemGrid.Children.Add(titleLabel);

            return itemGrid;
        });
    }

    /// <summary>
    /// Page resources win over application resources; a missing key or a non-Style value yields
    /// null, leaving the element unstyled.
    /// </summary>
    private Style FindStyle(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value as Style;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value as Style;
        return null;
    }
}
