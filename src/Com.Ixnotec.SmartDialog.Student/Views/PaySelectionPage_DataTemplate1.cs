/*
 * Shows a GoodsItem's ItemTotalPrice, formatted by CommonUtils.GetDisplayPrice, in label1 and
 * keeps it current. Initialize finds the label, hooks BindingContextChanged and, when the context
 * is a GoodsItem, passes it to the nested bindings object. That object writes the label once and
 * then listens to the item's PropertyChanged through a tracking object. A context change tears the
 * bindings down and rebuilds them for the new item, and Cleanup unhooks both the element event and
 * the item listener.
 */
using CompiledBindings.MAUI;
using System;
using System.ComponentModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
namespace Com.Ixnotec.SmartDialog.Student.Views
{
    // Generated for: Com.Ixnotec.SmartDialog.Student.Views.PaySelectionPage.DataTemplate1
    class PaySelectionPage_DataTemplate1 : IGeneratedDataTemplate
    {
        Label label1;

        public void Initialize (Element rootElement)
        {
            this.label1 = rootElement.FindByName<Label> ("label1");
            rootElement.BindingContextChanged += rootElement_BindingContextChanged;
            // Any other context, including null, leaves the bindings idle and label1 untouched.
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
            // Clearing first drops the listener on the previous item, so that item can no longer
            // write into this label. If the new context is not a GoodsItem, the label keeps its
            // last text.
            Bindings_rootElement.Cleanup ();
            if (((Element)sender).BindingContext is Com.Ixnotec.SmartDialog.Student.Models.GoodsItem dataRoot) {
                Bindings_rootElement.Initialize (this, dataRoot);
            }
        }

        /// <summary>
        /// One instance lives as long as the template object and is reused across context changes;
        /// Initialize and Cleanup only swap the references it holds.
        /// </summary>
        private PaySelectionPage_DataTemplate1_Bindings_rootElement Bindings_rootElement = new PaySelectionPage_DataTemplate1_Bindings_rootElement ();

        class PaySelectionPage_DataTemplate1_Bindings_rootElement
        {
            PaySelectionPage_DataTemplate1 _targetRoot;
            Com.Ixnotec.SmartDialog.Student.Models.GoodsItem _dataRoot;

            BindingsTrackings_rootElement _bindingsTrackings;

            public void Initialize (PaySelectionPage_DataTemplate1 targetRoot, Com.Ixnotec.SmartDialog.Student.Models.GoodsItem dataRoot)
            {
                _targetRoot = targetRoot;
                _dataRoot = dataRoot;
                _bindingsTrackings = new BindingsTrackings_rootElement (this);

                // Update runs before the subscription so the label shows the current price at once
                // instead of waiting for the first change.
                Update ();

                _bindingsTrackings.SetPropertyChangedEventHandler0 (dataRoot);
            }

            public void Cleanup ()
            {
                // The null check makes Cleanup a no-op before the first Initialize, when no
                // tracking object exists yet, and on a repeated call.
                if (_targetRoot != null) {
                    _bindingsTrackings.Cleanup ();
                    _dataRoot = default;
                    _targetRoot = default;
                }
            }

            public void Update ()
            {
                Com.Ixnotec.SmartDialog.Student.Models.GoodsItem _value = _dataRoot;
                Update0_ItemTotalPrice (_value);
            }

            void Update0_ItemTotalPrice (Com.Ixnotec.SmartDialog.Student.Models.GoodsItem value)
            {
                _targetRoot.label1.Text = Com.Ixnotec.SmartDialog.Student.Utils.CommonUtils.GetDisplayPrice (value.ItemTotalPrice);
            }

            class BindingsTrackings_rootElement
            {
                WeakReference _bindingsWeakRef;
                INotifyPropertyChanged _propertyChangeSource0;

                public BindingsTrackings_rootElement (PaySelectionPage_DataTemplate1_Bindings_rootElement bindings)
                {
                    // The bindings are held weakly, so the handler attached to the item does not
                    // by itself keep the bindings object or its label reachable.
                    _bindingsWeakRef = new WeakReference (bindings);
                }

                public void Cleanup ()
                {
                    SetPropertyChangedEventHandler0 (default);
                }

                public void SetPropertyChangedEventHandler0 (Com.Ixnotec.SmartDialog.Student.Models.GoodsItem value)
                {
                    CompiledBindingsHelper.SetPropertyChangedEventHandler (ref _propertyChangeSource0, value, OnPropertyChanged0);
                }

                void OnPropertyChanged0 (object sender, PropertyChangedEventArgs e)
                {
                    // If no bindings object is returned, the event is dropped; Cleanup is passed
                    // to the helper for that case.
                    if (CompiledBindingsHelper.TryGetBindings<PaySelectionPage_DataTemplate1_Bindings_rootElement> (ref _bindingsWeakRef, Cleanup) is not PaySelectionPage_DataTemplate1_Bindings_rootElement _bindings) return;
                    var _dataRoot = (Com.Ixnotec.SmartDialog.Student.Models.GoodsItem)sender;
                    // A null or empty name means all properties may have changed, so it refreshes
                    // the price as well.
                    if (string.IsNullOrEmpty (e.PropertyName) || e.PropertyName == "ItemTotalPrice") {
                        _bindings.Update0_ItemTotalPrice (_dataRoot);
                    }
                }
            }
        }
    }
}
