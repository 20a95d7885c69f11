/*
 * Sets up the dialog page: the constructor builds the tag list's item template, loads the dialog
 * type tags into the view model and trims the content grid's height for the device. Both network
 * image buttons get a one-time elevation once their native handler exists, and each time the page
 * appears the experiment button state is refreshed and the shell flyout is locked.
 */
using Com.Ixnotec.Ai.TalkEasy.Models;
using Com.Ixnotec.Ai.TalkEasy.Controls;
using Com.Ixnotec.Ai.TalkEasy.Services;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using Syncfusion.Maui.Views;
using Microsoft.VisualBasic.CompilerServices;
using NativeMedia;
using Com.Ixnotec.Ai.TalkEasy.Utils;
using Com.Ixnotec.Ai.TalkEasy.Manager;
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Maui.Core.Extensions;
using Syncfusion.Maui.ListView;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using CommunityToolkit.Maui.Core.Handlers;


namespace Com.Ixnotec.Ai.TalkEasy.Views;

[NavigationPagePresentation]
public partial class AiDialogPage : BasePage<AiDialogViewModel>
{
        private INavigationDataContext _navigationDataContext;
        /// <summary>
        /// Static, so it is computed once from the main page's requested width: a width of 390
        /// gives (390 - 30) / 4 = 90 per tag.
        /// </summary>
        static double TagWidth = (Application.Current.MainPage.WidthRequest - 30) / 4;

        public AiDialogPage(INavigationDataContext navigationDataContext, DialogTypeListViewModel dialogTypeListViewModel)
        {
            InitializeComponent();
            this._navigationDataContext = navigationDataContext;
            BindingContext = this.ViewModel;
            if (this.ViewModel != null)
            {
                this.ViewModel.IsBusy = false;
                this.NetworkImage.HandlerChanged += NetworkImage_HandlerChanged;
                this.NetworkImage1.HandlerChanged += NetworkImage_HandlerChanged;
            }

            this.ViewModel.AvatarStart = false;
            // Each outer item becomes a horizontal SfListView whose entries are image buttons
            // sized to TagWidth.
            this.DialogTypeListView.ItemTemplate = new DataTemplate(
                              () => new Syncfusion.Maui.ListView.SfListView()
                              {
                                  BackgroundColor = null,
                                  Margin = new Thickness(-5, 0, -5, 0),
                                  ItemSize = 60,
                                  Orientation = Syncfusion.Maui.ListView.Orientation.Horizontal,
                                  ItemTemplate = new DataTemplate(
                                     () =>
                                     {
                                         var button = new AnimateImageButton
                                         {
                                             Aspect = Aspect.AspectFit,
                                             WidthRequest = TagWidth,
                                             Triggers =
                                                 {
                                                     new DataTrigger(typeof(AnimateImageButton))
                                                     {
                                                         // While an item's IsSelected is true, the source
                                                         // switches to the selected image, so Id 3 shows
                                                         // tag_3_sel.png instead of tag_3.png.
                                                         Binding = new Binding("IsSelected"),
                                                         Value = "True",
                                                         Setters = { new Setter { Property = ImageButton.SourceProperty, Value = new Binding("Id", stringFormat: "tag_{0}_sel.png") } }
                                                     },
                                                 }
                                         };
                                         button.SetBinding(ImageButton.SourceProperty, new Binding("Id", stringFormat: "tag_{0}.png"));
                                         // The source is the page, so the command comes from the
                                         // page's view model rather than the tag item, which is
                                         // passed as the parameter.
                                         button.SetBinding(ImageButton.CommandProperty, new Binding("ViewModel.SelectChatTypeCommand", source: this));
                                         button.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
                                         return button;
                                     })
                              });
            this.ViewModel.LoadDialogTypeTags(dialogTypeListViewModel);

            // Notch phones lose only 10 from the grid height; other phones lose 40.
            if (Common.IsNotchPhone == true)
            {
                DialogContentGrid.HeightRequest -= 10;
            }
            else
            {
                DialogContentGrid.HeightRequest -= 40;
            }
            
        }

        /// <summary>
        /// Shared by both network image buttons.
        /// </summary>
        private void NetworkImage_HandlerChanged(object? sender, EventArgs e)
        {
            if (sender is ImageButton button)
            {
                // Unsubscribing first means the elevation is applied only the first time a handler
                // is attached.
                button.HandlerChanged -= NetworkImage_HandlerChanged;

                if (button.Handler is IImageButtonHandler buttonHandler)
                {
                    // The native view's elevation lifts the button above neighbouring views.
                    buttonHandler.PlatformView.Elevation = 18;
                }
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing(); 
            // The task is discarded, so the page appears without waiting for the button state to
            // update.
            _ = ManageableExperimentPage.SetButtonStateAsync(this.ExperimentButton);
            // Keeps the flyout fixed open while this page is shown.
            Shell.Current.FlyoutBehavior = FlyoutBehavior.Locked;

          
        }
    }
