namespace Com.Ixnotec.SmartDialog.Student.Views;

using CommunityToolkit.Mvvm.Messaging;
using Com.Ixnotec.SmartDialog.Student.Controls;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.Utils;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using FFImageLoading;
using FFImageLoading.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using NativeMedia;
using Syncfusion.Maui.Core;

[NavigationPagePresentation]
public partial class AiDialogPage : BasePage<AiDialogViewModel>
{
    /// <summary>
    /// Builds the row for the student's own voice message: avatar on the right, voice bubble and
    /// transcribed text stacked to its left.
    /// </summary>
    private DataTemplate CreateUserVoiceMessageTemplate()
    {
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 300,
                Margin = new Thickness(0, 10, 0, 10),
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55) });
            // The 15-unit first row is filled only by the avatar, which spans no rows, so the
            // message column starts 15 units lower.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(15) });
            grid.RowDefinitions.Add(new RowDefinition());

            var avatar = new ShapableAvatarView
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Stroke = Brush.White,
                Style = FindResourceStyle("DialogAvatarStyle"),
            };
            Grid.SetColumn(avatar, 1);
            grid.Children.Add(avatar);

            var stack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
            };
            // Column is left at 0, the star-sized column, so the bubble and text take all width
            // the 55-unit avatar column leaves free.
            Grid.SetRow(stack, 1);

            // Rotated 180 degrees so the wave frames face the other way, since this bubble sits on
            // the right side of the chat.
            var voicePlayer = new ImagesPlayer
            {
                Rotation = 180,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(5),
            };
            voicePlayer.SetBinding(ImagesPlayer.IsPlayingProperty, nameof(AIChatHistoryItem.IsPlayingVoice));
            // Comma-separated list of image names cycled while IsPlaying is true.
            voicePlayer.SetValue(ImagesPlayer.ItemsProperty, "voice1.png,voice2.png,voice3.png");

            var voiceButton = new AnimateContentButton
            {
                StyleId = "animateContentButton1",
                BackgroundColor = Colors.White,
                HorizontalOptions = LayoutOptions.End,
                Style = FindResourceStyle("DialogVoiceMessageStyle"),
                Content = voicePlayer,
            };
            stack.Children.Add(voiceButton);

            var textLabel = new Label
            {
                Margin = new Thickness(5, 3),
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Colors.Gray,
            };
            textLabel.SetBinding(Label.TextProperty, nameof(AIChatHistoryItem.TextContent));

            var effectsView = new SfEffectsView
            {
                Margin = new Thickness(1, 1, 2.5, 1),
                LongPressEffects = SfEffects.Scale,
                BackgroundColor = Colors.Transparent,
                Content = textLabel,
            };
            // The binding source is the page, not the row's BindingContext, because the row is
            // bound to an AIChatHistoryItem; the command lives on the page's ViewModel.
            effectsView.SetBinding(SfEffectsView.LongPressedCommandProperty, new Binding("ViewModel.EditCommand", source: this));
            // "." passes the whole AIChatHistoryItem of this row, so the edit command knows which
            // message to open.
            effectsView.SetBinding(SfEffectsView.LongPressedCommandParameterProperty, ".");

            var textBorder = new RichBorder
            {
                Stroke = Brush.Transparent,
                BackgroundColor = Colors.White,
                Padding = new Thickness(3),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Fill,
                Content = effectsView,
            };
            textBorder.SetValue(RichBorder.HasShadowProperty, true);
            textBorder.SetValue(RichBorder.CornerRadiusProperty, new CornerRadius(10));
            stack.Children.Add(textBorder);

            grid.Children.Add(stack);

            return new ViewCell { View = grid };
        });
    }

    /// <summary>
    /// Looks in the page's resources first, then the application's, so a page-level style with the
    /// same key wins. Returns null when the key is missing in both, or when the value found is not
    /// a Style.
    /// </summary>
    private Style FindResourceStyle(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value as Style;
        }
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
        {
            return value as Style;
        }
        return null;
    }
}
