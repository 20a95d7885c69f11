/*
 * Sizes the popup and its poster from the main display and saves the poster to the device gallery.
 * Saving captures the snapshot view to a timestamped temporary cache file, requests storage-write
 * permission, hands the file to the media gallery, then shows a toast and closes. Any failure
 * shows an alert with the exception message, and the temporary file is deleted in every case.
 */
using Com.Ixnotec.SmartDialog.Student.Core;
using Com.Ixnotec.SmartDialog.Student.Services;
using CommunityToolkit.Maui.Core;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.IO;

namespace Com.Ixnotec.SmartDialog.Student.Views;

[NavigationPagePresentation]
public partial class MyPosterPopup : PopupBasePage<ViewModels.MyPosterViewModel>
{
    public MyPosterPopup()
    {
        InitializeComponent();
        CanBeDismissedByTappingOutsideOfPopup = true;
    }

    public double CalculatedWidth
    {
        get
        {
            var mainDisplayInfo = DeviceDisplay.Current.MainDisplayInfo;
            // Dividing by Density turns physical pixels into device-independent units; for
            // example, 1080 px at density 3 gives 360 × 0.8 = 288.
            return mainDisplayInfo.Width / mainDisplayInfo.Density * 0.8;
        }
    }
    public double CalculatedHeight
    {
        get
        {
            var mainDisplayInfo = DeviceDisplay.Current.MainDisplayInfo;
            return mainDisplayInfo.Height / mainDisplayInfo.Density * 0.6;
        }
    }

    /// <summary>
    /// The poster sizes derive from the popup sizes, so they follow the display too.
    /// </summary>
    public double PosterWidth => CalculatedWidth * 0.7;
    public double PosterHeight => CalculatedHeight * 0.65;

    private async void SaveTapped(object sender, EventArgs e)
    {
        var fileService = AppService.GetService<ILocalFileService>();
        var filePath = fileService.GetCacheFilePath("myposter_" + DateTime.Now.ToString("yyMMddHHmmss") + ".jpg", "temp");
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
        try
        {
            // A failed snapshot throws a short code, which ends up in the alert text.
            if (!this.snapshotView.Snapshot(filePath)) throw new Exception("01");
            var permissionService = AppService.GetService<IPermissionService>();
            if (!(await permissionService.CheckAndRequestPermission<Microsoft.Maui.ApplicationModel.Permissions.StorageWrite>("需要获取相册存储权限保存海报"))) throw new Exception("获取权限失败");
            await NativeMedia.MediaGallery.SaveAsync(NativeMedia.MediaFileType.Image, filePath);
            var toast = AppService.GetService<IToastService>();
            toast.ShowNormal("保存至相册成功");
            // The popup closes only on success and stays open after a failure.
            await base.CloseAsync();
        }
        catch (Exception ex)
        {
            var alertService = AppService.GetService<IAlertService>();
            await alertService.DisplayAlertAsync("", "保存失败(" + ex.Message + ")", "OK");
        }
        finally
        {
            File.Delete(filePath);
        }
    }
}
