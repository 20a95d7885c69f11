/*
 * Builds the visual tree of one chat-history row in code: a ViewCell holding a grid with an
 * avatar, and a stack with a voice-play button above a text bubble. The row's BindingContext is an
 * AIChatHistoryItem. IsPlayingVoice drives the animated player and TextContent fills the label.
 * Static resources are resolved through ProvideStaticResource, which appends parentValues to each
 * lookup chain. For that reason parentValues must be set before LoadDataTemplate runs. root must
 * be set too, since the voice button's command binds through it.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Xaml.Internals;
using Microsoft.Maui.Graphics;
using Com.Ixnotec.SmartDialog.Student.Controls;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.ViewModels;

namespace Com.Ixnotec.SmartDialog.Student.Views
{
    public partial class AiDialogPage : BasePage<AiDialogViewModel>
    {
        private sealed partial class TransItemTemplate
        {
            internal object LoadDataTemplate()
            {
                // Each call builds a fresh cell with its own name scope, so every row gets its own
                // controls. That scope is handed to every static-resource lookup below.
                var cell = new ViewCell();
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);

                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Start,
                    WidthRequest = 300d,
                    Margin = new Thickness(0d, 10d, 0d, 10d)
                };
                // Row 0 is a fixed 15-unit strip, and row 1 takes the rest. The avatar spans
                // both rows, and the content stack sits in row 1.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(15d) });
                grid.RowDefinitions.Add(new RowDefinition());

                var avatar = new ShapableAvatarView
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start
                };
                // Elements are listed from the target outward (avatar, grid, cell).
                // ProvideStaticResource then extends this chain with parentValues so the lookup
                // can reach resources defined above the template. The two numbers only become XML
                // line info for the lookup.
                avatar.Stroke = (Color)ProvideStaticResource("PrimaryWarning", Border.StrokeProperty, nameScope, 144, 96, avatar, grid, cell);
                avatar.Style = (Style)ProvideStaticResource("DialogAvatarStyle", VisualElement.StyleProperty, nameScope, 145, 46, avatar, grid, cell);
                // Spanning both rows lets the avatar sit beside the 15-unit top strip as well as
                // the content row.
                Grid.SetRowSpan(avatar, 2);
                grid.Children.Add(avatar);

                // The 55-unit left margin keeps the stack clear of the avatar, which shares the
                // grid's single column.
                var stack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(55d, 0d, 0d, 0d),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(stack, 1);

                var voiceButton = new AnimateContentButton
                {
                    HorizontalOptions = LayoutOptions.Start,
                    BackgroundColor = new Color(1f, 0.8980392f, 0.8980392f, 1f)
                };
                Grid.SetColumn(voiceButton, 1);
                voiceButton.Style = (Style)ProvideStaticResource("DialogVoiceMessageStyle", VisualElement.StyleProperty, nameScope, 149, 52, voiceButton, stack, grid, cell);

                var player = new ImagesPlayer
                {
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(5d)
                };
                // The getter returns (value, true) only for a non-null item. A null item yields
                // default, i.e. (false, false), so the binding reports no value. The handler pair
                // subscribes to IsPlayingVoice changes on the item itself.
                var isPlayingBinding = new BindingExtension
                {
                    Path = "IsPlayingVoice",
                    TypedBinding = new TypedBinding<AIChatHistoryItem, bool>(
                        item => item != null ? (item.IsPlayingVoice, true) : default,
                        (item, value) =>
                        {
                            // Writes back only when an item is present, so a cleared
                            // BindingContext is ignored rather than dereferenced.
                            if (item != null)
                                item.IsPlayingVoice = value;
                        },
                        new[] { new Tuple<Func<AIChatHistoryItem, object>, string>(item => item, "IsPlayingVoice") })
                };
                player.SetBinding(ImagesPlayer.IsPlayingProperty, ((IMarkupExtension<BindingBase>)isPlayingBinding).ProvideValue(null));
                // The animation frames are given as one comma-separated string of image names.
                player.SetValue(ImagesPlayer.ItemsProperty, "voice1.png,voice2.png,voice3.png");
                voiceButton.SetValue(Border.ContentProperty, player);
                // The command comes from root's view model rather than from the row item, because
                // each row's BindingContext is an AIChatHistoryItem. The "." binding then passes
                // that item as the command parameter.
                voiceButton.SetBinding(AnimateContentButton.CommandProperty, new Binding("ViewModel.PlayVoiceCommand", source: root));
                voiceButton.SetBinding(AnimateContentButton.CommandParameterProperty, new Binding("."));
                stack.Children.Add(voiceButton);

                var bubble = new RichBorder
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Fill,
                    BackgroundColor = new Color(1f, 0.9411765f, 0.9411765f, 1f)
                };
                // The shadow is off and the stroke is set from a fixed color, so the bubble's look
                // does not depend on any style resource.
                bubble.SetValue(RichBorder.HasShadowProperty, false);
                bubble.SetValue(Border.StrokeProperty, new SolidColorBrush(new Color(1f, 0.8980392f, 0.8980392f, 1f)));
                bubble.SetValue(RichBorder.CornerRadiusProperty, new CornerRadius(10d));
                bubble.SetValue(Border.PaddingProperty, new Thickness(3d));

                var label = new Label
                {
                    Margin = new Thickness(5d),
                    FontSize = 14d,
                    HorizontalOptions = LayoutOptions.Start
                };
                // This follows the same pattern as the IsPlayingVoice binding. A null item gives
                // (null, false), and changes to TextContent refresh the label.
                var textBinding = new BindingExtension
                {
                    Path = "TextContent",
                    TypedBinding = new TypedBinding<AIChatHistoryItem, string>(
                        item => item != null ? (item.TextContent, true) : default,
                        (item, value) =>
                        {
                            if (item != null)
                                item.TextContent = value;
                        },
                        new[] { new Tuple<Func<AIChatHistoryItem, object>, string>(item => item, "TextContent") })
                };
                label.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)textBinding).ProvideValue(null));
                // The chain here runs label, bubble, stack, grid, cell, matching the nesting built
                // so far.
                label.TextColor = (Color)ProvideStaticResource("Gray600", Label.TextColorProperty, nameScope, 157, 116, label, bubble, stack, grid, cell);
                bubble.SetValue(Border.ContentProperty, label);
                stack.Children.Add(bubble);
                grid.Children.Add(stack);

                // The grid is attached as the cell's view only after all its children exist.
                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Resolves a resource by key through StaticResourceExtension, using a small service
            /// provider. The combined array holds the given elements first and then parentValues,
            /// so entry 0 is the target and later entries are ever-outer parents. For example,
            /// three elements plus two parents give a five-entry chain. The same provider object
            /// serves both target and reference queries.
            /// </summary>
            private object ProvideStaticResource(string key, BindableProperty targetProperty, INameScope nameScope, int lineNumber, int linePosition, params object[] elements)
            {
                var objectAndParents = new object[elements.Length + parentValues.Length];
                Array.Copy(elements, objectAndParents, elements.Length);
                Array.Copy(parentValues, 0, objectAndParents, elements.Length, parentValues.Length);

                var valueTargetProvider = new SimpleValueTargetProvider(objectAndParents, targetProperty, nameScope);
                var serviceProvider = new XamlServiceProvider();
                serviceProvider.Add(typeof(IProvideValueTarget), valueTargetProvider);
                serviceProvider.Add(typeof(IReferenceProvider), valueTargetProvider);
                serviceProvider.Add(typeof(IXmlLineInfoProvider), new XmlLineInfoProvider(new XmlLineInfo(lineNumber, linePosition)));

                var extension = new StaticResourceExtension { Key = key };
                return ((IMarkupExtension)extension).ProvideValue(serviceProvider);
            }
        }

        private sealed partial class TransItemTemplate
        {
            /// <summary>
            /// Holds the ancestors outside the template that every static-resource lookup appends
            /// after the template's own elements.
            /// </summary>
            internal object[] parentValues;
            /// <summary>
            /// Holds the page whose ViewModel supplies PlayVoiceCommand for the voice button
            /// binding.
            /// </summary>
            internal AiDialogPage root;
        }
    }
}
