/*
 * Fills a price span in an unpaid-order row from its UnpaidOderInfo, passing OrderPrice through
 * CommonUtils.GetDisplayPrice. Initialize finds the span by name, subscribes to
 * BindingContextChanged and starts the nested bindings object when the context is an
 * UnpaidOderInfo. A context change cleans up the old bindings before starting new ones, so only
 * the current order is watched. The bindings object sets the text once and resets it whenever the
 * order raises PropertyChanged for OrderPrice or for all properties.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Com.Ixnotec.SmartDialog.Student.Views
{
	class PaySelectionPage_DataTemplate0 : global::CompiledBindings.MAUI.IGeneratedDataTemplate
	{
		private global::Microsoft.Maui.Controls.Span span1;

		public void Initialize(global::Microsoft.Maui.Controls.Element rootElement)
		{
			// The span must be resolved before the bindings run, because Update writes its Text.
			this.span1 = rootElement.FindByName<global::Microsoft.Maui.Controls.Span>("span1");
			rootElement.BindingContextChanged += rootElement_BindingContextChanged;

			// When the context is not an UnpaidOderInfo, the span keeps whatever text it had.
			if (rootElement.BindingContext is global::Com.Ixnotec.SmartDialog.Student.Models.UnpaidOderInfo ctx)
			{
				this.Bindings_rootElement.Initialize(this, ctx);
			}
		}

		public void Cleanup(Microsoft.Maui.Controls.Element rootElement)
		{
			rootElement.BindingContextChanged -= rootElement_BindingContextChanged;
			this.Bindings_rootElement.Cleanup();
		}

		private void rootElement_BindingContextChanged(object sender, global::System.EventArgs e)
		{
			// The old order's listener is removed first, so it can no longer rewrite this span.
			this.Bindings_rootElement.Cleanup();
			if (((global::Microsoft.Maui.Controls.Element)sender).BindingContext is global::Com.Ixnotec.SmartDialog.Student.Models.UnpaidOderInfo ctx)
			{
				this.Bindings_rootElement.Initialize(this, ctx);
			}
		}

		private PaySelectionPage_DataTemplate0_Bindings_rootElement Bindings_rootElement = new PaySelectionPage_DataTemplate0_Bindings_rootElement();

		class PaySelectionPage_DataTemplate0_Bindings_rootElement
		{
			private PaySelectionPage_DataTemplate0 _targetRoot;
			private global::Com.Ixnotec.SmartDialog.Student.Models.UnpaidOderInfo _dataRoot;

			private BindingsTrackings_rootElement _bindingsTrackings;

			/// <summary>
			/// The text is set before subscribing, so it is correct even without any later change
			/// notification.
			/// </summary>
			public void Initialize(PaySelectionPage_DataTemplate0 targetRoot, global::Com.Ixnotec.SmartDialog.Student.Models.UnpaidOderInfo dataRoot)
			{
				_targetRoot = targetRoot;
				_dataRoot = dataRoot;

				_bindingsTrackings = new BindingsTrackings_rootElement(this);
				Update();
				_bindingsTrackings.SetPropertyChangedEventHandler0(dataRoot);
			}

			/// <summary>
			/// The early return covers a bindings object that was never initialized or was already
			/// cleaned up.
			/// </summary>
			public void Cleanup()
			{
				if (_targetRoot is null)
				{
					return;
				}

				_bindingsTrackings.Cleanup();

				_dataRoot = null;
				_targetRoot = null;
			}

			public void Update()
			{
				var value = this._dataRoot;
				this.Update0_OrderPrice(value);
			}

			private void Update0_OrderPrice(global::Com.Ixnotec.SmartDialog.Student.Models.UnpaidOderInfo value)
			{
				// The span shows the formatted result, not the raw OrderPrice value.
				this._targetRoot.span1.Text = global::Com.Ixnotec.SmartDialog.Student.Utils.CommonUtils.GetDisplayPrice(value.OrderPrice);
			}

			private class BindingsTrackings_rootElement
			{
				private global::System.WeakReference _bindingsWeakRef;

				private global::System.ComponentModel.INotifyPropertyChanged _propertyChangeSource0;

				public BindingsTrackings_rootElement(PaySelectionPage_DataTemplate0_Bindings_rootElement bindings)
				{
					// Weak so the order's event subscription does not hold the bindings object in
					// memory.
					this._bindingsWeakRef = new global::System.WeakReference(bindings);
				}

				public void Cleanup()
				{
					this.SetPropertyChangedEventHandler0(null);
				}

				public void SetPropertyChangedEventHandler0(global::Com.Ixnotec.SmartDialog.Student.Models.UnpaidOderInfo value)
				{
					global::CompiledBindings.MAUI.CompiledBindingsHelper.SetPropertyChangedEventHandler(ref _propertyChangeSource0, value, OnPropertyChanged0);
				}

				private void OnPropertyChanged0(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
				{
					// A null result means the bindings object is gone; Cleanup is given so the
					// listener can be removed.
					var bindings = global::CompiledBindings.MAUI.CompiledBindingsHelper.TryGetBindings<PaySelectionPage_DataTemplate0_Bindings_rootElement>(ref _bindingsWeakRef, Cleanup);
					if (bindings == null)
					{
						return;
					}

					var value = (global::Com.Ixnotec.SmartDialog.Student.Models.UnpaidOderInfo)sender;
					// A null or empty property name counts as a change to OrderPrice too.
					if(string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "OrderPrice")
					{
						bindings.Update0_OrderPrice(value);
					}
				}
			}
		}
	}
}
