using AndroidX.RecyclerView.Widget;
using Android.Content.Res;
using Com.Ixnotec.Ai.TalkEasy.Constants;
using Com.Ixnotec.Ai.TalkEasy.DbEntity;
using Com.Ixnotec.Ai.TalkEasy.Interface;
using Com.Ixnotec.Ai.TalkEasy.Models;
using Com.Ixnotec.Ai.TalkEasy.Platforms.Android.Utils;
using Com.Ixnotec.Ai.TalkEasy.Platforms.Android.Views;
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.Utils;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Core.Platform;
using CommunityToolkit.Maui.Views;
using SkiaSharp;
using Syncfusion.Maui.Popup;



#if ANDROID
using Android.Runtime;
using AndroidX.AppCompat.App;
using Com.Ixnotec.Ai.TalkEasy.Platforms.Utils;
using Microsoft.Maui.Platform;
#endif
using AiDialogViewModel = Com.Ixnotec.Ai.TalkEasy.ViewModels.AiDialogViewModel;


namespace Com.Ixnotec.Ai.TalkEasy.Views;

[NavigationPagePresentation]
public partial class AiDialogPage : BasePage<AiDialogViewModel>
{
    
}
