using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace Com.Ixnotec.SmartDialog.Student.Views;

public partial class PaySelectionPage : BasePage<PaySelectionViewModel>
{
    /// <summary>
    /// Builds the row template for one GoodsItem: name on the left, quantity and price
    /// right-aligned in fixed columns.
    /// </summary>
    private static DataTemplate CreateGoodsItemTemplate()
    {
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                Margin = new Thickness(5, 3)
            };

            // Star column takes the leftover width so long names push nothing off screen; the
            // fixed 80 column keeps prices lined up across rows.
            grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            grid.ColumnDefinitions.Add(new ColumnDefinition(80));

            var nameLabel = new Label
            {
                FontSize = new OnIdiom<double> { Default = 13, Tablet = 17 },
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            nameLabel.SetBinding(Label.TextProperty, nameof(GoodsItem.Name));
            grid.Children.Add(nameLabel);

            var orderNumberLabel = new Label
            {
                FontSize = new OnIdiom<double> { Default = 13, Tablet = 17 },
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            Grid.SetColumn(orderNumberLabel, 1);
            // Quantity shows as "x" plus the value, e.g. OrderNumber 3 renders "x3".
            orderNumberLabel.SetBinding(Label.TextProperty, nameof(GoodsItem.OrderNumber), stringFormat: "x{0}");
            grid.Children.Add(orderNumberLabel);

            var priceLabel = new Label
            {
                FontSize = new OnIdiom<double> { Default = 13, Tablet = 17 },
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            Grid.SetColumn(priceLabel, 2);
            // Price gets a yen sign prefix, e.g. 12.5 renders "￥12.5"; no rounding is applied
            // here.
            priceLabel.SetBinding(Label.TextProperty, nameof(GoodsItem.Price), stringFormat: "￥{0}");
            grid.Children.Add(priceLabel);

            return grid;
        });
    }
}
