/*
 * Keeps the payment page's points control and price labels in step with its view model. On
 * construction and on each binding-context change, it unhooks the previous view model, refreshes
 * both areas from the new one and subscribes to its property changes, which then refresh only the
 * area whose property changed.
 */
using System.ComponentModel;
using Com.Ixnotec.Ai.TalkEasy.Dialogs;
using Com.Ixnotec.Ai.TalkEasy.Utils;
using Com.Ixnotec.Ai.TalkEasy.ViewModels;
using ZXing.Net.Maui;
using ZXing.Net.Maui.Controls;

namespace Com.Ixnotec.Ai.TalkEasy.Views;

public partial class PaySelectionPage : BasePage<PaySelectionViewModel>
{
	private PaySelectionViewModel? _boundViewModel;

	public PaySelectionPage()
	{
		InitializeComponent();
		rowDefinition1.Height = new Microsoft.Maui.GridLength(CommonUtils.SafeTopMargin);
		BindingContextChanged += PaySelectionPage_BindingContextChanged;
		// Called once directly so that a context already present at construction is applied
		// without waiting for a change event.
		PaySelectionPage_BindingContextChanged(this, EventArgs.Empty);
	}

	private void PaySelectionPage_BindingContextChanged(object? sender, EventArgs e)
	{
		// Detaching first stops a replaced view model from still updating this page.
		if (_boundViewModel != null)
		{
			_boundViewModel.PropertyChanged -= ViewModel_PropertyChanged;
		}
		_boundViewModel = BindingContext as PaySelectionViewModel;
		if (_boundViewModel != null)
		{
			UpdatePriceInfo(_boundViewModel);
			UpdateAvailablePoints(_boundViewModel);
			_boundViewModel.PropertyChanged += ViewModel_PropertyChanged;
		}
	}

	private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
	{
		if (sender is not PaySelectionViewModel viewModel)
		{
			return;
		}
		switch (e.PropertyName)
		{
			// A null or empty property name means all properties changed, so both areas refresh.
			case null:
			case "":
				UpdatePriceInfo(viewModel);
				UpdateAvailablePoints(viewModel);
				break;
			case nameof(PaySelectionViewModel.AvailablePoints):
				UpdateAvailablePoints(viewModel);
				break;
			case nameof(PaySelectionViewModel.PriceInfo):
				UpdatePriceInfo(viewModel);
				break;
		}
	}

	private void UpdateAvailablePoints(PaySelectionViewModel viewModel)
	{
		bool hasPoints = viewModel.AvailablePoints > 0;
		_points.IsEnabled = hasPoints;
		// For example, 0 points disables the control and dims it to 0.6 opacity.
		_points.Opacity = hasPoints ? 1d : 0.6;
	}

	private void UpdatePriceInfo(PaySelectionViewModel viewModel)
	{
		var priceInfo = viewModel.PriceInfo;
		double? disRatio = priceInfo?.DisRatio;
		// A ratio of 0.8 shows both discount rows and a ratio of 1 hides them. A missing PriceInfo
		// gives a null ratio, which is not equal to 1, so the rows show with values formatted from
		// 0.
		bool hasDiscount = disRatio != 1;
		stackLayout1.IsVisible = hasDiscount;
		label2.Text = CommonUtils.GetDisplayDiscount(disRatio.GetValueOrDefault());
		stackLayout2.IsVisible = hasDiscount;
		label3.Text = CommonUtils.GetDisplayPrice(priceInfo?.OriPrice ?? 0d);
		label4.Text = CommonUtils.GetDisplayPrice(priceInfo?.DisPrice ?? 0d);
	}
}
