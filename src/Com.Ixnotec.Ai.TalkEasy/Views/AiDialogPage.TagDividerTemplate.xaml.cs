/*
 * Builds a list cell template for the dialog page that draws a centered tag image between two thin
 * gray lines. Each cell holds a three-column grid with 40-unit line columns on both sides and an
 * auto-sized middle column for the image. The image's source comes from the item's TagId. The line
 * color is looked up by key, first in the page's resources and then in the application's.
 */
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;

namespace Com.Ixnotec.Ai.TalkEasy.Views
{
    public partial class AiDialogPage : BasePage<AiDialogViewModel>
    {
        // 分隔线中间显示标签图片的列表模板
        private DataTemplate CreateTagDividerTemplate()
        {
            // The factory runs once per created cell, so each cell gets its own grid, lines, image
            // and name scope.
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();
                var grid = new Grid
                {
                    StyleId = "grid",
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Fill,
                    ColumnDefinitions = new ColumnDefinitionCollection(
                        new ColumnDefinition(new GridLength(40)),
                        new ColumnDefinition(GridLength.Auto),
                        new ColumnDefinition(new GridLength(40))),
                    Margin = new Thickness(0, 20, 0, 0)
                };

                // The grid is registered as "grid" in a scope attached to the cell, so it can be
                // found by that name from the cell.
                var scope = new NameScope();
                NameScope.SetNameScope(cell, scope);
                scope.RegisterName("grid", grid);

                var leftLine = new BoxView
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Center,
                    BackgroundColor = GetResourceColor("Gray300"),
                    HeightRequest = 1,
                    Margin = new Thickness(0, 0, 5, 0)
                };
                // No column is set on the left line, so it stays in column 0.
                grid.Children.Add(leftLine);

                var tagImage = new Image
                {
                    WidthRequest = 45,
                    Aspect = Aspect.AspectFit,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(tagImage, 1);
                // For example, TagId 3 formats to the file name "tag_3_sel.png".
                tagImage.SetBinding(Image.SourceProperty, new Binding("TagId", stringFormat: "tag_{0}_sel.png"));
                grid.Children.Add(tagImage);

                var rightLine = new BoxView
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Center,
                    BackgroundColor = GetResourceColor("Gray300"),
                    HeightRequest = 1,
                    Margin = new Thickness(5, 0, 0, 0)
                };
                Grid.SetColumn(rightLine, 2);
                grid.Children.Add(rightLine);

                cell.View = grid;
                return cell;
            });
        }

        /// <summary>
        /// Returns null when neither resource set has the key, or when the value found is not a
        /// Color.
        /// </summary>
        private Color GetResourceColor(string key)
        {
            // Page resources win when both sets hold the key.
            if (Resources.TryGetValue(key, out var value)
                || (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value)))
                return value as Color;
            return null;
        }
    }
}
