/*
 * Builds, in code, the list cell for a voice message. An avatar sits in a short top row. Below it,
 * shifted right, is a voice button that animates while its item is playing, followed by an
 * optional text bubble. The bubble shows the message text and, once a translation exists, a dashed
 * separator and the translated text. Bindings without an explicit source resolve against the
 * cell's item, while the long-press translate command binds through this page.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Com.Ixnotec.Ai.TalkEasy.Controls;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using Syncfusion.Maui.Core;
using Brush = Microsoft.Maui.Controls.Brush;
using Color = Microsoft.Maui.Graphics.Color;
using StackOrientation = Microsoft.Maui.Controls.StackOrientation;
using Colors = Microsoft.Maui.Graphics.Colors;

namespace Com.Ixnotec.Ai.TalkEasy.Views;

public partial class AiDialogPage : BasePage<AiDialogViewModel>
{
    private ViewCell CreateVoiceMessageCell()
    {
        // Checks the page's own resources first and falls back to the application's. The fallback
        // indexer throws if the key is in neither dictionary.
        object FindResource(string key) =>
            Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

        var avatar = new ShapableAvatarView
        {
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Start,
            Stroke = Brush.Green,
            Style = (Style)FindResource("DialogAvatarStyle")
        };

        var player = new ImagesPlayer
        {
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(5)
        };
        // IsPlaying follows the item's IsPlayingVoice flag, so the frame animation runs only for
        // the message being played.
        player.SetBinding(ImagesPlayer.IsPlayingProperty, "IsPlayingVoice");
        // The frames are given as one comma-separated string of image names.
        player.SetValue(ImagesPlayer.ItemsProperty, "voice1.png,voice2.png,voice3.png");

        var voiceButton = new AnimateContentButton
        {
            HorizontalOptions = LayoutOptions.Start,
            BackgroundColor = Color.FromArgb("#DCF0DC"),
            Style = (Style)FindResource("DialogVoiceMessageStyle")
        };
        Grid.SetColumn(voiceButton, 1);
        voiceButton.Content = player;

        var textLabel = new Label
        {
            Margin = new Thickness(5, 3),
            FontSize = 14,
            HorizontalOptions = LayoutOptions.Start,
            TextColor = (Color)FindResource("Gray500")
        };
        textLabel.SetBinding(Label.TextProperty, "TextContent");

        var effectsView = new SfEffectsView
        {
            Margin = new Thickness(1, 1, 2.5, 1),
            LongPressEffects = SfEffects.Scale,
            BackgroundColor = Colors.Transparent
        };
        // The source is the page, so the command is resolved from the page's ViewModel rather than
        // from the message item.
        effectsView.SetBinding(SfEffectsView.LongPressedCommandProperty, new Binding("ViewModel.TranslateCommand", source: this));
        // The "." path passes the cell's own item, the whole message, as the command parameter.
        effectsView.SetBinding(SfEffectsView.LongPressedCommandParameterProperty, new Binding("."));
        effectsView.Content = textLabel;

        var separator = new Line
        {
            Margin = new Thickness(2, 5),
            X1 = 1,
            X2 = 235,
            HeightRequest = 1.5,
            Stroke = new SolidColorBrush(Color.FromArgb("#444444")),
            StrokeThickness = 1.5,
            StrokeDashArray = new DoubleCollection { 1, 1 },
            StrokeDashOffset = 5
        };
        Grid.SetRow(separator, 1);
        // The separator and the translated label share this converter binding, so both stay hidden
        // while TranslateContent is null or empty. Their Auto rows then leave only the original
        // text showing.
        separator.SetBinding(VisualElement.IsVisibleProperty, new Binding("TranslateContent", converter: (IValueConverter)FindResource("IsStringNotNullOrEmptyConverter")));

        var translateLabel = new Label
        {
            Margin = new Thickness(5),
            FontSize = 14,
            HorizontalOptions = LayoutOptions.Start,
            TextColor = (Color)FindResource("Gray500")
        };
        Grid.SetRow(translateLabel, 2);
        translateLabel.SetBinding(Label.TextProperty, "TranslateContent");
        translateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TranslateContent", converter: (IValueConverter)FindResource("IsStringNotNullOrEmptyConverter")));

        var contentGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            }
        };
        // Children added without Grid.SetRow fall into row 0, so the effects view holds the first
        // row.
        contentGrid.Children.Add(effectsView);
        contentGrid.Children.Add(separator);
        contentGrid.Children.Add(translateLabel);

        var textFrame = new Frame
        {
            VerticalOptions = LayoutOptions.Start,
            HorizontalOptions = LayoutOptions.Fill,
            CornerRadius = 10,
            BorderColor = Color.FromArgb("#DCF0DC"),
            BackgroundColor = Color.FromArgb("#E6F0E1"),
            Padding = new Thickness(3),
            Margin = new Thickness(0, 0, 0, 0),
            HasShadow = false,
            Content = contentGrid
        };
        // When IsTextContentVisible is false the whole bubble is hidden, leaving only the voice
        // button.
        textFrame.SetBinding(VisualElement.IsVisibleProperty, "IsTextContentVisible");

        var messageStack = new StackLayout
        {
            Margin = new Thickness(55, 0, 0, 0),
            Orientation = StackOrientation.Vertical,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Start
        };
        Grid.SetRow(messageStack, 1);
        messageStack.Children.Add(voiceButton);
        messageStack.Children.Add(textFrame);

        // Row 0 is a fixed 15 units and row 1 takes the rest. The avatar falls into row 0 by
        // default and the message stack goes in row 1, so messages start 15 units below the
        // avatar's top. The 300 width with Start alignment keeps the cell against the left edge.
        var rootGrid = new Grid
        {
            HorizontalOptions = LayoutOptions.Start,
            WidthRequest = 300,
            Margin = new Thickness(0, 10, 0, 10),
            RowDefinitions =
            {
                new RowDefinition(new GridLength(15)),
                new RowDefinition()
            }
        };
        rootGrid.Children.Add(avatar);
        rootGrid.Children.Add(messageStack);

        // The list supplies each item as the cell's binding context, which drives every path-only
        // binding above.
        return new ViewCell { View = rootGrid };
    }
}
