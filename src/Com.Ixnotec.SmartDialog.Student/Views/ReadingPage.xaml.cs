/*
 * Sets up a reading page whose layout and sizing depend on device idiom and display metrics. Once
 * the view model is set, the page waits for the first ReadingInfo change and then adds the audio
 * player to its parent when the reading has audio. It scrolls the captured paragraph list to each
 * selected sentence. It also sizes the center grid from the screen dimensions.
 */
using Microsoft.Maui.Controls.Shapes;
namespace Com.Ixnotec.SmartDialog.Student.Views;

using System;
using Com.Ixnotec.SmartDialog.Student.Controls;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Services;
using Com.Ixnotec.SmartDialog.Student.ViewModels;

using Syncfusion.Maui.Core;

[NavigationPagePresentation]
public partial class ReadingPage : BasePage<ReadingViewModel>
{
	private ListView? contentListView;

	private const double PhoneTopLayoutHeight=65;
	private const double TabletTopLayoutHeight=75;

	public RowDefinitionCollection PageRowDefinitions
	{
		get 
		{
			// Each get builds a new collection: the safe top margin, then a fixed header row (75
			// on tablets, 65 otherwise), then a star row that takes the remaining height.
			return Microsoft.Maui.Devices.DeviceInfo.Idiom == Microsoft.Maui.Devices.DeviceIdiom.Tablet ? 
				new RowDefinitionCollection()
				{
					new RowDefinition(){Height=Utils.CommonUtils.SafeTopMargin},
					new RowDefinition(){Height=TabletTopLayoutHeight},
					new RowDefinition(){Height=GridLength.Star}
				} :
				new RowDefinitionCollection()
				{
					new RowDefinition(){Height=Utils.CommonUtils.SafeTopMargin},
					new RowDefinition(){Height=PhoneTopLayoutHeight},
					new RowDefinition(){Height=GridLength.Star}
				};
		}
	}
	public ReadingPage()
	{
		InitializeComponent();
	}

	protected override void OnViewModelSet()
	{
		base.OnViewModelSet();
		this.ViewModel.PropertyChanged += this.ViewModel_PropertyChanged;
		// Assignment replaces any earlier callback instead of adding to it.
		this.ViewModel.SelectedSentenceChanged = ViewModelSelectedSentenceChanged;
	}

	private void ViewModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e.PropertyName == nameof(ViewModel.ReadingInfo))
		{
			// Unsubscribes on the first ReadingInfo change, so the player is added to the parent
			// at most once.
			this.ViewModel.PropertyChanged -= this.ViewModel_PropertyChanged;
			if (ViewModel.ReadingInfo.HasAudio)
			{
				MainThread.BeginInvokeOnMainThread(() =>
				{
					Parent.Add(ViewModel.Player);
				});
			}
		}
	}

	void ViewModelSelectedSentenceChanged(Paragraph selected)
	{
		MainThread.BeginInvokeOnMainThread(() =>
		{
			// contentListView stays null until ParagraphsView_Loaded runs, so a selection made
			// before then causes no scroll.
			contentListView?.ScrollTo(selected, ScrollToPosition.Center, true);
		});
	}

	private void CenterGrid_SizeChanged(object sender, EventArgs e)
	{
		var display=DeviceDisplay.Current.MainDisplayInfo;
		var topMargin=Microsoft.Maui.Devices.DeviceInfo.Idiom == Microsoft.Maui.Devices.DeviceIdiom.Tablet ? TabletTopLayoutHeight : PhoneTopLayoutHeight;
		// For example, a 2340 px display at density 3 is 780 units tall; on a phone,
		// (780-65)*0.382-60 ≈ 213.13.
		var height=((display.Height/display.Density-topMargin)*0.382-20-40);
		var width = display.Width / display.Density - 40;
		// With a 1080 px width, (360-40)*2/3 ≈ 213.33, so the smaller value (213.13) is used.
		var trueHeight = (width / 3.0 * 2 >height) ? height : width / 3.0 * 2;
		(sender as Grid).HeightRequest = trueHeight;
	}

	private void ParagraphsView_Loaded(object sender, EventArgs e)
	{
		if (sender is ListView listView)
		{
			this.contentListView = listView;
			// 取消事件注册
			listView.Loaded -= ParagraphsView_Loaded;
		}
		
	}
}
