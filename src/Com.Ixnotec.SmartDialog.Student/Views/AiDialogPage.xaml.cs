/*
 * Shows the chat in a list by mirroring the view model's Messages into the page's own ChatHistorys
 * collection, with message cells built in code and chosen per item type by
 * DialogItemTemplateSelector. When the binding context changes, the page detaches from the
 * previous view model, clears the list, syncs its controls to the new view model's IsRecording,
 * IsReady and IsEditing values, and then subscribes to property and collection changes. Additions
 * to Messages are inserted into ChatHistorys at the same index; any other change rebuilds the
 * whole list. The view model scrolls the list through the ScrollList callback, and recording is
 * driven by the press and release handlers.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Com.Ixnotec.SmartDialog.Student.Controls;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.Utils;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using CommunityToolkit.Maui.Core.Platform;
using Microsoft.Maui.Controls.Internals;
using Syncfusion.Maui.Core;

namespace Com.Ixnotec.SmartDialog.Student.Views;

[NavigationPagePresentation]
public partial class AiDialogPage : BasePage<AiDialogViewModel>
{
    /// <summary>
    /// The view model whose PropertyChanged and Messages.CollectionChanged handlers are attached,
    /// kept so those handlers can be detached from the same instance on the next binding context
    /// change; null whenever the context is not an AiDialogViewModel.
    /// </summary>
    private AiDialogViewModel _boundViewModel;

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        // Detaching first stops a replaced view model from pushing state or messages into this
        // page; otherwise both the old and the new view model would feed ChatHistorys.
        if (_boundViewModel != null)
        {
            ((INotifyPropertyChanged)_boundViewModel).PropertyChanged -= OnBoundViewModelPropertyChanged;
            _boundViewModel.Messages.CollectionChanged -= Messages_CollectionChanged;
            _boundViewModel = null;
        }

        // Cleared so stale messages vanish immediately when the binding context changes.
        this.ChatHistorys.Clear();

        // The top row height is set again from CommonUtils.SafeTopMargin on every binding context
        // change.
        rowDefinition1.Height = CommonUtils.SafeTopMargin;

        // If the new context is not an AiDialogViewModel, including null, the page keeps an empty
        // list and has no subscriptions.
        if (BindingContext is AiDialogViewModel viewModel)
        {
            _boundViewModel = viewModel;
            // Controls are synced to the current values before subscribing, so the page is
            // consistent even if no property change is ever raised.
            UpdateAllStates(viewModel);
            ((INotifyPropertyChanged)viewModel).PropertyChanged += OnBoundViewModelPropertyChanged;
            // ReloadChatHistory copies the current messages and also attaches the
            // CollectionChanged handler, so no separate subscription is made here.
            ReloadChatHistory(viewModel);
        }
    }

    private void OnBoundViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (sender is not AiDialogViewModel viewModel)
        {
            return;
        }

        // A null or empty PropertyName means that any property may have changed, so every state is
        // refreshed; names other than the three listed are ignored.
        switch (e.PropertyName)
        {
            case null:
            case "":
                UpdateAllStates(viewModel);
                break;
            case "IsRecording":
                UpdateRecordingState(viewModel);
                break;
            case "IsEditing":
                UpdateEditingState(viewModel);
                break;
            case "IsReady":
                UpdateReadyState(viewModel);
                break;
        }
    }

    private void UpdateAllStates(AiDialogViewModel viewModel)
    {
        UpdateRecordingState(viewModel);
        UpdateReadyState(viewModel);
        UpdateEditingState(viewModel);
    }

    private void UpdateRecordingState(AiDialogViewModel viewModel)
    {
        // While recording, only animateImageButton2 is shown; otherwise animateContentButton2 and
        // animateImageButton1 are shown and animateImageButton2 is hidden, so exactly one of the
        // two image buttons is visible at a time.
        bool isRecording = viewModel.IsRecording;
        animateContentButton2.IsVisible = !isRecording;
        animateImageButton1.IsVisible = !isRecording;
        animateImageButton2.IsVisible = isRecording;
    }

    private void UpdateEditingState(AiDialogViewModel viewModel)
    {
        // grid1 is hidden while editing. Focus is only requested when editing starts; leaving
        // editing does not unfocus the editor.
        grid1.IsVisible = !viewModel.IsEditing;
        if (viewModel.IsEditing)
        {
            //开始编辑后聚焦到编辑器
            _editor.Focus();
        }
    }

    private void UpdateReadyState(AiDialogViewModel viewModel)
    {
        // When not ready, both image buttons are dimmed to half opacity; only their opacity
        // changes, and their visibility is left to UpdateRecordingState.
        double opacity = viewModel.IsReady ? 1d : 0.5;
        animateImageButton1.Opacity = opacity;
        animateImageButton2.Opacity = opacity;
    }

	public AiDialogPage()
	{
		// Must run first, because the named controls it creates (_listView, tagContainer and the
		// rest) are used below.
		InitializeComponent();
        // 对话列表: 用户、AI、自动翻译、标签四种模板
        _listView.ItemTemplate = new DialogItemTemplateSelector
        {
            UserTemplate = CreateUserVoiceMessageTemplate(),
            AiTemplate = CreateAiVoiceMessageTemplate(),
            TransTemplate = new DataTemplate(new TransItemTemplate { root = this, parentValues = new object[] { this } }.LoadDataTemplate),
            TagLabelTemplate = new DataTemplate(CreateTagLabelCell),
        };
        // The list shows the page's own ChatHistorys rather than the view model's Messages, so it
        // only changes through ReloadChatHistory and Messages_CollectionChanged.
        _listView.ItemsSource = ChatHistorys;
        // Each item in tagContainer is rendered by CreateChatTypeView; the container's items
        // source is not set here.
        BindableLayout.SetItemTemplate(tagContainer, new DataTemplate(CreateChatTypeView));
	}

    /// <summary>
    /// 列表显示的对话记录, 跟随视图模型的 Messages
    /// </summary>
    public ObservableCollection<AIChatHistoryItem> ChatHistorys { get; } = new();

    /// <summary>
    /// The handler is removed before copying so that it is never attached twice, since removing a
    /// handler that is not attached does nothing. The list is then rebuilt in order from the same
    /// item instances; for example, three messages give three identical entries in ChatHistorys.
    /// </summary>
    private void ReloadChatHistory(AiDialogViewModel viewModel)
    {
        viewModel.Messages.CollectionChanged -= Messages_CollectionChanged;
        ChatHistorys.Clear();
        foreach (var item in viewModel.Messages)
        {
            ChatHistorys.Add(item);
        }
        viewModel.Messages.CollectionChanged += Messages_CollectionChanged;
    }

    private void Messages_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // An Add with a known index inserts the new items at the same positions, which keeps both
        // collections aligned; for example, two items added at index 4 go to indexes 4 and 5.
        // Remove, Replace, Move, Reset, and an Add reported with index -1 all fall through to a
        // full reload.
        if (e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex >= 0)
        {
            var index = e.NewStartingIndex;
            foreach (AIChatHistoryItem item in e.NewItems)
            {
                ChatHistorys.Insert(index++, item);
            }
        }
        else if (sender is ObservableCollection<AIChatHistoryItem> && _boundViewModel != null)
        {
            ReloadChatHistory(_boundViewModel);
        }
    }

    protected override void OnViewModelSet()
    {
        base.OnViewModelSet();
        if (ViewModel is not null)
        {
            // The scroll callback is handed to the view model each time a view model is set on the
            // page.
            ViewModel.ScrollList = ScrollToRowIndex;
        }
    }

    private void ScrollToRowIndex(object item, bool showAnimation)
    {
        // The view model calls this through ScrollList; null items are ignored.
        if (item is not null)
        {
            //主线程才能生效
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // The last message is scrolled to the center, and any other item is scrolled only
                // far enough to be visible.
                _listView.ScrollTo(item, item == ViewModel.Messages.Last() ? ScrollToPosition.Center : ScrollToPosition.MakeVisible, showAnimation);
            });
        }
    }

    /// <summary>
    /// Handles the edit-complete button. It only hides the keyboard and leaves IsEditing unchanged.
    /// </summary>
    private void EditComplete_Tapped(object sender, EventArgs e)
    {
        //点击编辑完成按钮时,如果软键盘显示则隐藏软键盘
        if (_editor.IsSoftKeyboardShowing())
        {
            // The returned task is not awaited, so the handler returns before the keyboard has
            // finished hiding.
            _editor.HideKeyboardAsync(CancellationToken.None);
        }
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
    }

    private DataTemplate CreateUserVoiceMessageTemplate()
    {
        // Each use of the template builds new views for a user message. The content is a
        // right-aligned grid 300 wide, with the avatar in a 55-wide right column and a stack
        // holding the voice button above a text bubble that can be long-pressed.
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
            // The avatar spans both rows; the message column starts in the second, 15 units
            // lower.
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
            Grid.SetRowSpan(avatar, 2);
            grid.Children.Add(avatar);

            var stack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
            };
            Grid.SetRow(stack, 1);

            // Rotated 180 degrees, whereas the player in the AI template is not rotated.
            var voicePlayer = new ImagesPlayer
            {
                Rotation = 180,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(5),
            };
            voicePlayer.SetBinding(ImagesPlayer.IsPlayingProperty, nameof(AIChatHistoryItem.IsPlayingVoice));
            // The three animation frames are passed as a single comma-separated string, the same
            // as in the AI template.
            voicePlayer.SetValue(ImagesPlayer.ItemsProperty, "voice1.png,voice2.png,voice3.png");

            var voiceButton = new AnimateContentButton
            {
                StyleId = "animateContentButton1",
                BackgroundColor = Colors.White,
                HorizontalOptions = LayoutOptions.End,
                Style = FindResourceStyle("DialogVoiceMessageStyle"),
                Content = voicePlayer,
            };
            // The source is the page, so the command comes from the page's ViewModel, while the
            // "." parameter is the cell's own AIChatHistoryItem.
            voiceButton.SetBinding(AnimateContentButton.CommandProperty, new Binding("ViewModel.PlayVoiceCommand", source: this));
            voiceButton.SetBinding(AnimateContentButton.CommandParameterProperty, ".");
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
            // A long press on the user's text runs EditCommand with the message; the AI template
            // binds TranslateCommand here instead.
            effectsView.SetBinding(SfEffectsView.LongPressedCommandProperty, new Binding("ViewModel.EditCommand", source: this));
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

            var cell = new ViewCell { View = grid };
            // The generated bindings find the voice button by name in the cell's own scope.
            var nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);
            ((INameScope)nameScope).RegisterName("animateContentButton1", voiceButton);
            // This is applied after the name has been registered, so lookups in the cell's name
            // scope can find the voice button.
            CompiledBindings.MAUI.DataTemplateBindings.SetBindings(cell, new AiDialogPage_DataTemplate0());
            return cell;
        });
    }

    private Style FindResourceStyle(string key)
    {
        // The page resources are searched first and the application resources second. A missing
        // key or a value that is not a Style yields null, which leaves the control without a
        // style.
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


    private void SendButton_OnPressed(object sender, EventArgs e)
    {
        // Pressing starts recording and releasing stops it, so recording lasts as long as the
        // button is held; neither command gets a parameter.
        ViewModel.RecordCommand.Execute(null);
    }

    private void SendButton_OnReleased(object sender, EventArgs e)
    {
        ViewModel.StopRecordCommand.Execute(null);
    }

    private DataTemplate CreateAiVoiceMessageTemplate()
    {
        // Builds an AI message cell. It is left-aligned, and instead of using a grid column, the
        // message stack is offset 55 units from the left so that it clears the avatar.
        return new DataTemplate(() =>
        {
            var cell = new ViewCell();
            var nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);

            var rootGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 300,
                Margin = new Thickness(0, 10, 0, 10)
            };
            // The avatar spans both rows; the message stack in row 1 starts 15 units lower and
            // sits beside the avatar rather than level with its top.
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(15) });
            rootGrid.RowDefinitions.Add(new RowDefinition());

            var avatar = new ShapableAvatarView
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Stroke = Brush.Green,
                Style = FindResourceStyle("DialogAvatarStyle")
            };
            Grid.SetRowSpan(avatar, 2);
            rootGrid.Children.Add(avatar);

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
                Style = FindResourceStyle("DialogVoiceMessageStyle")
            };
            Grid.SetColumn(voiceButton, 1);

            var voicePlayer = new ImagesPlayer
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(5)
            };
            // The voice animation runs while the item's IsPlayingVoice is true.
            voicePlayer.SetBinding(ImagesPlayer.IsPlayingProperty, new Binding("IsPlayingVoice"));
            voicePlayer.SetValue(ImagesPlayer.ItemsProperty, "voice1.png,voice2.png,voice3.png");
            voiceButton.Content = voicePlayer;
            // Tapping the voice button runs the page view model's PlayVoiceCommand with this
            // message, the same as in the user template.
            voiceButton.SetBinding(AnimateContentButton.CommandProperty, new Binding("ViewModel.PlayVoiceCommand", source: this));
            voiceButton.SetBinding(AnimateContentButton.CommandParameterProperty, new Binding("."));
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
            // When IsTextContentVisible is false, the whole text frame is hidden and only the
            // voice button remains.
            textFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsTextContentVisible"));

            // Three auto-sized rows hold, from top to bottom, the message text, a dotted separator
            // and the translated text.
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
            // A long press on AI text runs TranslateCommand with the message, whereas the user
            // template runs EditCommand.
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

            // A dotted separator from x 1 to 235, drawn in dashes of one unit on and one unit off.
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
            ((INameScope)nameScope).RegisterName("line1", line1);
            textGrid.Children.Add(line1);

            var label1 = new Label
            {
                Margin = new Thickness(5),
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Colors.Gray
            };
            Grid.SetRow(label1, 2);
            // Shows the item's TranslateContent under the separator.
            label1.SetBinding(Label.TextProperty, new Binding("TranslateContent"));
            ((INameScope)nameScope).RegisterName("label1", label1);
            textGrid.Children.Add(label1);

            textFrame.Content = textGrid;
            messageStack.Children.Add(textFrame);
            rootGrid.Children.Add(messageStack);

            cell.View = rootGrid;
            CompiledBindings.MAUI.DataTemplateBindings.SetBindings(cell, new AiDialogPage_DataTemplate1());
            return cell;
        });
    }



    private static Color? LookupColor(string key)
    {
        // Only the application resources are searched. A missing key or a value that is not a
        // Color returns null, which leaves the background of the separator line unset.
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
        // Tapping a tag runs the page view model's SelectChatTypeCommand, passing the
        // DialogTypeTag item bound to this view.
        tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewModel.SelectChatTypeCommand", source: this));
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        grid.GestureRecognizers.Add(tap);

        var image = new Image
        {
            Aspect = Aspect.AspectFit,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
        };
        // The image source comes from the tag's ItemTitleImage.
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
    /// <summary>
    /// Chooses the cell template from the AIChatHistoryItem's ItemType; a template that was never
    /// assigned is returned as null.
    /// </summary>
    protected override Microsoft.Maui.Controls.DataTemplate? OnSelectTemplate(object item, Microsoft.Maui.Controls.BindableObject container)
    {
        // Items that are not AIChatHistoryItem get no template.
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
        // Any ItemType value not matched above falls back to the AI template.
        return AiTemplate;
    }
}
