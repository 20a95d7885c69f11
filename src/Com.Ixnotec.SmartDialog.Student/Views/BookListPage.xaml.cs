/*
 * Builds the book list page's item templates in code and routes taps on list items to commands on
 * the page's view model. The constructor installs templates for the category labels, the user book
 * type images and the group headers. It also installs a selector that chooses one of three book
 * cover layouts for each item. Every template binds a tap gesture to a view-model command reached
 * through the page and passes the tapped item as the parameter. Tapping a book row or an
 * expand/collapse row opens only the tapped group and pushes the group list into the list view
 * again. The nested BookShelfItemTemplate builds one cover layout by resolving resources and the
 * "_page" element from the page passed to it, falling back to application resources.
 */
using System.Collections.Generic;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using CommunityToolkit.Maui.Views;
using FFImageLoading.Maui;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;
using Path = Microsoft.Maui.Controls.Shapes.Path;

namespace Com.Ixnotec.SmartDialog.Student.Views;

/// <summary>
/// 单词表列表页
/// </summary>
[NavigationPagePresentation]
public partial class BookListPage : BasePage<BookListViewModel>
{
	public BookListPage()
	{
        // Runs first because it creates the named elements (categoryLayout, userBookTypeLayout,
        // groupListView) and loads the page resources; the template assignments below would
        // otherwise touch null fields.
        InitializeComponent();
        // 模版: 分类、用户书籍类型、分组标题, 书籍封面按分类选择
        BindableLayout.SetItemTemplate(categoryLayout, CreateBookCategoryTemplate());
        BindableLayout.SetItemTemplate(userBookTypeLayout, new DataTemplate(LoadTagImageTemplate));
        groupListView.GroupHeaderTemplate = new DataTemplate(LoadGroupHeaderTemplate);
        // The selector picks a template for each item. The XinGaiNian lambda creates a new
        // BookShelfItemTemplate every time an item is realised and passes this page, so it can
        // resolve resources and the "_page" element.
        groupListView.ItemTemplate = new BookListDataTemplateSelector
        {
            DefaultTemplate = new DataTemplate(LoadBookCoverTemplate),
            ZiYanTemplate = CreateBookItemTemplate(),
            XinGaiNianTemplate = new DataTemplate(() => new BookShelfItemTemplate(this).LoadDataTemplate()),
        };
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Runs on every appearance, not once, so coming back to the page binds the groups again,
        // refreshes the tip and reloads data, in that order.
        ViewModel.BindGroupedBookList();
        ViewModel.SetTip();
        ViewModel.LoadingDataCommand.Execute(null);
    }
    /// <summary>
    /// Holds the group collection last pushed into groupListView. It is compared by reference with
    /// the view model's current collection, so a newly bound collection replaces the cached one.
    /// </summary>
    List<ExpandCollapseListItem>? list = null;
    private void groupListView_ItemTapped(object sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
    {

        // Only book rows and expand/collapse rows change which group is open; taps on any other
        // item leave the groups as they are.
        if(e.Item is Models.BookInfo || e.Item is ExpandCollapseListItem)
        {
            if (list != ViewModel.GroupedBookList)
            {
                // Cached until the view model binds new groups.
                list = ViewModel.GroupedBookList;
            }
            // The lambda sets flags as a side effect, and only ToList makes the lazy Select run.
            // Each group's IsExpanded becomes true only when it is e.Group, so at most one group
            // stays open. With three groups and the second tapped, the flags end as false, true,
            // false. The list of results in temp is not used.
            var temp = list.Select(x => x == e.Group ? x.IsExpanded = true : x.IsExpanded = false).ToList();

            // Reassigning the same reference alone raises no property change, because a bindable
            // property ignores an equal value. Clearing the source first forces the list view to
            // rebuild its groups with the new flags.
            groupListView.ItemsSource = null;

            groupListView.ItemsSource = list;
        }
    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        // Handler for a tap gesture declared in the markup; runs GoMagCommand with no parameter.
        ViewModel.GoMagCommand.Execute(null);
    }

    private void Btn_vip_Clicked(object sender, EventArgs e)
    {
        // Passes the view model itself as the command parameter.
        ViewModel.ShowVipCommand.Execute(ViewModel);
    }

    /// <summary>
    /// 打开搜索弹窗
    /// </summary>
    private void Search_Tapped(object sender, TappedEventArgs e)
    {
        // The popup gets the view model as a constructor argument and as its BindingContext, so
        // its bindings and its code act on the same state as the page.
        this.ShowPopup(new SearchBooksPopup(ViewModel) { BindingContext = ViewModel });
    }

    /// <summary>
    /// Xaml标签模版加载事件（标签集合）
    /// </summary>
    /// <returns></returns>
    public object LoadGroupHeaderTemplate()
    {
        var label = new Label
        {
            Style = (Style)Resources["BookTagLabelStyle"],
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
        };
        // The "." path binds to the header's whole binding context, so the group key itself is
        // shown as text.
        label.SetBinding(Label.TextProperty, ".");

        // Each header is 35 high, and the 0.3 bottom margin leaves a hairline gap between
        // consecutive headers.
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
        // The item's binding context is the item, so the command comes from ViewModel on _page,
        // while the parameter "." passes the tapped item.
        tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewModel.SelectUserBookTypeCommand", source: _page));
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
        // The image file name comes from the item's Label property: a Label of "abc" loads
        // "abc_text.png".
        image.SetBinding(Microsoft.Maui.Controls.Image.SourceProperty, new Binding("Label", stringFormat: "{0}_text.png"));

        return image;
    }

    private DataTemplate CreateBookCategoryTemplate()
    {
        return new DataTemplate(() =>
        {
            var label = new Label();
            // Looks up the style in page resources first, then in application resources; if
            // neither has it, the label keeps its default style.
            if (Resources.TryGetValue("CategoryLabelL2Style", out var style)
                || (Application.Current != null && Application.Current.Resources.TryGetValue("CategoryLabelL2Style", out style)))
            {
                label.Style = (Style)style;
            }
            label.SetBinding(Label.TextProperty, nameof(BookCategory.Label));

            var tap = new TapGestureRecognizer();
            // Source is this page; the parameter "." hands the tapped category to
            // SelectBookTypeCommand.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewModel.SelectBookTypeCommand", source: this));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            label.GestureRecognizers.Add(tap);

            return label;
        });
    }

    object LoadBookCoverTemplate()
    {
        // While the item's Completed binding matches "False", the trigger dims the cover to 0.8
        // opacity and renders it in grayscale.
        var bookImage = new CachedImage
        {
            Aspect = Aspect.AspectFill,
            ErrorPlaceholder = "book_default.jpg",
            FadeAnimationForCachedImages = false,
            Triggers =
            {
                new DataTrigger(typeof(CachedImage))
                {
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
        // The cover outline comes from FristShape and the clamp geometry from FristClamp, both on
        // _page. Every item therefore shares the page's values, and they follow changes to those
        // properties.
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
        clampPath.SetBinding(Microsoft.Maui.Controls.Shapes.Path.DataProperty, new Binding("FristClamp", source: _page));

        var levelLabel = new Label
        {
            FontSize = DeviceInfo.Idiom == DeviceIdiom.Tablet ? 15 : 13,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            TextColor = (Color)FindResource("White")
        };
        // Shows the level with an L prefix: Level 3 becomes "L3".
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
                            // A corner radius of 14 on the 28×28 grid makes a circular
                            // half-transparent badge behind the level text. The negative margin
                            // pushes the badge 3 left and 2 down past the cover edge.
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
        Grid.SetRow(titleLabel, 1);
        titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
        // The title width follows the border's WidthRequest, so each title is no wider than its
        // cover.
        titleLabel.SetBinding(VisualElement.WidthRequestProperty, new Binding("WidthRequest", source: bookImageBorder));

        // Two auto-sized rows hold the cover in row 0 and the title in row 1.
        var itemGrid = new Grid
        {
            RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = GridLength.Auto } },
            RowSpacing = 3,
            Style = (Style)FindResource("BookShelfItemStyle"),
            Children = { coverGrid, titleLabel }
        };

        var tapGesture = new TapGestureRecognizer();
        tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewModel.SelectBookCommand", source: _page));
        tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        itemGrid.GestureRecognizers.Add(tapGesture);

        return itemGrid;
    }

    /// <summary>
    /// Checks page resources, then application resources; returns null when neither holds the key,
    /// because TryGetValue leaves the out value at its default.
    /// </summary>
    object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        Application.Current.Resources.TryGetValue(key, out value);
        return value;
    }

    /// <summary>
    /// Built for ZiYan items: a cover with fixed rounded right corners and a reel image laid over
    /// its left side.
    /// </summary>
    private DataTemplate CreateBookItemTemplate()
    {
        return new DataTemplate(() =>
        {
            var itemGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto)),
                RowSpacing = 3d,
                Style = FindStyle("BookShelfItemStyle")
            };

            var tapGesture = new TapGestureRecognizer();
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

            var unfinishedTrigger = new DataTrigger(typeof(CachedImage))
            {
                Binding = new Binding("Completed"),
                Value = "False"
            };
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
            // The reel's height follows BookImageHeight on this page. It is added after the
            // border, so it draws on top of the cover's left edge.
            reelImage.SetBinding(VisualElement.HeightRequestProperty, new Binding("BookImageHeight", source: this));
            coverGrid.Children.Add(reelImage);

            itemGrid.Children.Add(coverGrid);

            var titleLabel = new Label
            {
                Style = FindStyle("BookShelfItemLabelStyle")
            };
            Grid.SetRow(titleLabel, 1);
            titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(BookInfo.Title)));
            titleLabel.SetBinding(VisualElement.WidthRequestProperty, new Binding(nameof(VisualElement.WidthRequest), source: bookImageBorder));
            itemGrid.Children.Add(titleLabel);

            return itemGrid;
        });
    }

    /// <summary>
    /// Returns null when the key is missing or the resource is not a Style.
    /// </summary>
    private Style FindStyle(string key) => FindResource(key) as Style;

    private sealed partial class BookShelfItemTemplate
    {
        // The elements the template lives in, nearest first (the page).
        private readonly object[] parentValues;

        /// <summary>
        /// Callers pass the elements to search, nearest first; the list view selector passes only
        /// the page.
        /// </summary>
        public BookShelfItemTemplate(params object[] parentValues) => this.parentValues = parentValues;

        internal object LoadDataTemplate()
        {
            // Resolves "_page" through the name scopes of the given parents. It is null when none
            // of them holds that name, and it then serves as the source for the command and clamp
            // bindings.
            var page = FindByName("_page");

            var itemGrid = new Grid
            {
                RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto) },
                RowSpacing = 3,
                Style = FindStyle("BookShelfItemStyle")
            };

            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewModel.SelectBookCommand", source: page));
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

            // Each item grid gets its own NameScope holding its border as "BookImageBorder".
            // Repeated items then don't clash on the name, and a lookup inside one item finds that
            // item's own border.
            var nameScope = new NameScope();
            NameScope.SetNameScope(itemGrid, nameScope);
            ((INameScope)nameScope).RegisterName("BookImageBorder", bookImageBorder);
            // Gives the border a StyleId matching its registered name only when none is set yet.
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

            // Unlike the other two templates, this trigger compares with the boolean false rather
            // than the string "False".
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

            // A 15-wide half-transparent black strip runs along the cover's left edge.
            imageGrid.Children.Add(new BoxView
            {
                HorizontalOptions = LayoutOptions.Start,
                Opacity = 0.5,
                WidthRequest = 15,
                Color = FindColor("Black")
            });

            // A 1.5-wide white line, shifted 15 right, sits at the strip's right edge; together
            // they draw a spine.
            imageGrid.Children.Add(new BoxView
            {
                HorizontalOptions = LayoutOptions.Start,
                TranslationX = 15,
                WidthRequest = 1.5,
                Color = FindColor("White")
            });

            bookImageBorder.Content = imageGrid;
            coverGrid.Children.Add(bookImageBorder);

            // Adds three clamps at top, centre and bottom. The offsets of +15, 0 and −15 move the
            // top one down and the bottom one up toward the middle.
            coverGrid.Children.Add(CreateClampPath(page, LayoutOptions.Start, 15));
            coverGrid.Children.Add(CreateClampPath(page, LayoutOptions.Center, 0));
            coverGrid.Children.Add(CreateClampPath(page, LayoutOptions.End, -15));

            itemGrid.Children.Add(coverGrid);

            var titleLabel = new Label { Style = FindStyle("BookShelfItemLabelStyle") };
            Grid.SetRow(titleLabel, 1);
            titleLabel.SetBinding(Label.TextProperty, "Title");
            titleLabel.SetBinding(VisualElement.WidthRequestProperty, new Binding("WidthRequest", source: bookImageBorder));
            itemGrid.Children.Add(titleLabel);

            return itemGrid;
        }

        private Path CreateClampPath(object page, LayoutOptions verticalOptions, double translationY)
        {
            // Fill and stroke go through FindBrush, so Color resources are wrapped in solid
            // brushes.
            var path = new Path
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = verticalOptions,
                Fill = FindBrush("Gray300"),
                Stroke = FindBrush("White"),
                StrokeThickness = 3,
                TranslationY = translationY
            };
            path.SetBinding(Path.DataProperty, new Binding("FristClamp", source: page));
            return path;
        }

        private object FindByName(string name)
        {
            // Returns the first match, checking the parents in order; parents that are not
            // BindableObjects or have no name scope are skipped.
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
            // Searches the Resources of each VisualElement parent in order, then the application;
            // returns null when the key is found nowhere.
            foreach (var value in parentValues)
            {
                if (value is VisualElement element && element.Resources.TryGetValue(key, out var resource))
                {
                    return resource;
                }
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appResource))
            {
                return appResource;
            }
            return null;
        }

        private Style FindStyle(string key) => FindResource(key) as Style;

        /// <summary>
        /// Returns null when the key is missing or holds something other than a Color, such as a
        /// Brush.
        /// </summary>
        private Color FindColor(string key) => FindResource(key) as Color;

        private Brush FindBrush(string key)
        {
            // A Brush resource is returned as is, a Color is wrapped in a SolidColorBrush, and
            // anything else, including a missing key, yields null.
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
