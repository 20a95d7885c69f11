/*
 * Code-behind for an account page that shows a masked account number, switches between a settings
 * panel and a recharge panel through a two-item collection view, and shows or hides a
 * points-warning label from the view model. The constructor builds the tab list, gives the level
 * popup its template, and starts tracking the current binding context. Each later
 * BindingContextChanged moves the PropertyChanged subscription to the new view model, so at most
 * one view model is listened to at a time. Selecting a tab flips panel visibility and swaps each
 * tab's icon between its light and dark image.
 */
namespace Com.Ixnotec.SmartDialog.Student.Views;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.Utils;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Syncfusion.Maui.Popup;

[NavigationPagePresentation]
public partial class MyAccountPage : BasePage<MyAccountViewModel>
{
    /// <summary>
    /// The selection handler switches on Id 1 and 2 and also reaches items by index 0 and 1, so the
    /// order and count of these items must stay as they are; item 1 starts selected with its light
    /// icon.
    /// </summary>
    public List<SelectableItem> CateList { get; set; } = new()
    {
        new() { Id = 1, Label = "设 置", Data = "setting_light.png", IsSelected = true },
        new() { Id = 2, Label = "充 值", Data = "recharge_dark.png" },
    };

    public MyAccountPage()
    {
        InitializeComponent();
        rowDefinition1.Height = CommonUtils.SafeTopMargin;
        label1.Text = CommonUtils.MaskPhoneNumber(LoginInfo.Current?.UserInfo?.Account);
        // The page is passed in as a parent, so the template's resource lookup checks the page's
        // own resources before the application's.
        levelPopup.ContentTemplate = new DataTemplate(() => new LevelInfoTemplate(this).LoadDataTemplate());
        BindingContextChanged += OnPageBindingContextChanged;
        // Covers a binding context set before the event was hooked; if it is still null here,
        // nothing is subscribed until the event fires.
        TrackViewModel(BindingContext as MyAccountViewModel);

        collectionView.ItemsSource = CateList;

        collectionView.SelectedItem = CateList[0];
    }

    /// <summary>
    /// Kept so the handler can be detached from this view model when the binding context is
    /// replaced.
    /// </summary>
    private MyAccountViewModel _trackedViewModel;

    private void OnPageBindingContextChanged(object sender, EventArgs e)
    {
        TrackViewModel(BindingContext as MyAccountViewModel);
    }

    private void TrackViewModel(MyAccountViewModel viewModel)
    {
        // Detaching first stops a replaced view model from updating this page and avoids a double
        // subscription if the same instance is tracked again.
        if (_trackedViewModel != null)
        {
            ((INotifyPropertyChanged)_trackedViewModel).PropertyChanged -= OnViewModelPropertyChanged;
        }

        _trackedViewModel = viewModel;

        if (viewModel != null)
        {
            rowDefinition1.Height = CommonUtils.SafeTopMargin;
            label1.Text = CommonUtils.MaskPhoneNumber(LoginInfo.Current?.UserInfo?.Account);
            // Refreshes at once because the warning may already hold text before the subscription
            // exists.
            UpdatePointsWarning(viewModel);
            ((INotifyPropertyChanged)viewModel).PropertyChanged += OnViewModelPropertyChanged;
        }
    }

    private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // A null or empty property name signals that every property changed, so it is treated like
        // a PointsWarning change.
        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "PointsWarning")
        {
            UpdatePointsWarning((MyAccountViewModel)sender);
        }
    }

    private void UpdatePointsWarning(MyAccountViewModel viewModel)
    {
        // Null and empty both hide the label; any text shows it.
        label2.IsVisible = !string.IsNullOrEmpty(viewModel.PointsWarning);
    }

    public double CalculatedWidth
    {
        get
        {
            var displayInfo = DeviceDisplay.Current.MainDisplayInfo;
            // For example, a 1080 px wide display at density 3 gives 360 dp, half of that is 180,
            // and minus 14 the result is 166.
            var widthInDp = (displayInfo.Width / displayInfo.Density) / 2 - 14;
            return widthInDp;
        }
    }

    void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // PreviousSelection is empty on the first selection, so there is nothing to clear.
        if (e.PreviousSelection.Count > 0)
        {
            (e.PreviousSelection[0] as SelectableItem).IsSelected = false;
        }

        var item = e.CurrentSelection[0] as SelectableItem;

        item.IsSelected = true;

        // The chosen tab gets its light icon and the other tab its dark one; any other Id only
        // changes IsSelected.
        switch (item.Id)
        {
            case 1:
                _setting.IsVisible = true;
                _recharge.IsVisible = false;
                item.Data = "setting_light.png";
                CateList[1].Data = "recharge_dark.png";
                break;
            case 2:
                _setting.IsVisible = false;
                _recharge.IsVisible = true;
                CateList[0].Data = "setting_dark.png";
                item.Data = "recharge_light.png";
                break;
        }
    }

    void _entry_Unfocused(object sender, Microsoft.Maui.Controls.FocusEventArgs e)
    {
        // Each loss of focus commits through ConfirmCommand with a null parameter.
        ViewModel.ConfirmCommand.Execute(null);
    }

    void Entry_Completed(object sender, EventArgs e)
    {
        // Only removes focus; the commit then happens in an Unfocused handler such as
        // _entry_Unfocused.
        nameEntry.Unfocus();
    }

    void LevelInfo_Tapped(object sender, EventArgs e)
    {
        // Opens the popup anchored under the button and aligned to its left edge.
        levelPopup.ShowRelativeToView(levelInfoBtn, PopupRelativePosition.AlignBottomLeft);
    }

    private sealed partial class LevelInfoTemplate
    {
        /// <summary>
        /// Elements searched in order for resource keys, with the page first.
        /// </summary>
        private readonly object[] parentValues;

        public LevelInfoTemplate(params object[] parentValues)
        {
            this.parentValues = parentValues;
        }

        internal object LoadDataTemplate()
        {
            // Builds fresh content each time the template is instantiated: a fixed 110 by 70
            // border around a two-by-two grid, with captions in column 0 and bound values in
            // column 1.
            var border = new Border
            {
                BackgroundColor = (Color)FindResource("White"),
                WidthRequest = 110d,
                HeightRequest = 70d
            };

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
            Grid.SetRow(levelCaption, 0);
            grid.Children.Add(levelCaption);

            var levelValue = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(levelValue, 0);
            Grid.SetColumn(levelValue, 1);
            // The source is the LoginInfo.Current object read when this runs, so replacing Current
            // later does not rebind this label.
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
        /// Checks each parent that is a VisualElement, skipping other objects, then application
        /// resources; if no key matches it throws KeyNotFoundException, which stops the popup
        /// content from being built.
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
