using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.Utils;
using Com.Ixnotec.SmartDialog.Student.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Platform;
using Syncfusion.Maui.Popup;
using Syncfusion.Maui.Sliders;
using Syncfusion.Maui.Themes;
using System.ComponentModel;

namespace Com.Ixnotec.SmartDialog.Student.Views;

[NavigationPagePresentation]
public partial class AiDialogPage : BasePage<AiDialogViewModel>
{
    /// <summary>
    /// Holds the view model whose PropertyChanged this page is subscribed to, so the handler can be
    /// removed when the binding context changes and the old view model stops driving this page.
    /// </summary>
    private AiDialogViewModel _boundViewModel;

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        // Unsubscribe before anything else; otherwise a replaced view model would keep updating
        // these controls and keep the page referenced.
        if (_boundViewModel != null)
        {
            ((INotifyPropertyChanged)_boundViewModel).PropertyChanged -= OnBoundViewModelPropertyChanged;
            _boundViewModel = null;
        }

        rowDefinition1.Height = CommonUtils.SafeTopMargin;

        if (BindingContext is AiDialogViewModel viewModel)
        {
            _boundViewModel = viewModel;
            // Sync the controls before subscribing, since no change event fires for the values the
            // view model already holds.
            UpdateAllStates(viewModel);
            ((INotifyPropertyChanged)viewModel).PropertyChanged += OnBoundViewModelPropertyChanged;
        }
    }

    private void OnBoundViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (sender is not AiDialogViewModel viewModel)
        {
            return;
        }

        switch (e.PropertyName)
        {
            // A null or empty property name means all properties may have changed, so every state
            // is refreshed.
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
        bool isRecording = viewModel.IsRecording;
        animateContentButton2.IsVisible = !isRecording;
        animateImageButton1.IsVisible = !isRecording;
        animateImageButton2.IsVisible = isRecording;
    }

    private void UpdateEditingState(AiDialogViewModel viewModel)
    {
        grid1.IsVisible = !viewModel.IsEditing;
    }

    private void UpdateReadyState(AiDialogViewModel viewModel)
    {
        // Half opacity marks the record buttons as not ready; it does not disable them.
        double opacity = viewModel.IsReady ? 1d : 0.5;
        animateImageButton1.Opacity = opacity;
        animateImageButton2.Opacity = opacity;
    }
}
