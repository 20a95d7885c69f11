using System.Collections.Generic;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Com.Ixnotec.SmartDialog.Student.Models;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Com.Ixnotec.SmartDialog.Student.Views
{
	public partial class MyAccountPage : BasePage<MyAccountViewModel>
	{
		private sealed partial class cw
		{
			/// <summary>
			/// Every colour lookup is cast to Color, so a key that resolves to another type throws
			/// here.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var border = new Border
				{
					BackgroundColor = (Color)FindResource("White"),
					WidthRequest = 110d,
					HeightRequest = 70d
				};

				// The Auto column sizes to the wider caption and the Star column gives the values
				// the rest of the width. The two Star rows split the card's 70 height equally.
				var grid = new Grid
				{
					ColumnDefinitions = new ColumnDefinitionCollection(
						new ColumnDefinition(GridLength.Auto),
						new ColumnDefinition(GridLength.Star)),
					RowDefinitions = new RowDefinitionCollection(
						new RowDefinition(GridLength.Star),
						new RowDefinition(GridLength.Star)),
					RowSpacing = 10d,
					ColumnSpacing = 8d,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};

				var levelCaption = new Label
				{
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.Center,
					Text = "当前等级",
					TextColor = (Color)FindResource("Gray400"),
					FontSize = 12d
				};
				// No column is set, so the caption stays in column 0.
				Grid.SetRow(levelCaption, 0);
				grid.Children.Add(levelCaption);

				var levelValue = new Label
				{
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.Center
				};
				Grid.SetRow(levelValue, 0);
				Grid.SetColumn(levelValue, 1);
				// The source is LoginInfo.Current rather than the card's BindingContext, so the
				// value follows the account data whatever context the card is given.
				levelValue.SetBinding(Label.TextProperty, new Binding("UserInfo.RightInfo.Level", source: LoginInfo.Current));
				levelValue.TextColor = (Color)FindResource("Gray500");
				levelValue.FontSize = 13d;
				grid.Children.Add(levelValue);

				var growthCaption = new Label
				{
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.Center,
					Text = "成长值",
					TextColor = (Color)FindResource("Gray400"),
					FontSize = 12d
				};
				Grid.SetRow(growthCaption, 1);
				grid.Children.Add(growthCaption);

				var growthValue = new Label
				{
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.Center
				};
				Grid.SetRow(growthValue, 1);
				Grid.SetColumn(growthValue, 1);
				growthValue.SetBinding(Label.TextProperty, new Binding("UserInfo.RightInfo.Growth", source: LoginInfo.Current));
				growthValue.TextColor = (Color)FindResource("Gray500");
				growthValue.FontSize = 13d;
				grid.Children.Add(growthValue);

				border.Content = grid;
				return border;
			}

			/// <summary>
			/// Looks a key up in each of parentValues in order, so the first element holding it
			/// wins, then falls back to the application resources. If no scope has the key it
			/// throws rather than returning null, so a missing key stops the whole template from
			/// loading.
			/// </summary>
			private object FindResource(string key)
			{
				if (parentValues != null)
				{
					foreach (var parent in parentValues)
					{
						if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
							return value;
					}
				}

				if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
					return appValue;

				throw new KeyNotFoundException($"StaticResource not found for key {key}");
			}
		}
	}
}
