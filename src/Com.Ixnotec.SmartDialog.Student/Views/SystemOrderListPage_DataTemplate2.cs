/*
 * Binds one list item whose BindingContext is a GoodsItem, keeping label4's Text equal to
 * ItemTotalPrice formatted by CommonUtils.GetDisplayPrice. Initialize finds the label, listens for
 * BindingContextChanged and binds the current item; each later context change tears down the old
 * bindings before binding the new item. The nested bindings class holds the label owner and the
 * item. Its trackings class subscribes to the item's PropertyChanged but holds the bindings only
 * through a weak reference.
 */
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.Utils;

namespace Com.Ixnotec.SmartDialog.Student.Views;

internal class SystemOrderListPage_DataTemplate2 : CompiledBindings.MAUI.IGeneratedDataTemplate
{
    private Label label4 = null!;
    private SystemOrderListPage_DataTemplate2_Bindings_rootElement Bindings_rootElement = new SystemOrderListPage_DataTemplate2_Bindings_rootElement();

    public void Initialize(Element rootElement)
    {
			label4 = rootElement.FindByName<Label>("label4");
			rootElement.BindingContextChanged += rootElement_BindingContextChanged;
			if (rootElement.BindingContext is GoodsItem dataRoot)
			{
				Bindings_rootElement.Initialize(this, dataRoot);
			}
    }

    public void Cleanup(Element rootElement)
    {
			rootElement.BindingContextChanged -= rootElement_BindingContextChanged;
			Bindings_rootElement.Cleanup();
    }

    void rootElement_BindingContextChanged(object? sender, EventArgs e)
    {
			Bindings_rootElement.Cleanup();
			// Any context that is not a GoodsItem leaves the label unbound after the cleanup
			// above.
			if (((Element)sender!).BindingContext is GoodsItem dataRoot)
			{
				Bindings_rootElement.Initialize(this, dataRoot);
			}
    }
		private class SystemOrderListPage_DataTemplate2_Bindings_rootElement
		{
			private SystemOrderListPage_DataTemplate2? _targetRoot;
			private GoodsItem? _dataRoot;
			private SystemOrderListPage_DataTemplate2_BindingsTrackings_rootElement? _bindingsTrackings;
			public void Initialize(SystemOrderListPage_DataTemplate2 targetRoot, GoodsItem dataRoot)
			{
				_targetRoot = targetRoot;
				_dataRoot = dataRoot;
            
				// A new trackings object is created on every Initialize, so its weak reference
				// always points at these bindings.
				_bindingsTrackings = new SystemOrderListPage_DataTemplate2_BindingsTrackings_rootElement(this);
				// Update runs before subscribing so the label shows the current price at once.
				Update();
				_bindingsTrackings.SetPropertyChangedEventHandler0(dataRoot);
			}

			public void Cleanup()
			{
				// _targetRoot is null before Initialize and after a previous Cleanup, so repeated
				// calls, such as the one in the context-change handler, do nothing.
				if (_targetRoot is null)
				{
					return;
				}

				_bindingsTrackings!.Cleanup();
				_dataRoot = null;
				_targetRoot = null;
			}
            public void Update()
		    {
			    var dataRoot = _dataRoot!;
				Update0_ItemTotalPrice(dataRoot);
		    }
			private void Update0_ItemTotalPrice(GoodsItem value)
			{
			    _targetRoot!.label4.Text = CommonUtils.GetDisplayPrice(value.ItemTotalPrice);
			}
            private class SystemOrderListPage_DataTemplate2_BindingsTrackings_rootElement
			{
				private System.WeakReference _bindingsWeakRef;
				private System.ComponentModel.INotifyPropertyChanged? _propertyChangeSource0;
				public SystemOrderListPage_DataTemplate2_BindingsTrackings_rootElement(SystemOrderListPage_DataTemplate2_Bindings_rootElement bindings)
				{
					_bindingsWeakRef = new System.WeakReference(bindings);
				}

            public void Cleanup()
			{
				// Passing null removes the handler from the currently tracked item.
				SetPropertyChangedEventHandler0(null);
			}
			public void SetPropertyChangedEventHandler0(GoodsItem? value)
			{
				// The ref field lets the helper replace the stored source along with its handler.
				CompiledBindings.MAUI.CompiledBindingsHelper.SetPropertyChangedEventHandler(ref _propertyChangeSource0, value, OnPropertyChanged0);
			}
				private void OnPropertyChanged0(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
				{
					var bindings = CompiledBindings.MAUI.CompiledBindingsHelper.TryGetBindings<SystemOrderListPage_DataTemplate2_Bindings_rootElement>(ref _bindingsWeakRef, Cleanup);
					// If the bindings object can no longer be reached through the weak reference,
					// the change is ignored.
					if (bindings == null)
						return;
					GoodsItem value = (GoodsItem)sender!;
					// An empty or null PropertyName means all properties changed under
					// INotifyPropertyChanged, so the price is refreshed then too.
					if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "ItemTotalPrice")
					{
					    bindings.Update0_ItemTotalPrice(value);
					}
				}
			}
		}
}
