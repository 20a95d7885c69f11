/*
 * Keeps an unpaid-order row in step with an UnpaidOderInfo. State drives the checkbox, label1's
 * colour and the button's visibility, Account is shown masked in label2, and OrderPrice is shown
 * formatted in span1. Initialize caches the named controls, hooks BindingContextChanged and, for
 * an UnpaidOderInfo context, starts the nested bindings. Those bindings write every control once
 * and then listen to the order's PropertyChanged through a weakly linked tracker. Each named
 * change refreshes only its own controls. A context change or Cleanup detaches the listener before
 * anything else happens.
 */
using CompiledBindings.MAUI;
using System;
using System.ComponentModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
namespace Com.Ixnotec.SmartDialog.Student.Views
{
    // Generated for: Com.Ixnotec.SmartDialog.Student.Views.SystemOrderListPage.DataTemplate0
    class SystemOrderListPage_DataTemplate0 : IGeneratedDataTemplate
    {
        CheckBox checkBox1;
        Label label1;
        Label label2;
        Span span1;
        Com.Ixnotec.SmartDialog.Student.Controls.AnimateContentButton animateContentButton1;

        public void Initialize (Element rootElement)
        {
            this.checkBox1 = rootElement.FindByName<CheckBox> ("checkBox1");
            this.label1 = rootElement.FindByName<Label> ("label1");
            this.label2 = rootElement.FindByName<Label> ("label2");
            this.span1 = rootElement.FindByName<Span> ("span1");
            this.animateContentButton1 = rootElement.FindByName<Com.Ixnotec.SmartDialog.Student.Controls.AnimateContentButton> ("animateContentButton1");
            rootElement.BindingContextChanged += rootElement_BindingContextChanged;
            // Only an UnpaidOderInfo context activates the bindings; anything else, including
            // null, leaves the row's controls unchanged.
            if (rootElement.BindingContext is Com.Ixnotec.SmartDialog.Student.Models.UnpaidOderInfo dataRoot) {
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
            // The old order's listener is removed first, so a row reused for another order never
            // receives updates from the order it showed before.
            Bindings_rootElement.Cleanup ();
            if (((Element)sender).BindingContext is Com.Ixnotec.SmartDialog.Student.Models.UnpaidOderInfo dataRoot) {
                Bindings_rootElement.Initialize (this, dataRoot);
            }
        }

        /// <summary>
        /// A single bindings instance serves the template for its whole life; only the target and
        /// data references inside it change.
        /// </summary>
        private SystemOrderListPage_DataTemplate0_Bindings_rootElement Bindings_rootElement = new SystemOrderListPage_DataTemplate0_Bindings_rootElement ();

        class SystemOrderListPage_DataTemplate0_Bindings_rootElement
        {
            SystemOrderListPage_DataTemplate0 _targetRoot;
            Com.Ixnotec.SmartDialog.Student.Models.UnpaidOderInfo _dataRoot;

            BindingsTrackings_rootElement _bindingsTrackings;

            public void Initialize (SystemOrderListPage_DataTemplate0 targetRoot, Com.Ixnotec.SmartDialog.Student.Models.UnpaidOderInfo dataRoot)
            {
                _targetRoot = targetRoot;
                _dataRoot = dataRoot;
                _bindingsTrackings = new BindingsTrackings_rootElement (this);

                // Writing the controls before subscribing means the row reflects the order's
                // current state immediately.
                Update ();

                _bindingsTrackings.SetPropertyChangedEventHandler0 (dataRoot);
            }

            public void Cleanup ()
            {
                // Cleanup does nothing unless Initialize has run, which avoids touching a null
                // tracker and makes repeated calls harmless.
                if (_targetRoot != null) {
                    _bindingsTrackings.Cleanup ();
                    _dataRoot = default;
                    _targetRoot = default;
                }
            }

            public void Update ()
            {
                Com.Ixnotec.SmartDialog.Student.Models.UnpaidOderInfo _value = _dataRoot;
                Update0 (_value);
            }

            /// <summary>
            /// A full refresh of all three groups; it serves the first fill and a PropertyChanged
            /// that names no property.
            /// </summary>
            void Update0 (Com.Ixnotec.SmartDialog.Student.Models.UnpaidOderInfo value)
            {
                Update0_State (value);
                Update0_Account (value);
                Update0_OrderPrice (value);
            }

            void Update0_State (Com.Ixnotec.SmartDialog.Student.Models.UnpaidOderInfo value)
            {
                // One read of State sets three controls. State 0 shows the checkbox, makes label1
                // red and shows the button. State -3 hides the checkbox, makes label1 gray and
                // hides the button. Any other value, such as 1, hides the checkbox but keeps
                // label1 red and the button visible.
                var state = value.State;
                _targetRoot.checkBox1.IsVisible = state == 0;
                _targetRoot.label1.TextColor = state == -3 ? Colors.Gray : Colors.Red;
                _targetRoot.animateContentButton1.IsVisible = state != -3;
            }

            void Update0_Account (Com.Ixnotec.SmartDialog.Student.Models.UnpaidOderInfo value)
            {
                // label2 shows the account only after CommonUtils.MaskPhoneNumber has processed
                // it.
                _targetRoot.label2.Text = Com.Ixnotec.SmartDialog.Student.Utils.CommonUtils.MaskPhoneNumber (value.Account);
            }

            void Update0_OrderPrice (Com.Ixnotec.SmartDialog.Student.Models.UnpaidOderInfo value)
            {
                // The price goes into a Span, so it can sit inside a formatted label next to other
                // text.
                _targetRoot.span1.Text = Com.Ixnotec.SmartDialog.Student.Utils.CommonUtils.GetDisplayPrice (value.OrderPrice);
            }

            class BindingsTrackings_rootElement
            {
                WeakReference _bindingsWeakRef;
                INotifyPropertyChanged _propertyChangeSource0;

                public BindingsTrackings_rootElement (SystemOrderListPage_DataTemplate0_Bindings_rootElement bindings)
                {
                    // A weak link back to the bindings keeps the order's event subscription from
                    // holding the bindings and their controls alive.
                    _bindingsWeakRef = new WeakReference (bindings);
                }

                public void Cleanup ()
                {
                    // Setting the tracked source to default is how the tracker detaches from the
                    // order it was watching.
                    SetPropertyChangedEventHandler0 (default);
                }

                public void SetPropertyChangedEventHandler0 (Com.Ixnotec.SmartDialog.Student.Models.UnpaidOderInfo value)
                {
                    CompiledBindingsHelper.SetPropertyChangedEventHandler (ref _propertyChangeSource0, value, OnPropertyChanged0);
                }

                void OnPropertyChanged0 (object sender, PropertyChangedEventArgs e)
                {
                    // If the bindings object cannot be obtained, the change is dropped; Cleanup is
                    // supplied to the helper for that case.
                    if (CompiledBindingsHelper.TryGetBindings<SystemOrderListPage_DataTemplate0_Bindings_rootElement> (ref _bindingsWeakRef, Cleanup) is not SystemOrderListPage_DataTemplate0_Bindings_rootElement _bindings) return;
                    var _dataRoot = (Com.Ixnotec.SmartDialog.Student.Models.UnpaidOderInfo)sender;
                    // Each property name refreshes only its own controls. For example, "Account"
                    // rewrites label2 alone, a null or empty name refreshes everything, and
                    // unlisted names are ignored.
                    switch (e.PropertyName) {
                        case "" or null:
                            _bindings.Update0 (_dataRoot);
                            break;
                        case "State":
                            _bindings.Update0_State (_dataRoot);
                            break;
                        case "Account":
                            _bindings.Update0_Account (_dataRoot);
                            break;
                        case "OrderPrice":
                            _bindings.Update0_OrderPrice (_dataRoot);
                            break;
                    }
                }
            }
        }
    }
}
