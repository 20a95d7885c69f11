/*
 * Keeps MyAccountPage's controls in step with its MyAccountViewModel through direct property
 * assignments. Initialize stores the page and view model, runs Update once to set the top row
 * height, the masked phone label and the warning label's visibility, then subscribes to the view
 * model's PropertyChanged. Later, only PointsWarning notifications re-run an update, and only the
 * warning label's visibility. Cleanup unsubscribes and drops both references.
 */
using System;
using System.ComponentModel;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Com.Ixnotec.Ai.TalkEasy.Views {
    [Com.Ixnotec.Ai.TalkEasy.Services.NavigationPagePresentation]
    [global::Microsoft.Maui.Controls.Xaml.XamlFilePathAttribute("Views\\MyAccountPage.xaml")]
    public partial class MyAccountPage : BasePage<Com.Ixnotec.Ai.TalkEasy.ViewModels.MyAccountViewModel> {
        
        private class MyAccountPage_Bindings_this
        {
            private global::Com.Ixnotec.Ai.TalkEasy.Views.MyAccountPage _targetRoot;
            private global::Com.Ixnotec.Ai.TalkEasy.ViewModels.MyAccountViewModel _dataRoot;
            
            /// <summary>
            /// The tracker holds only a weak reference back to this object, so the event
            /// subscription alone does not keep these bindings alive.
            /// </summary>
            private MyAccountPage_BindingsTrackings_this _bindingsTrackings;
        
            public void Initialize(global::Com.Ixnotec.Ai.TalkEasy.Views.MyAccountPage targetRoot, global::Com.Ixnotec.Ai.TalkEasy.ViewModels.MyAccountViewModel dataRoot)
            {
                _targetRoot = targetRoot;
                _dataRoot = dataRoot;
                _bindingsTrackings = new MyAccountPage_BindingsTrackings_this(this);
                // Values are pushed once before subscribing, so the controls show current state
                // even if no change event ever fires.
                Update();
                _bindingsTrackings.SetPropertyChangedEventHandler0(dataRoot);
            }
            
            public void Cleanup()
            {
                // Checking _targetRoot makes a repeated Cleanup, or one before Initialize, do
                // nothing.
                if (_targetRoot != null)
                {
                    _bindingsTrackings.Cleanup();
                    _dataRoot = null;
                    _targetRoot = null;
                }
            }
        
            public void Update()
            {
                var dataRoot = _dataRoot;
                
                    // These two values do not come from the view model, so they are set only here
                    // and never refreshed by change events.
                    _targetRoot.rowDefinition1.Height = Utils.CommonUtils.SafeTopMargin;
                    _targetRoot.label1.Text = Utils.CommonUtils.MaskPhoneNumber(null);
                Update0_PointsWarning(dataRoot);
            }
            private void Update0_PointsWarning(global::Com.Ixnotec.Ai.TalkEasy.ViewModels.MyAccountViewModel value)
            {
                // The label shows only for a non-empty warning; null or "" hides it.
                _targetRoot.label2.IsVisible = !string.IsNullOrEmpty(value.PointsWarning);
            }
        
            public MyAccountPage_Bindings_this() {
            }
            
            private class MyAccountPage_BindingsTrackings_this {
                
                private System.WeakReference _bindingsWeakRef;
                private System.ComponentModel.INotifyPropertyChanged _propertyChangeSource0;
            
                public MyAccountPage_BindingsTrackings_this(MyAccountPage_Bindings_this bindings)
                {
                    this._bindingsWeakRef = new System.WeakReference(bindings);
                }
                
                public void Cleanup() {
                    // Passing null to the helper detaches the handler from whatever source is
                    // currently held.
                    SetPropertyChangedEventHandler0(null);
                }
                
                public void SetPropertyChangedEventHandler0(global::Com.Ixnotec.Ai.TalkEasy.ViewModels.MyAccountViewModel value) {
                    global::CompiledBindings.MAUI.CompiledBindingsHelper.SetPropertyChangedEventHandler(ref _propertyChangeSource0, value, OnPropertyChanged0);
                }
                
                private void OnPropertyChanged0(object sender, System.ComponentModel.PropertyChangedEventArgs e)
                {
                    var bindings = global::CompiledBindings.MAUI.CompiledBindingsHelper.TryGetBindings<MyAccountPage_Bindings_this>(ref _bindingsWeakRef, Cleanup);
                    // When the bindings object can no longer be reached, the handler stops without
                    // touching any control.
                    if (bindings is null)
                    {
                        return;
                    }
                    var dataRoot = (global::Com.Ixnotec.Ai.TalkEasy.ViewModels.MyAccountViewModel)sender;
                    // PointsWarning
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "PointsWarning")
                    {
                        // A null or empty PropertyName counts as every property changing, so it
                        // also refreshes the label's visibility.
                        bindings.Update0_PointsWarning(dataRoot);
                    }
                }
            }
        }
    }
}
