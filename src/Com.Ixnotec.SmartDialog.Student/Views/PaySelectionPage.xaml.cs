/*
 * Runs the payment-choice page: three radio buttons pick Alipay, WeChat or Behalf, and each
 * handler shows or hides the confirm, pay-for-you, points and price controls before passing the
 * PayType to the view model's command. A nested binding class pushes view model values into named
 * controls, first in full and then per property through a PropertyChanged subscription.
 * OnViewModelSet must run Cleanup before Initialize so only the current view model drives the
 * page. Entry handlers record the focused entry and hide the soft keyboard on Done, on a
 * background tap or on losing focus. A static, code-built template lays out each goods row of the
 * order.
 */
using CommunityToolkit.Maui.Core.Platform;
using CompiledBindings.MAUI;
using Microsoft.Maui.Controls.Internals;
using System.ComponentModel;
using Com.Ixnotec.SmartDialog.Student.Controls;
using Com.Ixnotec.SmartDialog.Student.Models;
using Com.Ixnotec.SmartDialog.Student.ViewModels;

namespace Com.Ixnotec.SmartDialog.Student.Views;

/// <summary>
/// 支付选择页
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PaySelectionPage : BasePage<PaySelectionViewModel>
{
    /// <summary>
    /// 订单中商品的显示模板
    /// </summary>
    public static DataTemplate GoodsItemTemplate { get; } = CreateGoodsItemTemplate();

    /// <summary>
    /// One instance serves the page's lifetime; OnViewModelSet detaches it and attaches it again
    /// each time the view model changes.
    /// </summary>
    private readonly PaySelectionPage_Bindings_this bindings = new();

    /// <summary>
    /// The last Entry that raised Focused. The tap and unfocus handlers read it to decide whether
    /// there is a keyboard to hide.
    /// </summary>
    Entry focusedEntry;
    public PaySelectionPage()
    {
        InitializeComponent();
    }

    protected override void OnViewModelSet()
    {
        // The generated bindings fill the price, points and pay-type controls from the view model.
        bindings.Cleanup();
        // With no view model the bindings stay detached, and the bound controls keep whatever
        // values they last had.
        if (ViewModel != null) bindings.Initialize(this, ViewModel);
        base.OnViewModelSet();
    }

    /// <summary>
    /// CheckedChanged also fires when a button is unchecked, so the IsChecked test makes only the
    /// newly selected button act.
    /// </summary>
    private void _alipay_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        RadioButton rdbtn = sender as RadioButton;
        if (this.ViewModel != null && rdbtn.IsChecked)
        {
            this._confirm.IsVisible = true;
            this._paidForYour.IsVisible = false;
            this._toPaidForYour.IsVisible = false;
            // Clears the account flag and telephone, so any details typed under Behalf are not
            // kept after switching to Alipay.
            this.ViewModel.IsAccountExist = false;
            this._points.IsVisible = true;
            this._price.IsVisible = true;
            this.ViewModel.Telephone = "";
            // The pay type goes to the command as a PayType: Alipay, WeChat, or Behalf (someone else
            // pays).
            this.ViewModel.SelectZhifuTypeCommand.Execute(PayType.Alipay);
        }
    }

    /// <summary>
    /// Does the same as the Alipay handler; only the PayType passed to the command differs.
    /// </summary>
    private void _wechat_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        RadioButton rdbtn = sender as RadioButton;
        if (this.ViewModel != null && rdbtn.IsChecked)
        {
            this._confirm.IsVisible = true;
            this._paidForYour.IsVisible = false;
            this._toPaidForYour.IsVisible = false;
            this.ViewModel.IsAccountExist = false;
            this._points.IsVisible = true;
            this._price.IsVisible = true;
            this.ViewModel.Telephone = "";
            this.ViewModel.SelectZhifuTypeCommand.Execute(PayType.WeChat);
        }
    }

    private void Entry_TextChanged(object sender, TextChangedEventArgs e)
    {
        // The recharge price is recalculated on each text change only while the view model's
        // IsChecked flag is set; otherwise typing changes no price.
        if (this.ViewModel.IsChecked)
        {
            this.ViewModel.GetRechargePrice();
        }
    }

    private void _paidOnYourBehalf_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        RadioButton rdbtn = sender as RadioButton;
        if (this.ViewModel != null && rdbtn.IsChecked)
        {
            // Shows the opposite set to the Alipay and WeChat handlers: the pay-for-you controls
            // appear while confirm, points and price are hidden. Telephone and IsAccountExist keep
            // their values.
            this._paidForYour.IsVisible = true;
            this._toPaidForYour.IsVisible = true;
            this._confirm.IsVisible = false;
            this._points.IsVisible = false;
            this._price.IsVisible = false;
            this.ViewModel.SelectZhifuTypeCommand.Execute(PayType.Behalf);
        }
    }

    private void EntryLostFocus_Tapped(object sender, TappedEventArgs e)
    {
        // All three tests must pass. With no entry recorded, an entry already unfocused, or no
        // keyboard on screen, the tap does nothing.
        if (focusedEntry != null
                && focusedEntry.IsFocused
                && focusedEntry.IsSoftKeyboardShowing())
        {
            // The returned task is not awaited, so the handler returns before the keyboard has
            // finished hiding.
            focusedEntry.HideKeyboardAsync(CancellationToken.None);
        }
    }

    /// <summary>
    /// 按done键时调用
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Entry_Completed(object sender, EventArgs e)
    {
        if (sender is Entry entry)
        {
            // Acts on the sender itself rather than focusedEntry, so Done hides the keyboard even
            // if the Focused event was never handled.
            entry.HideKeyboardAsync(CancellationToken.None);
        }
    }

    private void Entry_Unfocused(object sender, FocusEventArgs e)
    {
        // Uses the same guard as the background tap. focusedEntry may still report IsFocused while
        // focus moves, and then the keyboard is hidden.
        if (focusedEntry != null
                && focusedEntry.IsFocused
                && focusedEntry.IsSoftKeyboardShowing())
        {
            focusedEntry.HideKeyboardAsync(CancellationToken.None);
        }
    }

    private void EntryFocused(object sender, FocusEventArgs e)
    {
        // A sender that is not an Entry stores null, and the keyboard checks then skip hiding.
        focusedEntry = sender as Entry;
    }

    /// <summary>
    /// Each goods item gets its own grid from the factory lambda: the name fills the remaining
    /// width, the quantity takes its own width, and the price gets a fixed 80 units.
    /// </summary>
    private static DataTemplate CreateGoodsItemTemplate()
    {
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                Margin = new Thickness(5, 3)
            };

            grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            grid.ColumnDefinitions.Add(new ColumnDefinition(80));

            var nameLabel = new Label
            {
                FontSize = new OnIdiom<double> { Default = 13, Tablet = 17 },
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            nameLabel.SetBinding(Label.TextProperty, nameof(GoodsItem.Name));
            grid.Children.Add(nameLabel);

            var orderNumberLabel = new Label
            {
                FontSize = new OnIdiom<double> { Default = 13, Tablet = 17 },
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            Grid.SetColumn(orderNumberLabel, 1);
            // The quantity shows with a leading x; an OrderNumber of 3 appears as "x3".
            orderNumberLabel.SetBinding(Label.TextProperty, nameof(GoodsItem.OrderNumber), stringFormat: "x{0}");
            grid.Children.Add(orderNumberLabel);

            var priceLabel = new Label
            {
                FontSize = new OnIdiom<double> { Default = 13, Tablet = 17 },
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            Grid.SetColumn(priceLabel, 2);
            grid.Children.Add(priceLabel);
            // The line total (ItemTotalPrice) comes from the generated PaySelectionPage_DataTemplate1,
            // which finds this label by the name "label1".
            INameScope nameScope = new NameScope();
            // Each grid gets its own name scope, so every row can register "label1" without
            // clashing with the other rows.
            NameScope.SetNameScope(grid, nameScope);
            nameScope.RegisterName("label1", priceLabel);
            grid.SetValue(DataTemplateBindings.BindingsProperty, new PaySelectionPage_DataTemplate1());

            return grid;
        });
    }

    /// <summary>
    /// Holds the page and its view model, and writes values from one into the named controls of the
    /// other. Update refreshes every target, and each Update0_ method refreshes one group.
    /// </summary>
    private class PaySelectionPage_Bindings_this
    {
        private PaySelectionPage _targetRoot;
        private Com.Ixnotec.SmartDialog.Student.ViewModels.PaySelectionViewModel _dataRoot;
        private PaySelectionPage_BindingsTrackings_this _bindingsTrackings;
        public void Initialize(PaySelectionPage targetRoot, Com.Ixnotec.SmartDialog.Student.ViewModels.PaySelectionViewModel dataRoot)
        {
            _targetRoot = targetRoot;
            _dataRoot = dataRoot;
            // A new tracking object is made on each Initialize. It holds this object only weakly.
            _bindingsTrackings = new PaySelectionPage_BindingsTrackings_this(this);
            
            // Values are written once before subscribing, so the controls are correct even if no
            // property ever changes.
            Update();
            _bindingsTrackings.SetPropertyChangedEventHandler0(dataRoot);
            
        }

        public void Cleanup()
        {
            // The _targetRoot test lets Cleanup run before any Initialize, or twice in a row,
            // without touching a missing tracking object.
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
            
            // The top row height comes from CommonUtils.SafeTopMargin only here. Property changes
            // call Update0, not Update, so this value is never refreshed.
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
                // Points stay usable only with a positive balance. At zero or below, the control
                // is disabled and dimmed to 60% opacity.
                bool hasPoints = value.AvailablePoints > 0;
                _targetRoot._points.IsEnabled = hasPoints;
                _targetRoot._points.Opacity = hasPoints ? 1d : 0.6d;
        }

        private void Update0_PriceInfo(Com.Ixnotec.SmartDialog.Student.ViewModels.PaySelectionViewModel value)
        {
            var priceInfo = value.PriceInfo;
                var disRatio = priceInfo?.DisRatio;
                // The discount rows hide only when DisRatio exists and equals exactly 1. For
                // example, 0.8 shows them, 1 hides them, and a null PriceInfo or ratio shows them
                // with GetDisplayDiscount(0).
                bool showDiscount = !(disRatio.GetValueOrDefault() == 1d && disRatio.HasValue);
                _targetRoot.stackLayout1.IsVisible = showDiscount;
                _targetRoot.label2.Text = Com.Ixnotec.SmartDialog.Student.Utils.CommonUtils.GetDisplayDiscount(disRatio.GetValueOrDefault());
                _targetRoot.stackLayout2.IsVisible = showDiscount;
                // A missing PriceInfo shows both prices as formatted 0.
                _targetRoot.label3.Text = Com.Ixnotec.SmartDialog.Student.Utils.CommonUtils.GetDisplayPrice(priceInfo?.OriPrice ?? 0d);
                _targetRoot.label4.Text = Com.Ixnotec.SmartDialog.Student.Utils.CommonUtils.GetDisplayPrice(priceInfo?.DisPrice ?? 0d);
        }

        private void Update0_SelectedType(Com.Ixnotec.SmartDialog.Student.ViewModels.PaySelectionViewModel value)
        {
            // At most one button is checked. A SelectedType that matches none of the three leaves
            // all of them unchecked.
            var selectedType = value.SelectedType;
                _targetRoot._alipay.IsChecked = selectedType == Com.Ixnotec.SmartDialog.Student.Models.PayType.Alipay;
                _targetRoot._wechat.IsChecked = selectedType == Com.Ixnotec.SmartDialog.Student.Models.PayType.WeChat;
                _targetRoot.radioButton1.IsChecked = selectedType == Com.Ixnotec.SmartDialog.Student.Models.PayType.Behalf;
        }

        private class PaySelectionPage_BindingsTrackings_this
        {
            /// <summary>
            /// The view model's event holds this tracking object, but this object holds the
            /// bindings only through a weak reference.
            /// </summary>
            private System.WeakReference _bindingsWeakRef;
            private global::System.ComponentModel.INotifyPropertyChanged _propertyChangeSource0;
            
            public PaySelectionPage_BindingsTrackings_this(PaySelectionPage_Bindings_this bindings)
            {
                _bindingsWeakRef = new System.WeakReference(bindings);
            }
            
            public void Cleanup()
            {
                // Passes null through the same setter that Initialize uses to subscribe, which
                // drops the subscription to the view model.
                SetPropertyChangedEventHandler0(null!);
            }
            public void SetPropertyChangedEventHandler0(Com.Ixnotec.SmartDialog.Student.ViewModels.PaySelectionViewModel value)
            {
                CompiledBindingsHelper.SetPropertyChangedEventHandler(ref _propertyChangeSource0, value, OnPropertyChanged0);
            }
            
            private void OnPropertyChanged0(object? sender, global::System.ComponentModel.PropertyChangedEventArgs e)
            {
                PaySelectionPage_Bindings_this? bindings = CompiledBindingsHelper.TryGetBindings<PaySelectionPage_Bindings_this>(ref _bindingsWeakRef, Cleanup);
                // A null result means the bindings object is gone, and the change is ignored.
                if( bindings == null)
                {
                    return;
                }
                var source = (Com.Ixnotec.SmartDialog.Student.ViewModels.PaySelectionViewModel)sender!;
                // A null or empty name means any property may have changed, so all three groups
                // refresh. Names not listed here are ignored.
                switch(e.PropertyName)
                {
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
