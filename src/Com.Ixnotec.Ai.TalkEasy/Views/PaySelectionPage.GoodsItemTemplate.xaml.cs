/*
 * Builds the row template for a list of goods items, where each row is a three-column grid holding
 * the item's name, its order count and a third label. MAUI calls the factory once per row it
 * creates, so every row gets its own grid, labels and name scope.
 */
using Com.Ixnotec.Ai.TalkEasy.Models;
using Com.Ixnotec.Ai.TalkEasy.Utils;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using CompiledBindings.MAUI;

namespace Com.Ixnotec.Ai.TalkEasy.Views;

public partial class PaySelectionPage : BasePage<PaySelectionViewModel>
{
    private static DataTemplate CreateGoodsItemTemplate()
    {
        return new DataTemplate(() =>
        {
            // Tablets get size 17 and every other idiom 13, shared by all three labels.
            double fontSize = DeviceInfo.Idiom == DeviceIdiom.Tablet ? 17d : 13d;

            Grid grid = new Grid();
            // Gives each row its own scope so that registering "label1" in many rows never
            // clashes.
            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(grid, nameScope);

            Label nameLabel = new Label();
            Label orderNumberLabel = new Label();
            Label label1 = new Label();

            nameScope.RegisterName("label1", label1);
            // Uses the registered name as StyleId only when none was set.
            if (label1.StyleId is null)
            {
                label1.StyleId = "label1";
            }

            grid.Margin = new Thickness(5d, 3d);
            grid.SetValue(CompiledBindingsHelper.BindingsProperty, new PaySelectionPage_DataTemplate1());
            // Column 0 takes the leftover width, column 1 fits its text and column 2 is fixed at
            // 80 units.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80d) });

            // No column is set, so this label stays in column 0.
            nameLabel.HorizontalOptions = LayoutOptions.Start;
            nameLabel.VerticalOptions = LayoutOptions.Center;
            nameLabel.HorizontalTextAlignment = TextAlignment.Start;
            nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(GoodsItem.Name)));
            nameLabel.FontSize = fontSize;
            grid.Children.Add(nameLabel);

            Grid.SetColumn(orderNumberLabel, 1);
            orderNumberLabel.HorizontalOptions = LayoutOptions.End;
            orderNumberLabel.VerticalOptions = LayoutOptions.Center;
            orderNumberLabel.HorizontalTextAlignment = TextAlignment.Start;
            // An OrderNumber of 3 shows as "x3".
            orderNumberLabel.SetBinding(Label.TextProperty, new Binding(nameof(GoodsItem.OrderNumber), stringFormat: "x{0}"));
            orderNumberLabel.FontSize = fontSize;
            grid.Children.Add(orderNumberLabel);

            // This label sits in the fixed 80-unit column.
            Grid.SetColumn(label1, 2);
            label1.HorizontalOptions = LayoutOptions.End;
            label1.VerticalOptions = LayoutOptions.Center;
            label1.HorizontalTextAlignment = TextAlignment.Start;
            label1.FontSize = fontSize;
            grid.Children.Add(label1);

            return grid;
        });
    }
}
