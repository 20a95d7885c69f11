using System;
using System.Net.WebSockets;
using System.Text.Json;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Media;
using Com.Ixnotec.SmartDialog.Student.Controls;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.Utils;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Newtonsoft.Json;
using RestSharp;
using Microsoft.Maui.Media;
using Syncfusion.Maui.ListView;
using Microsoft.Maui.Layouts;
using Android.App;
using Android.Content;
using Android.Content.Res;
using static Android.Media.Midi.MidiDeviceService;
using Android.Runtime;
using View = Microsoft.Maui.Controls.View;
using Microsoft.Maui.Dispatching;
using Android.Graphics;
using Java.Lang;
using Java.Util;
using ContentView = Microsoft.Maui.Controls.ContentView;
using NuiListener = Com.Ixnotec.AliyunNuiSDK.Droid.NuiListener;
using Microsoft.Maui.Controls.Internals;
using Syncfusion.Maui.Core;

namespace Com.Ixnotec.SmartDialog.Student.Views;

[NavigationPagePresentation]
public partial class AiDialogPage : BasePage<AiDialogViewModel>  
{

    private void SendButton_OnPressed(object sender, EventArgs e)
    {
        ViewModel.RecordCommand.Execute(null);
    }

    private void SendButton_OnReleased(object sender, EventArgs e)
    {
        ViewModel.StoptRecordCommand.Execute(null);
    }

    /// <summary>
    /// Builds the cell for one AI chat message: avatar in row 0, and in row 1 a voice bubble above
    /// a text bubble holding the text, a dotted divider and the translation. Bindings other than
    /// the translate command resolve against the message item, not the page.
    /// </summary>
    private DataTemplate CreateAiVoiceMessageTemplate()
    {
        return new DataTemplate(() =>
        {
            var cell = new ViewCell();
            // Each cell gets its own name scope so "line1" and "label1" can be registered once per
            // cell; sharing the page scope would make the second recycled cell's registration
            // collide with the first.
            var nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);

            var rootGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 300,
                Margin = new Thickness(0, 10, 0, 10)
            };
            // The fixed 15-unit first row holds only the avatar's top, so the message stack in row
            // 1 starts 15 units lower and sits beside the avatar rather than level with its top.
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(15) });
            rootGrid.RowDefinitions.Add(new RowDefinition());

            var avatar = new ShapableAvatarView
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Stroke = Brush.Green,
                Style = FindStyle("DialogAvatarStyle")
            };
            rootGrid.Children.Add(avatar);

            // The 55-unit left margin keeps the bubbles clear of the avatar, since both share the
            // root grid's single column.
            var messageStack = new StackLayout
            {
                Margin = new Thickness(55, 0, 0, 0),
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(messageStack, 1);

            var voiceButton = new AnimateContentButton
            {
                HorizontalOptions = LayoutOptions.Start,
                BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb("#DCF0DC"),
                Style = FindStyle("DialogVoiceMessageStyle")
            };
            // The root grid has no column definitions, so this column setting has no effect on
            // layout; the button's position comes from the stack.
            Grid.SetColumn(voiceButton, 1);

            var voicePlayer = new ImagesPlayer
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(5)
            };
            // The animation runs while the message's IsPlayingVoice is true, so playback state
            // must be raised on the item for the bubble to animate.
            voicePlayer.SetBinding(ImagesPlayer.IsPlayingProperty, new Binding("IsPlayingVoice"));
            // Frames are given as one comma-separated string of image file names, played in the
            // listed order.
            voicePlayer.SetValue(ImagesPlayer.ItemsProperty, "voice1.png,voice2.png,voice3.png");
            voiceButton.Content = voicePlayer;
            messageStack.Children.Add(voiceButton);

            var textFrame = new Frame
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Fill,
                HasShadow = false,
                BorderColor = Microsoft.Maui.Graphics.Color.FromArgb("#DCF0DC"),
                BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb("#E6F0E1"),
                CornerRadius = 10,
                Padding = new Thickness(3),
                Margin = new Thickness(0, 0, 0, 0),
                Shadow = new Shadow
                {
                    Radius = 1,
                    Offset = new Microsoft.Maui.Graphics.Point(2, 2),
                    Brush = Brush.Black,
                    Opacity = 0.9f
                }
            };
            // The whole text bubble, divider and translation included, hides when
            // IsTextContentVisible is false.
            textFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTextContentVisible"));

            var textGrid = new Grid();
            textGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            textGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            textGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var effectsView = new SfEffectsView
            {
                Margin = new Thickness(1, 1, 2.5, 1),
                LongPressEffects = SfEffects.Scale,
                BackgroundColor = Colors.Transparent
            };
            // The command lives on the page's view model, so its source is the page itself; the
            // parameter below is the message item, giving the command the message to translate.
            effectsView.SetBinding(SfEffectsView.LongPressedCommandProperty, new Binding("ViewModel.TranslateCommand", source: this));
            effectsView.SetBinding(SfEffectsView.LongPressedCommandParameterProperty, new Binding("."));

            var textLabel = new Label
            {
                Margin = new Thickness(5, 3),
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Colors.Gray
            };
            textLabel.SetBinding(Label.TextProperty, new Binding("TextContent"));
            effectsView.Content = textLabel;
            textGrid.Children.Add(effectsView);

            // The divider is fixed at 234 units long (X1 = 1 to X2 = 235), independent of the
            // bubble width, so wide text may extend past it. Dash array {1, 1} at thickness 1.5
            // gives 1.5-unit dashes and gaps, which reads as dots.
            var line1 = new Microsoft.Maui.Controls.Shapes.Line
            {
                Margin = new Thickness(2, 5),
                X1 = 1,
                X2 = 235,
                HeightRequest = 1.5,
                Stroke = new SolidColorBrush(Microsoft.Maui.Graphics.Color.FromArgb("#444444")),
                StrokeThickness = 1.5,
                StrokeDashArray = new DoubleCollection { 1, 1 },
                StrokeDashOffset = 5
            };
            Grid.SetRow(line1, 1);
            nameScope.RegisterName("line1", line1);
            textGrid.Children.Add(line1);

            var label1 = new Label
            {
                Margin = new Thickness(5),
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Colors.Gray
            };
            Grid.SetRow(label1, 2);
            label1.SetBinding(Label.TextProperty, new Binding("TranslateContent"));
            nameScope.RegisterName("label1", label1);
            textGrid.Children.Add(label1);

            textFrame.Content = textGrid;
            messageStack.Children.Add(textFrame);
            rootGrid.Children.Add(messageStack);

            cell.View = rootGrid;
            return cell;
        });
    }

    /// <summary>
    /// Looks in the page's resources first, then the application's; returns null when the key is
    /// missing or the value is not a Style, leaving the control's default style.
    /// </summary>
    private Style FindStyle(string key)
    {
        if (Resources.TryGetValue(key, out var value)
            || Microsoft.Maui.Controls.Application.Current?.Resources.TryGetValue(key, out value) == true)
        {
            return value as Style;
        }

        return null;
    }

}
