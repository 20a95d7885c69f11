/*
 * Binds a GoodsItem to two controls in a recharge list row: label1 gets the display price of
 * Price, and customStepper1 is shown only when IsRenewal is false. Initialize looks up both
 * controls by name, hooks BindingContextChanged and starts the nested bindings when the context is
 * a GoodsItem. The bindings object writes both controls once, then a tracking object listens to
 * the item's PropertyChanged and refreshes only the control whose source property changed.
 * Changing the context clears the old bindings before new ones are built, and Cleanup undoes both
 * subscriptions.
 */
using CompiledBindings.MAUI;
using System;
using System.ComponentModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
namespace Com.Ixnotec.SmartDialog.Student.Views
{
    // Generated for: Com.Ixnotec.SmartDialog.Student.Views.RechargePage.DataTemplate0
    class RechargePage_DataTemplate0 : IGeneratedDataTemplate
    {
        Label label1;
        Com.Ixnotec.SmartDialog.Student.Controls.CustomStepper customStepper1;

        public void Initialize (Element rootElement)
        {
            this.label1 = rootElement.FindByName<Label> ("label1");
            this.customStepper1 = rootElement.FindByName<Com.Ixnotec.SmartDialog.Student.Controls.CustomStepper> ("customStepper1");
            rootElement.BindingContextChanged += rootElement_BindingContextChanged;
            // A context of any other type, or null, leaves both controls as they are until a
            // GoodsItem arrives.
            if (rootElement.BindingContext is Com.Ixnotec.SmartDialog.Student.Models.GoodsItem dataRoot) {
                Bindings_rootElement.Initialize (this, dataRoot);
            }
        }

        public void Cleanup (Element rootElement)
        {
            rootElement.BindingContextChanged -= rootElement_BindingContextChanged;
            Bindings_rootElement.Cleanup ();
        }

        void rootElement_BindingContextChanged (object sender, EventArgs e)
        {
            // Cleanup must come before Initialize so the old item's handler is detached and cannot
            // update this row after the row is reused for another item.
            Bindings_rootElement.Cleanup ();
            if (((Element)sender).BindingContext is Com.Ixnotec.SmartDialog.Student.Models.GoodsItem dataRoot) {
                Bindings_rootElement.Initialize (this, dataRoot);
            }
        }

        private RechargePage_DataTemplate0_Bindings_rootElement Bindings_rootElement = new RechargePage_DataTemplate0_Bindings_rootElement ();

        class RechargePage_DataTemplate0_Bindings_rootElement
        {
            RechargePage_DataTemplate0 _targetRoot;
            Com.Ixnotec.SmartDialog.Student.Models.GoodsItem _dataRoot;

            BindingsTrackings_rootElement _bindingsTrackings;

            public void Initialize (RechargePage_DataTemplate0 targetRoot, Com.Ixnotec.SmartDialog.Student.Models.GoodsItem dataRoot)
            {
                _targetRoot = targetRoot;
                _dataRoot = dataRoot;
                _bindingsTrackings = new BindingsTrackings_rootElement (this);

                // The controls are filled before the subscription is made, so they match the item
                // even if it never raises PropertyChanged.
                Update ();

                _bindingsTrackings.SetPropertyChangedEventHandler0 (dataRoot);
            }

            public void Cleanup ()
            {
                // Guarding on _targetRoot keeps Cleanup harmless before any Initialize, when
                // _bindingsTrackings is still null, and when it is called more than once.
                if (_targetRoot != null) {
                    _bindingsTrackings.Cleanup ();
                    _dataRoot = default;
                    _targetRoot = default;
                }
            }

            public void Update ()
            {
                Com.Ixnotec.SmartDialog.Student.Models.GoodsItem _value = _dataRoot;
                Update0 (_value);
            }

            /// <summary>
            /// Refreshes every bound control; it is used for the first fill and for a
            /// PropertyChanged with no property name.
            /// </summary>
            void Update0 (Com.Ixnotec.SmartDialog.Student.Models.GoodsItem value)
            {
                Update0_Price (value);
                Update0_IsRenewal (value);
            }

            void Update0_Price (Com.Ixnotec.SmartDialog.Student.Models.GoodsItem value)
            {
                _targetRoot.label1.Text = Com.Ixnotec.SmartDialog.Student.Utils.CommonUtils.GetDisplayPrice (value.Price);
            }

            void Update0_IsRenewal (Com.Ixnotec.SmartDialog.Student.Models.GoodsItem value)
            {
                // The visibility is inverted: IsRenewal true hides the stepper, and false shows
                // it.
                _targetRoot.customStepper1.IsVisible = !value.IsRenewal;
            }

            class BindingsTrackings_rootElement
            {
                WeakReference _bindingsWeakRef;
                INotifyPropertyChanged _propertyChangeSource0;

                public BindingsTrackings_rootElement (RechargePage_DataTemplate0_Bindings_rootElement bindings)
                {
                    // A weak reference lets the bindings object become unreachable even while the
                    // item still holds this tracker's handler.
                    _bindingsWeakRef = new WeakReference (bindings);
                }

                public void Cleanup ()
                {
                    // Passing default through the same setter is how the tracker lets go of the
                    // item it was watching.
                    SetPropertyChangedEventHandler0 (default);
                }

                public void SetPropertyChangedEventHandler0 (Com.Ixnotec.SmartDialog.Student.Models.GoodsItem value)
                {
                    CompiledBindingsHelper.SetPropertyChangedEventHandler (ref _propertyChangeSource0, value, OnPropertyChanged0);
                }

                void OnPropertyChanged0 (object sender, PropertyChangedEventArgs e)
                {
                    // Without a live bindings object there is nothing to update, so the handler
                    // returns; Cleanup is handed over for that case.
                    if (CompiledBindingsHelper.TryGetBindings<RechargePage_DataTemplate0_Bindings_rootElement> (ref _bindingsWeakRef, Cleanup) is not RechargePage_DataTemplate0_Bindings_rootElement _bindings) return;
                    var _dataRoot = (Com.Ixnotec.SmartDialog.Student.Models.GoodsItem)sender;
                    // Only the matching control is refreshed. For example, a change to "Price"
                    // rewrites label1 but leaves the stepper's visibility alone, a null or empty
                    // name refreshes both, and other names are ignored.
                    switch (e.PropertyName) {
                        case "" or null:
                            _bindings.Update0 (_dataRoot);
                            break;
                        case "Price":
                            _bindings.Update0_Price (_dataRoot);
                            break;
                        case "IsRenewal":
                            _bindings.Update0_IsRenewal (_dataRoot);
                            break;
                    }
                }
            }
        }
    }
}
