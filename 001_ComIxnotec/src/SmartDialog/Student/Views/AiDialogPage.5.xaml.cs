using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Com.Ixnotec.SmartDialog.Student.Views;

[Com.Ixnotec.SmartDialog.Student.Services.NavigationPagePresentation]
public partial class AiDialogPage : BasePage<AiDialogViewModel>
{
    /// <inheritdoc/>
	public AiDialogPage()
	{
		InitializeComponent();
	}

    private static Color? LookupColor(string key)
    {
        // Yields null when there is no current application, the key is missing or the resource is
        // not a Color, so the divider keeps its default background.
        if (Application.Current?.Resources.TryGetValue(key, out var value) == true && value is Color color)
        {
            return color;
        }
        return null;
    }

    private static ViewCell CreateTagLabelCell()
    {
        var grid = new Grid
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Fill,
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(40)),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(new GridLength(40)),
            },
            Margin = new Thickness(0, 20, 0, 0),
        };

        // The left line needs no Grid.SetColumn because it stays in the default column 0.
        var leftLine = new BoxView
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Center,
            BackgroundColor = LookupColor("Gray300"),
            HeightRequest = 1,
            Margin = new Thickness(0, 0, 5, 0),
        };
        grid.Children.Add(leftLine);

        var image = new Image
        {
            WidthRequest = 45,
            Aspect = Aspect.AspectFit,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
        };
        Grid.SetColumn(image, 1);
        image.SetBinding(Image.SourceProperty, nameof(Models.AIChatHistoryItem.ItemTitleImage));
        grid.Children.Add(image);

        var rightLine = new BoxView
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Center,
            BackgroundColor = LookupColor("Gray300"),
            HeightRequest = 1,
            Margin = new Thickness(5, 0, 0, 0),
        };
        Grid.SetColumn(rightLine, 2);
        grid.Children.Add(rightLine);

        return new ViewCell { View = grid };
    }

    private Grid CreateChatTypeView()
    {
        var grid = new Grid
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
        };

        var tap = new TapGestureRecognizer();
        // The command binds against the page, not the cell's BindingContext, which is the
        // DialogTypeTag being tapped.
        tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewModel.SelectChatTypeCommand", source: this));
        // The tapped DialogTypeTag itself is passed as the parameter, so the command learns which
        // chat type was picked.
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        grid.GestureRecognizers.Add(tap);

        var image = new Image
        {
            Aspect = Aspect.AspectFit,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
        };
        image.SetBinding(Image.SourceProperty, nameof(Models.DialogTypeTag.ItemTitleImage));
        grid.Children.Add(image);

        return grid;
    }
}

public class DialogItemTemplateSelector : Microsoft.Maui.Controls.DataTemplateSelector
{
    public Microsoft.Maui.Controls.DataTemplate? UserTemplate { get; set; }
    public Microsoft.Maui.Controls.DataTemplate? AiTemplate { get; set; }
    public Microsoft.Maui.Controls.DataTemplate? TransTemplate { get; set; }
    public Microsoft.Maui.Controls.DataTemplate? TagLabelTemplate { get; set; }
    protected override Microsoft.Maui.Controls.DataTemplate? OnSelectTemplate(object item, Microsoft.Maui.Controls.BindableObject container)
    {
        // Anything that is not an AIChatHistoryItem gets no template; any other item type falls
        // back to AiTemplate below.
        if (item is not Models.AIChatHistoryItem chat)
        {
            return null;
        }
        switch (chat.ItemType)
        {
            case Com.Ixnotec.SmartDialog.Student.Models.DialogItemType.User:
                return UserTemplate;
            case Com.Ixnotec.SmartDialog.Student.Models.DialogItemType.AI:
                return AiTemplate;
            case Com.Ixnotec.SmartDialog.Student.Models.DialogItemType.TransAuto:
                return TransTemplate;
            case Com.Ixnotec.SmartDialog.Student.Models.DialogItemType.TagLabel:
                return TagLabelTemplate;
        }
        // Item types with no case above, including any added to DialogItemType later, render as AI
        // replies.
        return AiTemplate;
    }
}
