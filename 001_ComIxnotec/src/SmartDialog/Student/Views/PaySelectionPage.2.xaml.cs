using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using CompiledBindings.MAUI;
using System;
using System.ComponentModel;

namespace Com.Ixnotec.SmartDialog.Student.Views;
[XamlFilePath("Views\\PaySelectionPage.xaml")]
public partial class PaySelectionPage : BasePage<Com.Ixnotec.SmartDialog.Student.ViewModels.PaySelectionViewModel>
{

	private class PaySelectionPage_Bindings_this
	{
		private PaySelectionPage _targetRoot;
		private Com.Ixnotec.SmartDialog.Student.ViewModels.PaySelectionViewModel _dataRoot;
		private PaySelectionPage_BindingsTrackings_this _bindingsTrackings;
		public void Initialize(PaySelectionPage targetRoot, Com.Ixnotec.SmartDialog.Student.ViewModels.PaySelectionViewModel dataRoot)
		{
			_targetRoot = targetRoot;
			_dataRoot = dataRoot;
			_bindingsTrackings = new PaySelectionPage_BindingsTrackings_this(this);
			
			// Pushes the current values before subscribing, so the page is filled even if the view
			// model never raises PropertyChanged.
			Update();
			_bindingsTrackings.SetPropertyChangedEventHandler0(dataRoot);
			
		}

		public void Cleanup()
		{
			// A null target marks the bindings as already cleaned up, so calling this twice does
			// nothing.
			if (_targetRoot != null)
			{
				_bindingsTrackings.Cleanup();
				_dataRoot = null;
				_targetRoot = null;
			}
		}

		public PaySelectionPage_Bindings_this()
		{  }
		public void Update()
		{
			var root = _dataRoot;
			
			_targetRoot.rowDefinition1.Height = Com.Ixnotec.SmartDialog.Student.Utils.CommonUtils.SafeTopMargin;
				Update0(root);
		}
		
		private void Update0(Com.Ixnotec.SmartDialog.Student.ViewModels.PaySelectionViewModel value)
		{
			Update0_PriceInfo(value);
			Update0_SelectedType(value);
			Update0_AvailablePoints(value);
		}
		
		private void Update0_AvailablePoints(Com.Ixnotec.SmartDialog.Student.ViewModels.PaySelectionViewModel value)
		{
			var val0 = value.AvailablePoints;
				// Points can be spent only when the balance is positive; zero or negative balances
				// dim the control to 0.6 opacity.
				bool val1 = val0 > 0;
				_targetRoot._points.IsEnabled = val1;
				_targetRoot._points.Opacity = val1 ? 1d : 0.6d;
		}

		private void Update0_PriceInfo(Com.Ixnotec.SmartDialog.Student.ViewModels.PaySelectionViewModel value)
		{
			var val2 = value.PriceInfo;
				var val3 = val2?.DisRatio;
				var val4 = val3;
				// Hides the discount rows only when a price info exists with a ratio of exactly 1;
				// a null PriceInfo or null ratio leaves them visible.
				bool val5 = !(val4.GetValueOrDefault() == (double)1 && val4.HasValue);
				_targetRoot.stackLayout1.IsVisible = val5;
				// A missing ratio is shown as a discount of 0, and a missing price as 0 below, so
				// the labels are never left stale.
				_targetRoot.label2.Text = Com.Ixnotec.SmartDialog.Student.Utils.CommonUtils.GetDisplayDiscount(val3.GetValueOrDefault());
				_targetRoot.stackLayout2.IsVisible = val5;
				_targetRoot.label3.Text = Com.Ixnotec.SmartDialog.Student.Utils.CommonUtils.GetDisplayPrice(val2?.OriPrice ?? 0d);
				_targetRoot.label4.Text = Com.Ixnotec.SmartDialog.Student.Utils.CommonUtils.GetDisplayPrice(val2?.DisPrice ?? 0d);
		}

		private void Update0_SelectedType(Com.Ixnotec.SmartDialog.Student.ViewModels.PaySelectionViewModel value)
		{
			var val6 = value.SelectedType;
				_targetRoot._alipay.IsChecked = val6 == Com.Ixnotec.SmartDialog.Student.Models.PayType.Alipay;
				_targetRoot._wechat.IsChecked = val6 == Com.Ixnotec.SmartDialog.Student.Models.PayType.Wechat;
				// Each radio button is set from the single selected type, so at most one is
				// checked; an unlisted type clears all three.
				_targetRoot.radioButton1.IsChecked = val6 == Com.Ixnotec.SmartDialog.Student.Models.PayType.YiPay;
		}

		private class PaySelectionPage_BindingsTrackings_this
		{
			private System.WeakReference _bindingsWeakRef;
			private global::System.ComponentModel.INotifyPropertyChanged _propertyChangeSource0;
			
			public PaySelectionPage_BindingsTrackings_this(PaySelectionPage_Bindings_this bindings)
			{
				_bindingsWeakRef = new System.WeakReference(bindings);
			}
			
			public void Cleanup()
			{
				SetPropertyChangedEventHandler0(null!);
			}
			public void SetPropertyChangedEventHandler0(Com.Ixnotec.SmartDialog.Student.ViewModels.PaySelectionViewModel value)
			{
				CompiledBindingsHelper.SetPropertyChangedEventHandler(ref _propertyChangeSource0, value, OnPropertyChanged0);
			}
			
			private void OnPropertyChanged0(object? sender, global::System.ComponentModel.PropertyChangedEventArgs e)
			{
				// The tracker holds the bindings only weakly; once they are collected, this call
				// runs Cleanup and detaches from the view model, so the event never keeps the page
				// alive.
				PaySelectionPage_Bindings_this? bindings = CompiledBindingsHelper.TryGetBindings<PaySelectionPage_Bindings_this>(ref _bindingsWeakRef, Cleanup);
				if( bindings == null)
				{
					return;
				}
				var source = (Com.Ixnotec.SmartDialog.Student.ViewModels.PaySelectionViewModel)sender!;
				switch(e.PropertyName)
				{
				// A null or empty property name means every property may have changed, so all
				// three groups are refreshed.
				case null:
				case "":
					{
						bindings.Update0(source);
					}
					break;
				case "AvailablePoints":
					{
						bindings.Update0_AvailablePoints(source);
					}
					break;
				case "PriceInfo":
					{
						bindings.Update0_PriceInfo(source);
					}
					break;
				case "SelectedType":
					{
						bindings.Update0_SelectedType(source);
					}
					break;
				default:
					break;
				}
			}
		}
	}

}
