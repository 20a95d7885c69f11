using System.Collections.Generic;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Com.Ixnotec.SmartDialog.Student.Models;
using FFImageLoading.Maui;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Path = Microsoft.Maui.Controls.Shapes.Path;

namespace Com.Ixnotec.SmartDialog.Student.Views
{
    public partial class BookListPage : BasePage<BookListViewModel>
    {
        private sealed partial class BookShelfItemTemplate
        {
            internal object LoadDataTemplate()
            {
                // The item's binding context is the book, so the page is looked up by name to
                // reach its view model for the tap command.
                var page = FindByName("_page");

                var itemGrid = new Grid
                {
                    RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto) },
                    RowSpacing = 3,
                    Style = FindStyle("BookShelfItemStyle")
                };

                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewModel.SelectBookCommand", source: page));
                // "." passes the book itself as the command parameter, so the command receives the
                // tapped book.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                itemGrid.GestureRecognizers.Add(tapGesture);

                var coverGrid = new Grid { Style = FindStyle("_bookCoverGridStyle") };

                var bookImageBorder = new Border
                {
                    Margin = new Thickness(8, 0),
                    Style = FindStyle("_bookCoverBorderStyle"),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(8) }
                };

                // Each tile gets its own name scope, so registering "BookImageBorder" in every
                // tile of the shelf does not collide with the other tiles.
                var nameScope = new NameScope();
                NameScope.SetNameScope(itemGrid, nameScope);
                nameScope.RegisterName("BookImageBorder", bookImageBorder);
                if (bookImageBorder.StyleId == null)
                {
                    bookImageBorder.StyleId = "BookImageBorder";
                }

                var imageGrid = new Grid
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    BackgroundColor = Colors.Transparent
                };

                var coverImage = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    ErrorPlaceholder = (ImageSource)new FFImageLoading.Maui.ImageSourceConverter().ConvertFromInvariantString("book_default.jpg"),
                    FadeAnimationForCachedImages = false
                };
                coverImage.SetBinding(CachedImage.SourceProperty, "CoverImageUrl");

                // The grey, faded look applies only while Completed is false. When the value
                // changes, the trigger's setters revert to the image's own values.
                var notCompletedTrigger = new DataTrigger(typeof(CachedImage))
                {
                    Binding = new Binding("Completed"),
                    Value = false
                };
                notCompletedTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.8 });
                notCompletedTrigger.Setters.Add(new Setter
                {
                    Property = CachedImage.TransformationsProperty,
                    Value = new List<ITransformation> { new GrayscaleTransformation() }
                });
                coverImage.Triggers.Add(notCompletedTrigger);
                imageGrid.Children.Add(coverImage);

                imageGrid.Children.Add(new BoxView
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Opacity = 0.5,
                    WidthRequest = 15,
                    Color = FindColor("Black")
                });

                // This sits at x = 15, the right edge of the 15-wide dark stripe, drawing a thin
                // light line that marks the spine.
                imageGrid.Children.Add(new BoxView
                {
                    HorizontalOptions = LayoutOptions.Start,
                    TranslationX = 15,
                    WidthRequest = 1.5,
                    Color = FindColor("White")
                });

                bookImageBorder.Content = imageGrid;
                coverGrid.Children.Add(bookImageBorder);

                // The three clamps are aligned start, center and end. They are shifted by +15, 0
                // and -15 so the outer two sit 15 units inside the cover's top and bottom edges.
                coverGrid.Children.Add(CreateClampPath(page, LayoutOptions.Start, 15));
                coverGrid.Children.Add(CreateClampPath(page, LayoutOptions.Center, 0));
                coverGrid.Children.Add(CreateClampPath(page, LayoutOptions.End, -15));

                itemGrid.Children.Add(coverGrid);

                var titleLabel = new Label { Style = FindStyle("BookShelfItemLabelStyle") };
                Grid.SetRow(titleLabel, 1);
                titleLabel.SetBinding(Label.TextProperty, "Title");
                // The title takes the border's requested width so it wraps under the cover. If
                // nothing sets that WidthRequest, the label gets -1 as well and sizes itself.
                titleLabel.SetBinding(VisualElement.WidthRequestProperty, new Binding("WidthRequest", source: bookImageBorder));
                itemGrid.Children.Add(titleLabel);

                return itemGrid;
            }

            private Path CreateClampPath(object page, LayoutOptions verticalOptions, double translationY)
            {
                var path = new Path
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = verticalOptions,
                    Fill = FindBrush("Gray300"),
                    Stroke = FindBrush("White"),
                    StrokeThickness = 3,
                    TranslationY = translationY
                };
                // All clamps share one geometry taken from the page. The binding path is used
                // exactly as the page names its property.
                path.SetBinding(Path.DataProperty, new Binding("FristClamp", source: page));
                return path;
            }

            private object FindByName(string name)
            {
                // The first parent value whose name scope knows the name wins, so the order of
                // parentValues decides between duplicates. Returns null when none match.
                foreach (var value in parentValues)
                {
                    if (value is BindableObject bindable && NameScope.GetNameScope(bindable)?.FindByName(name) is object found)
                    {
                        return found;
                    }
                }
                return null;
            }

            private object FindResource(string key)
            {
                foreach (var value in parentValues)
                {
                    // Nearer resources take precedence over application-level ones in the same
                    // way.
                    if (value is VisualElement element && element.Resources.TryGetValue(key, out var resource))
                    {
                        return resource;
                    }
                }
                // Falls back to application resources. A missing key yields null, and
                // FindStyle/FindColor also yield null when the resource has another type.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appResource))
                {
                    return appResource;
                }
                return null;
            }

            private Style FindStyle(string key) => FindResource(key) as Style;

            private Color FindColor(string key) => FindResource(key) as Color;

            /// <summary>
            /// Resources may be defined as plain colors, which are wrapped in a SolidColorBrush.
            /// Any other type gives null, leaving the shape unfilled or unstroked.
            /// </summary>
            private Brush FindBrush(string key)
            {
                switch (FindResource(key))
                {
                    case Brush brush:
                        return brush;
                    case Color color:
                        return new SolidColorBrush(color);
                    default:
                        return null;
                }
            }
        }
    }
}
