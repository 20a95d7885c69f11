using System;
using System.ComponentModel;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.Utils;
using Com.Ixnotec.SmartDialog.Student.ViewModels;

namespace Com.Ixnotec.SmartDialog.Student.Views;

[NavigationPagePresentation]
public partial class MyAccountPage : BasePage<MyAccountViewModel>
{
    private MyAccountViewModel _trackedViewModel;

    public MyAccountPage()
    {
        InitializeComponent();
        rowDefinition1.Height = CommonUtils.SafeTopMargin;
        label1.Text = CommonUtils.MaskPhoneNumber(null);
        BindingContextChanged += OnPageBindingContextChanged;
        TrackViewModel(BindingContext as MyAccountViewModel);
    }

    private void OnPageBindingContextChanged(object sender, EventArgs e)
    {
        TrackViewModel(BindingContext as MyAccountViewModel);
    }

    private void TrackViewModel(MyAccountViewModel viewModel)
    {
        // Unhooking the previous view model keeps a replaced one from still driving this page and
        // stops the page being held by it.
        if (_trackedViewModel != null)
        {
            ((INotifyPropertyChanged)_trackedViewModel).PropertyChanged -= OnViewModelPropertyChanged;
        }

        _trackedViewModel = viewModel;

        // A null context leaves nothing tracked and the page as it was.
        if (viewModel != null)
        {
            rowDefinition1.Height = CommonUtils.SafeTopMargin;
            label1.Text = CommonUtils.MaskPhoneNumber(null);
            UpdatePointsWarning(viewModel);
            ((INotifyPropertyChanged)viewModel).PropertyChanged += OnViewModelPropertyChanged;
        }
    }

    private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // A null or empty property name means all properties changed, so the warning is
        // re-evaluated then as well as on its own change.
        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "PointsWarning")
        {
            UpdatePointsWarning((MyAccountViewModel)sender);
        }
    }

    private void UpdatePointsWarning(MyAccountViewModel viewModel)
    {
        // The notice shows only while the warning has text; null or empty hides it.
        label2.IsVisible = !string.IsNullOrEmpty(viewModel.PointsWarning);
    }
}
