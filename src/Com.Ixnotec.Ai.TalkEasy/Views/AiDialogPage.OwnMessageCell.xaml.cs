/*
 * Builds in code the list cell for a chat message sent by the user, placed at the right edge of
 * the list. A 300-wide grid puts the avatar in a narrow right column and a vertical stack in the
 * wider left column. The stack holds a voice button with animated frames, then a shadowed text
 * bubble that can be long-pressed to edit. Each element reads its item data through bindings to
 * the cell's binding context. Styles, colours and converters are looked up by key, first in the
 * page resources and then in the application resources.
 */
using Com.Ixnotec.Ai.TalkEasy.Models;
using Com.Ixnotec.Ai.TalkEasy.Controls;
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.Utils;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using Syncfusion.Maui.Core;
using Application = Microsoft.Maui.Controls.Application;
using Brush = Microsoft.Maui.Controls.Brush;
using LayoutOptions = Microsoft.Maui.Controls.LayoutOptions;
using ContentView = Microsoft.Maui.Controls.ContentView;

namespace Com.Ixnotec.Ai.TalkEasy.Views;

public partial class AiDialogPage : BasePage<AiDialogViewModel>
{
    private ViewCell CreateOwnMessageCell()
    {
        var grid = new Grid
        {
            HorizontalOptions = LayoutOptions.End,
            WidthRequest = 300d,
            Margin = new Microsoft.Maui.Thickness(0d, 10d, 0d, 10d)
        };
        // The star column takes whatever the fixed 55-wide avatar column leaves, so 300 - 55 = 245
        // for the message content.
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55d) });
        // The first row is a fixed 15 high, so the message stack in the second row starts slightly
        // below the top of the avatar.
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(15d) });
        grid.RowDefinitions.Add(new RowDefinition());

        var avatar = new ShapableAvatarView
        {
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Start
        };
        Grid.SetColumn(avatar, 1);
        avatar.Stroke = FindBrushResource("White");
        avatar.Style = (Style)FindStaticResource("DialogAvatarStyle");
        grid.Children.Add(avatar);

        var stackLayout = new StackLayout
        {
            Orientation = StackOrientation.Vertical,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Start
        };
        Grid.SetRow(stackLayout, 1);

        var voiceButton = new AnimateContentButton();
        voiceButton.BackgroundColor = (Microsoft.Maui.Graphics.Color)FindStaticResource("White");
        voiceButton.HorizontalOptions = LayoutOptions.End;
        // The button is visible only when the item's voice file is a non-empty string, so
        // text-only messages show just the bubble.
        voiceButton.SetBinding(VisualElement.IsVisibleProperty,
            new Binding(nameof(AIChatHistoryItem.VoiceFile),
                converter: (IValueConverter)FindStaticResource("IsStringNotNullOrEmptyConverter")));
        // The button outline is computed from the item's NotInChatHistory flag through a
        // converter.
        voiceButton.SetBinding(Border.StrokeProperty,
            new Binding(nameof(AIChatHistoryItem.NotInChatHistory),
                converter: (IValueConverter)FindStaticResource("BoolToStrokeConverter")));
        voiceButton.Style = (Style)FindStaticResource("DialogVoiceMessageStyle");

        // Rotating by 180 degrees turns the voice frames to face the other way, matching the
        // right-aligned message.
        var imagesPlayer = new ImagesPlayer
        {
            Rotation = 180d,
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Microsoft.Maui.Thickness(5d)
        };
        imagesPlayer.SetBinding(ImagesPlayer.IsPlayingProperty, new Binding(nameof(AIChatHistoryItem.IsPlayingVoice)));
        // The frames are given as one comma-separated string of image names, which the player
        // cycles through while IsPlaying is true.
        imagesPlayer.SetValue(ImagesPlayer.ItemsProperty, "voice1.png,voice2.png,voice3.png");
        voiceButton.SetValue(Border.ContentProperty, imagesPlayer);
        stackLayout.Children.Add(voiceButton);

        var richBorder = new RichBorder();
        richBorder.SetValue(RichBorder.HasShadowProperty, true);
        richBorder.SetValue(Border.StrokeProperty, Brush.Transparent);
        richBorder.BackgroundColor = (Microsoft.Maui.Graphics.Color)FindStaticResource("White");
        richBorder.SetValue(RichBorder.CornerRadiusProperty, new CornerRadius(10d));
        richBorder.SetValue(Border.PaddingProperty, new Microsoft.Maui.Thickness(3d));
        richBorder.VerticalOptions = LayoutOptions.Start;
        richBorder.HorizontalOptions = LayoutOptions.Fill;

        var effectsView = new SfEffectsView
        {
            Margin = new Microsoft.Maui.Thickness(1d, 1d, 2.5, 1d),
            LongPressEffects = SfEffects.Scale,
            BackgroundColor = Colors.Transparent
        };
        // The command binding uses the page as its source, so it reads the page's
        // ViewModel.EditCommand. The parameter binding keeps the cell's own context, so the
        // long-pressed chat item is what gets passed.
        effectsView.SetBinding(SfEffectsView.LongPressedCommandProperty, new Binding("ViewModel.EditCommand", source: this));
        effectsView.SetBinding(SfEffectsView.LongPressedCommandParameterProperty, new Binding("."));

        var label = new Microsoft.Maui.Controls.Label
        {
            Margin = new Microsoft.Maui.Thickness(5d, 3d),
            FontSize = 14d,
            HorizontalOptions = LayoutOptions.Start
        };
        label.TextColor = (Microsoft.Maui.Graphics.Color)FindStaticResource("Gray500");
        label.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, new Binding(nameof(AIChatHistoryItem.TextContent)));

        effectsView.SetValue(SfContentView.ContentProperty, label);
        richBorder.SetValue(Border.ContentProperty, effectsView);
        stackLayout.Children.Add(richBorder);
        grid.Children.Add(stackLayout);

        var viewCell = new ViewCell();
        viewCell.View = grid;
        return viewCell;
    }

    /// <summary>
    /// Page-level entries take precedence over application-level ones with the same key. The method
    /// returns null when neither dictionary holds the key, or when there is no current application.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out object value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }

    /// <summary>
    /// A resource that is already a Brush is returned as it is. A Color is wrapped in a new
    /// SolidColorBrush on each call, so a "White" colour entry becomes a solid white brush. Any
    /// other value, or a missing key, gives null.
    /// </summary>
    private Brush FindBrushResource(string key)
    {
        return FindStaticResource(key) switch
        {
            Brush brush => brush,
            Microsoft.Maui.Graphics.Color color => new SolidColorBrush(color),
            _ => null
        };
    }
}
