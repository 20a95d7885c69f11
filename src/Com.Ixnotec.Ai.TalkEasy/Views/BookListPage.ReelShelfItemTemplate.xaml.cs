/*
 * Builds in code the item template for the book shelf, where each book becomes a two-row grid with
 * its cover on top and its title below. The cover stacks a rounded border holding the cover image
 * with a reel image over it. Triggers on the book's Completed value fade and blur unfinished
 * covers. Taps and reel height bind back to the page, and FindStyle supplies each named style.
 */
using Com.Ixnotec.Ai.TalkEasy.Controls;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using Microsoft.Maui.Controls.Shapes;

namespace Com.Ixnotec.Ai.TalkEasy.Views;

public partial class BookListPage : BasePage<BookListViewModel>
{
	DataTemplate LoadDataTemplate()
	{
		DataTemplate template_book_list = new DataTemplate(() =>
		{
			var itemGrid = new Grid
			{
				RowDefinitions = new RowDefinitionCollection
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto }
				},
				RowSpacing = 3,
				Style = FindStyle("BookShelfItemStyle")
			};

			var tapGesture = new TapGestureRecognizer();
			// The item's binding context is the book, so the command is reached through the page
			// as source, and "." passes the book itself as the command parameter.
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
				Opacity = 0.3,
				VerticalOptions = LayoutOptions.Start,
				Style = FindStyle("_bookCoverBorderStyle"),
				StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(0, 10, 0, 10) }
			};
			// Covers start at 0.3 opacity, and this trigger raises it to 1 only when Completed
			// matches True.
			var completedTrigger = new DataTrigger(typeof(Border))
			{
				Binding = new Binding("Completed"),
				Value = "True"
			};
			completedTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 1d });
			bookImageBorder.Triggers.Add(completedTrigger);

			var bookCoverImage = new BookCoverImage
			{
				Aspect = Aspect.AspectFill
			};
			bookCoverImage.SetBinding(Image.SourceProperty, new Binding("CoverImageUrl"));
			// Unfinished books also get a blur radius of 12 on the cover image, on top of the
			// faded border.
			var notCompletedTrigger = new DataTrigger(typeof(BookCoverImage))
			{
				Binding = new Binding("Completed"),
				Value = "False"
			};
			notCompletedTrigger.Setters.Add(new Setter { Property = BookCoverImage.BlurRadiusProperty, Value = 12f });
			bookCoverImage.Triggers.Add(notCompletedTrigger);

			bookImageBorder.Content = bookCoverImage;
			coverGrid.Children.Add(bookImageBorder);

			var bookReelImage = new Image
			{
				Aspect = Aspect.AspectFit,
				HorizontalOptions = LayoutOptions.Start,
				Source = ImageSource.FromFile("reel.png"),
				Margin = new Thickness(-1, 0, 0, 0)
			};
			// The reel's height follows the page's BookImageHeight, not a value on the book.
			bookReelImage.SetBinding(VisualElement.HeightRequestProperty, new Binding("BookImageHeight", source: this));
			coverGrid.Children.Add(bookReelImage);

			itemGrid.Children.Add(coverGrid);

			var bookNameLabel = new Label
			{
				Style = FindStyle("BookShelfItemLabelStyle")
			};
			Grid.SetRow(bookNameLabel, 1);
			bookNameLabel.SetBinding(Label.TextProperty, new Binding("Title"));
			// Gives the title the same requested width as the cover border.
			bookNameLabel.SetBinding(VisualElement.WidthRequestProperty, new Binding("WidthRequest", source: bookImageBorder));
			itemGrid.Children.Add(bookNameLabel);

			return itemGrid;
		});
		return template_book_list;
	}

	Style FindStyle(string key)
	{
		// Page resources take priority over application ones. A key missing from both, or one
		// holding something other than a Style, yields null.
		if (Resources.TryGetValue(key, out var value))
			return value as Style;
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
			return value as Style;
		return null;
	}
}
