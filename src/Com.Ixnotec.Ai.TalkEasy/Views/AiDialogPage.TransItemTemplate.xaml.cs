/*
 * Builds, in code, the view cell for one chat history item of this kind. A fixed-width grid holds
 * an avatar at the top and, beneath it, a voice button carrying an animated image player, followed
 * by a rounded bubble with the item's text. Brushes, styles and colors are looked up by key
 * through FindResource, which searches parentValues before application resources. The bindings
 * name AIChatHistoryItem properties and resolve against each cell's binding context.
 */
using System.Collections.Generic;
using Com.Ixnotec.Ai.TalkEasy.Controls;
using Com.Ixnotec.Ai.TalkEasy.Models;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Com.Ixnotec.Ai.TalkEasy.Views;

public partial class AiDialogPage : BasePage<AiDialogViewModel>
{
    private sealed partial class TransItemTemplate
    {
        /// <summary>
        /// Every call builds a fresh control tree, so cells never share controls. Any missing
        /// resource key makes the whole call throw.
        /// </summary>
        internal object LoadDataTemplate()
        {
            ViewCell viewCell = new ViewCell();

            Grid grid = new Grid
            {
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 300d,
                Margin = new Thickness(0d, 10d, 0d, 10d)
            };

            // The first row is fixed at 15 units for the avatar. The second row keeps the default
            // star height and takes the remaining space.
            RowDefinition rowDefinition = new RowDefinition { Height = new GridLength(15d) };
            RowDefinition rowDefinition2 = new RowDefinition();
            grid.RowDefinitions.Add(rowDefinition);
            grid.RowDefinitions.Add(rowDefinition2);

            ShapableAvatarView border = new ShapableAvatarView
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };
            border.Stroke = (Brush)FindResource("PrimaryWarning");
            border.Style = (Style)FindResource("DialogAvatarStyle");
            grid.Children.Add(border);

            StackLayout stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(55d, 0d, 0d, 0d),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start
            };
            // The stack sits in the second row. Its 55-unit left margin keeps the start edge clear
            // where the start-aligned avatar sits.
            Grid.SetRow(stackLayout, 1);

            AnimateContentButton animateContentButton = new AnimateContentButton
            {
                HorizontalOptions = LayoutOptions.Start,
                BackgroundColor = Color.FromArgb("#FFE5E5")
            };
            Grid.SetColumn(animateContentButton, 1);
            animateContentButton.Style = (Style)FindResource("DialogVoiceMessageStyle");

            ImagesPlayer imagesPlayer = new ImagesPlayer
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(5d)
            };
            // The player's playing state follows the item's IsPlayingVoice. Its items are three
            // image file names passed as one comma-separated string.
            imagesPlayer.SetBinding(ImagesPlayer.IsPlayingProperty, nameof(AIChatHistoryItem.IsPlayingVoice));
            imagesPlayer.SetValue(ImagesPlayer.ItemsProperty, "voice1.png,voice2.png,voice3.png");
            // The player becomes the button's content through the Border content property.
            animateContentButton.SetValue(Border.ContentProperty, imagesPlayer);
            stackLayout.Children.Add(animateContentButton);

            RichBorder richBorder = new RichBorder
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Fill,
                Stroke = new SolidColorBrush(Color.FromArgb("#FFE5E5")),
                BackgroundColor = Color.FromArgb("#FFF0F0"),
                Padding = new Thickness(3d)
            };
            // The bubble is drawn flat, with a 10-unit corner radius set on the next line.
            richBorder.SetValue(RichBorder.HasShadowProperty, false);
            richBorder.SetValue(RichBorder.CornerRadiusProperty, new CornerRadius(10d));

            Microsoft.Maui.Controls.Label label = new Microsoft.Maui.Controls.Label
            {
                Margin = new Thickness(5d),
                FontSize = 14d,
                HorizontalOptions = LayoutOptions.Start
            };
            // The text comes from the bound item's TextContent.
            label.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, nameof(AIChatHistoryItem.TextContent));
            label.TextColor = (Color)FindResource("Gray600");
            richBorder.SetValue(Border.ContentProperty, label);
            stackLayout.Children.Add(richBorder);

            grid.Children.Add(stackLayout);
            viewCell.View = grid;
            return viewCell;
        }

        /// <summary>
        /// Returns the first value found for the key, searching parentValues first and then
        /// application resources.
        /// </summary>
        private object FindResource(string key)
        {
            if (parentValues != null)
            {
                foreach (object parent in parentValues)
                {
                    // Entries that are not visual elements, or that have no resources, are
                    // skipped. The first element holding the key wins, so earlier entries take
                    // precedence over later ones.
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                    {
                        return value;
                    }
                }
            }

            // Application resources are the fallback when no entry in parentValues holds the key.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue))
            {
                return appValue;
            }

            // A key found nowhere fails loudly instead of returning null. Without this, the casts
            // at the call sites would produce a null style or brush.
            throw new KeyNotFoundException("StaticResource not found for key " + key);
        }
    }
}
