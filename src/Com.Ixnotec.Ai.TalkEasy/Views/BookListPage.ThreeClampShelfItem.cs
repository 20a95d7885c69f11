/*
 * Builds the visual for one shelf item: a cover image in a rounded border with three clamp shapes
 * laid over its left edge, plus a title label below it. The cover, title and completion state bind
 * to the item's binding context. The clamp geometry and the tap command bind to _page instead.
 * Items whose Completed is not True show a blurred cover at 0.3 opacity.
 */
namespace Com.Ixnotec.Ai.TalkEasy.Views;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Com.Ixnotec.Ai.TalkEasy.Controls;
using Com.Ixnotec.Ai.TalkEasy.Models;
using Com.Ixnotec.Ai.TalkEasy.Resources.Strings;
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.Utils;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;

/// <summary>
/// 书籍列表页面
/// </summary>
[NavigationPagePresentation]
public partial class BookListPage : BasePage<BookListViewModel>
{
    /// <summary>
    /// 加载数据时的数据模板
    /// </summary>
    private Grid LoadDataTemplate()
    {
        //封面
        BookCoverImage coverImage = new BookCoverImage()
        {
            Aspect = Microsoft.Maui.Aspect.AspectFill,
            Triggers = {
                new DataTrigger(typeof(BookCoverImage))
                {
                    // While Completed matches "False", the cover gets a blur radius of 12. When
                    // the trigger stops matching, the blur setter is reverted.
                    Binding = new Binding("Completed"),
                    Value = "False",
                    Setters =
                    {
                        new Setter(){ Property = BookCoverImage.BlurRadiusProperty, Value = 12f }
                    }
                }
            }
        };
        // The binding has no Source, so it reads CoverImageUrl from whatever item the returned
        // view is bound to.
        coverImage.SetBinding(Image.SourceProperty, new Binding()
        {
            Path = "CoverImageUrl"
        });

        // Opacity 0.3 is the default state, and the Completed trigger below raises it to 1.0. The
        // 15-wide half-opaque black strip and the 1.5-wide white line at x=15 come after the image
        // in the grid, so they draw on top of it.
        Border bookImageBorder = new Border()
        {
            StyleId = "BookImageBorder",
            Style = StyleManager.GetResource<Style>("_bookCoverBorderStyle"),
            Margin = new Thickness(8, 0),
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Start,
            Opacity = 0.3,
            StrokeShape = new RoundRectangle() { CornerRadius = new CornerRadius(8) },
            Triggers = {
                new DataTrigger(typeof(Border))
                {
                    Binding = new Binding("Completed"),
                    Value = "True",
                    Setters =
                    {
                        new Setter(){ Property = VisualElement.OpacityProperty, Value = 1.0 }
                    }
                }
            },
            Content = new Grid()
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = Colors.Transparent,
                Children =
                {
                    coverImage,
                    //左竖线
                    new BoxView()
                    {
                        HorizontalOptions=LayoutOptions.Start,
                        Opacity = 0.5,
                        WidthRequest = 15,
                        Color = StyleManager.GetResource<Color>("Black")
                    },
                    new BoxView()
                    {
                        HorizontalOptions=LayoutOptions.Start,
                        TranslationX = 15,
                        WidthRequest = 1.5,
                        Color = StyleManager.GetResource<Color>("White")
                    }
                }
            }
        };

        // The clamps are placed at the left edge of the cover grid. The top clamp is moved 15 down
        // and the bottom clamp 15 up, so with the centered middle clamp they stand inside the
        // cover's top and bottom edges.
        Path topClamp = new Path()
        {
            HorizontalOptions=LayoutOptions.Start,
            VerticalOptions=LayoutOptions.Start,
            Fill = StyleManager.GetResource<Color>("Gray300"),
            Stroke= StyleManager.GetResource<Color>("White"),
            StrokeThickness=3,
            TranslationY=15
        };
        // Source=_page makes this binding ignore the item context. All three clamps read the same
        // FristClamp geometry and differ only in placement.
        topClamp.SetBinding(Path.DataProperty, new Binding(){
                    Source=_page,
                    Path="FristClamp"
                });

        Path middleClamp = new Path()
        {
            HorizontalOptions=LayoutOptions.Start,
            VerticalOptions=LayoutOptions.Center,
            Fill = StyleManager.GetResource<Color>("Gray300"),
            Stroke= StyleManager.GetResource<Color>("White"),
            StrokeThickness=3
        };
        middleClamp.SetBinding(Path.DataProperty, new Binding(){
                    Source=_page,
                    Path="FristClamp"
                });

        Path bottomClamp = new Path()
        {
            HorizontalOptions=LayoutOptions.Start,
            VerticalOptions=LayoutOptions.End,
            Fill = StyleManager.GetResource<Color>("Gray300"),
            Stroke= StyleManager.GetResource<Color>("White"),
            StrokeThickness=3,
            TranslationY=-15
        };
        bottomClamp.SetBinding(Path.DataProperty, new Binding(){
                    Source=_page,
                    Path="FristClamp"
                });

        Label titleLabel = new Label()
        {
            Style = StyleManager.GetResource<Style>("BookShelfItemLabelStyle")
        };
        // Row 1 puts the title under the cover grid, which stays in the default row 0.
        Grid.SetRow(titleLabel, 1);
        titleLabel.SetBinding(Label.TextProperty, new Binding()
        {
            Path = "Title"
        });
        // Binding to the border's WidthRequest keeps the title as wide as the cover's requested
        // width, so text wraps or trims within it.
        titleLabel.SetBinding(VisualElement.WidthRequestProperty, new Binding()
        {
            Source=bookImageBorder,
            Path="WidthRequest"
        });

        TapGestureRecognizer tapGesture = new TapGestureRecognizer();
        // The command is read through _page, because the item context has no access to the page's
        // view model.
        tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding()
        {
            Source = _page,
            Path = "ViewModel.SelectBookCommand"
        });
        // Path "." passes the bound item itself, so SelectBookCommand receives the tapped book
        // object.
        tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding()
        {
            Path = "."
        });

        // Both rows size to content, with 3 units between cover and title. The tap gesture sits on
        // this outer grid, so taps on the cover or the title both trigger it.
        Grid grid = new Grid()
        {
            RowDefinitions = new RowDefinitionCollection()
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            },
            RowSpacing = 3,
            Style = StyleManager.GetResource<Style>("BookShelfItemStyle"),
            GestureRecognizers =
            {
                tapGesture
            },
            Children =
            {
                new Grid()
                {
                    // The border and the clamps share one cell and overlay in insertion order, so
                    // the clamps draw over the cover.
                    Style = StyleManager.GetResource<Style>("_bookCoverGridStyle"),
                    Children =
                    {
                        bookImageBorder,
                        topClamp,
                        middleClamp,
                        bottomClamp
                    }
                },
                titleLabel
            }
        };
        // The caller gets a new, unshared element tree on every call, since every control is
        // created inside this method.
        return grid;
    }
}
