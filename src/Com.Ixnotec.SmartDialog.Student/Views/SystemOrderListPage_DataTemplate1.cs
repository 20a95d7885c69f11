/*
 * Shows the price of the order held in a SystemOrderListViewModel's DetailsInfo in label3. The
 * binding follows a two-step path, so there are two listeners. One is on the view model and reacts
 * when DetailsInfo is replaced. The other is on the current DetailsInfo object and reacts when its
 * OrderPrice changes. Replacing DetailsInfo moves the second listener to the new object, so edits
 * on the old one no longer reach the label. Initialize and BindingContextChanged build the
 * bindings when the context is a SystemOrderListViewModel, and Cleanup detaches both listeners.
 */
using CompiledBindings.MAUI;
using System;
using System.ComponentModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
namespace Com.Ixnotec.SmartDialog.Student.Views
{
    // Generated for: Com.Ixnotec.SmartDialog.Student.Views.SystemOrderListPage.DataTemplate1
    class SystemOrderListPage_DataTemplate1 : IGeneratedDataTemplate
    {
        Label label3;

        public void Initialize (Element rootElement)
        {
            this.label3 = rootElement.FindByName<Label> ("label3");
            rootElement.BindingContextChanged += rootElement_BindingContextChanged;
            // A context that is not a SystemOrderListViewModel, including null, leaves label3
            // unset and nothing subscribed.
            if (rootElement.BindingContext is Com.Ixnotec.SmartDialog.Student.ViewModels.SystemOrderListViewModel dataRoot) {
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
            // Both listeners on the old view model and its order are dropped before the new
            // context is bound.
            Bindings_rootElement.Cleanup ();
            if (((Element)sender).BindingContext is Com.Ixnotec.SmartDialog.Student.ViewModels.SystemOrderListViewModel dataRoot) {
                Bindings_rootElement.Initialize (this, dataRoot);
            }
        }

        private SystemOrderListPage_DataTemplate1_Bindings_rootElement Bindings_rootElement = new SystemOrderListPage_DataTemplate1_Bindings_rootElement ();

        class SystemOrderListPage_DataTemplate1_Bindings_rootElement
        {
            SystemOrderListPage_DataTemplate1 _targetRoot;
            Com.Ixnotec.SmartDialog.Student.ViewModels.SystemOrderListViewModel _dataRoot;

            BindingsTrackings_rootElement _bindingsTrackings;

            public void Initialize (SystemOrderListPage_DataTemplate1 targetRoot, Com.Ixnotec.SmartDialog.Student.ViewModels.SystemOrderListViewModel dataRoot)
            {
                _targetRoot = targetRoot;
                _dataRoot = dataRoot;
                _bindingsTrackings = new BindingsTrackings_rootElement (this);

                // Update both fills label3 and, through Update0_DetailsInfo, attaches the inner
                // listener to the current DetailsInfo. Only the outer listener on the view model
                // is added afterwards.
                Update ();

                _bindingsTrackings.SetPropertyChangedEventHandler0 (dataRoot);
            }

            public void Cleanup ()
            {
                if (_targetRoot != null) {
                    _bindingsTrackings.Cleanup ();
                    _dataRoot = default;
                    _targetRoot = default;
                }
            }

            public void Update ()
            {
                Com.Ixnotec.SmartDialog.Student.ViewModels.SystemOrderListViewModel _value = _dataRoot;
                // DetailsInfo is the only path from the view model, so refreshing it covers the
                // whole binding.
                Update0_DetailsInfo (_value);
            }

            void Update0_DetailsInfo (Com.Ixnotec.SmartDialog.Student.ViewModels.SystemOrderListViewModel value)
            {
                // The order is read once, then used both to write the label and to re-point the
                // inner listener. Without the re-point, OrderPrice changes on a replacement order
                // would not update label3.
                var detailsInfo = value.DetailsInfo;
                Update1_OrderPrice (detailsInfo);
                _bindingsTrackings.SetPropertyChangedEventHandler1 (detailsInfo);
            }

            void Update1_OrderPrice (Com.Ixnotec.SmartDialog.Student.Models.UnpaidOderInfo value)
            {
                // A null DetailsInfo falls back to 0d. For example, if no order is selected,
                // label3 shows GetDisplayPrice(0d) instead of throwing.
                _targetRoot.label3.Text = Com.Ixnotec.SmartDialog.Student.Utils.CommonUtils.GetDisplayPrice (value?.OrderPrice ?? 0d);
            }

            class BindingsTrackings_rootElement
            {
                WeakReference _bindingsWeakRef;
                INotifyPropertyChanged _propertyChangeSource0;
                /// <summary>
                /// This source is the inner listener's target, the current DetailsInfo order, kept
                /// apart from the view model in _propertyChangeSource0.
                /// </summary>
                INotifyPropertyChanged _propertyChangeSource1;

                public BindingsTrackings_rootElement (SystemOrderListPage_DataTemplate1_Bindings_rootElement bindings)
                {
                    _bindingsWeakRef = new WeakReference (bindings);
                }

                /// <summary>
                /// Both sources are reset, so neither the view model nor its current order keeps
                /// calling into these bindings.
                /// </summary>
                public void Cleanup ()
                {
                    SetPropertyChangedEventHandler0 (default);
                    SetPropertyChangedEventHandler1 (default);
                }

                public void SetPropertyChangedEventHandler0 (Com.Ixnotec.SmartDialog.Student.ViewModels.SystemOrderListViewModel value)
                {
                    CompiledBindingsHelper.SetPropertyChangedEventHandler (ref _propertyChangeSource0, value, OnPropertyChanged0);
                }

                public void SetPropertyChangedEventHandler1 (Com.Ixnotec.SmartDialog.Student.Models.UnpaidOderInfo value)
                {
                    CompiledBindingsHelper.SetPropertyChangedEventHandler (ref _propertyChangeSource1, value, OnPropertyChanged1);
                }

                void OnPropertyChanged0 (object sender, PropertyChangedEventArgs e)
                {
                    // With no bindings object available, the event is ignored; Cleanup is given to
                    // the helper for that case.
                    if (CompiledBindingsHelper.TryGetBindings<SystemOrderListPage_DataTemplate1_Bindings_rootElement> (ref _bindingsWeakRef, Cleanup) is not SystemOrderListPage_DataTemplate1_Bindings_rootElement _bindings) return;
                    var _dataRoot = (Com.Ixnotec.SmartDialog.Student.ViewModels.SystemOrderListViewModel)sender;
                    // A null or empty name, or "DetailsInfo", re-reads the order, rewrites label3
                    // and moves the inner listener. Other view-model properties are ignored.
                    if (string.IsNullOrEmpty (e.PropertyName) || e.PropertyName == "DetailsInfo") {
                        _bindings.Update0_DetailsInfo (_dataRoot);
                    }
                }

                /// <summary>
                /// Fires for the order currently held in DetailsInfo, not for the view model;
                /// sender is therefore cast to UnpaidOderInfo.
                /// </summary>
                void OnPropertyChanged1 (object sender, PropertyChangedEventArgs e)
                {
                    if (CompiledBindingsHelper.TryGetBindings<SystemOrderListPage_DataTemplate1_Bindings_rootElement> (ref _bindingsWeakRef, Cleanup) is not SystemOrderListPage_DataTemplate1_Bindings_rootElement _bindings) return;
                    var _dataRoot = (Com.Ixnotec.SmartDialog.Student.Models.UnpaidOderInfo)sender;
                    // Only OrderPrice, or a nameless change, reaches label3. Because the order
                    // sent the event, the price is read from sender rather than from the view
                    // model again.
                    if (string.IsNullOrEmpty (e.PropertyName) || e.PropertyName == "OrderPrice") {
                        _bindings.Update1_OrderPrice (_dataRoot);
                    }
                }
            }
        }
    }
}
