namespace Com.Ixnotec.SmartDialog.Student.Views;

using System;
using System.Collections.Generic;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Syncfusion.Maui.Popup;

[NavigationPagePresentation]
public partial class MyAccountPage : BasePage<ViewModels.MyAccountViewModel>
{
    public List<SelectableItem> CateList { get; set; } = new()
    {
        new() { Id = 1, Label = "设 置", Data = "setting_light.png", IsSelected = true },
        new() { Id = 2, Label = "充 值", Data = "recharge_dark.png" },
    };

    public MyAccountPage()
    {
        InitializeComponent();

        collectionView.ItemsSource = CateList;

        // Preselects the settings tab so the icons and visible section match its IsSelected flag
        // from the start.
        collectionView.SelectedItem = CateList[0];
    }

    public double CalculatedWidth
    {
        get
        {
            var displayInfo = DeviceDisplay.Current.MainDisplayInfo;
            // Converts the main display's pixel width to device-independent units, halves it and
            // subtracts 14; e.g. 1080 px at density 3 gives 360 / 2 - 14 = 166.
            var widthInDp = (displayInfo.Width / displayInfo.Density) / 2 - 14;
            return widthInDp;
        }
    }

    void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (e.PreviousSelection.Count > 0)
        {
            (e.PreviousSelection[0] as SelectableItem).IsSelected = false;
        }

        // Assumes a non-empty current selection; if the selection is cleared, indexing throws.
        var item = e.CurrentSelection[0] as SelectableItem;

        item.IsSelected = true;

        switch (item.Id)
        {
            case 1:
                _setting.IsVisible = true;
                _recharge.IsVisible = false;
                // Each tab keeps a light icon only while selected, so both entries are reset here;
                // the indexes assume settings is first and top-up second in CateList.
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
        ViewModel.ConfirmCommand.Execute(null);
    }

    void Entry_Completed(object sender, EventArgs e)
    {
        // Dropping focus raises Unfocused, so the name is confirmed through a single path.
        nameEntry.Unfocus();
    }

    void LevelInfo_Tapped(object sender, EventArgs e)
    {
        levelPopup.ShowRelativeToView(levelInfoBtn, PopupRelativePosition.AlignBottomLeft);
    }
}
