/*
 * Shows or hides a translation line and its label together for one AIChatHistoryItem, depending on
 * whether TranslateContent is empty. Initialize finds both elements by name, subscribes to
 * BindingContextChanged and starts the nested bindings object when the context is an
 * AIChatHistoryItem. On each context change the old bindings are cleaned up before new ones start,
 * so only one item is listened to at a time. The bindings object applies visibility once and then
 * reapplies it when the item raises PropertyChanged for TranslateContent or for all properties.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Com.Ixnotec.SmartDialog.Student.Views
{
	class AiDialogPage_DataTemplate1 : global::CompiledBindings.MAUI.IGeneratedDataTemplate
	{
		private global::Microsoft.Maui.Controls.Shapes.Line line1;
		private global::Microsoft.Maui.Controls.Label label1;

		public void Initialize(global::Microsoft.Maui.Controls.Element rootElement)
		{
			// Both elements must be found before bindings start, since the first Update sets their
			// visibility.
			this.line1 = rootElement.FindByName<global::Microsoft.Maui.Controls.Shapes.Line>("line1");
			this.label1 = rootElement.FindByName<global::Microsoft.Maui.Controls.Label>("label1");
			rootElement.BindingContextChanged += rootElement_BindingContextChanged;

			// Other context types leave both elements unchanged.
			if (rootElement.BindingContext is global::Com.Ixnotec.SmartDialog.Student.Models.AIChatHistoryItem ctx)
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
			// Detaching first stops the previous item's PropertyChanged from changing this row
			// after the context moves on.
			this.Bindings_rootElement.Cleanup();
			if (((global::Microsoft.Maui.Controls.Element)sender).BindingContext is global::Com.Ixnotec.SmartDialog.Student.Models.AIChatHistoryItem ctx)
			{
				this.Bindings_rootElement.Initialize(this, ctx);
			}
		}

		private AiDialogPage_DataTemplate1_Bindings_rootElement Bindings_rootElement = new AiDialogPage_DataTemplate1_Bindings_rootElement();

		class AiDialogPage_DataTemplate1_Bindings_rootElement
		{
			private AiDialogPage_DataTemplate1 _targetRoot;
			private global::Com.Ixnotec.SmartDialog.Student.Models.AIChatHistoryItem _dataRoot;

			private BindingsTrackings_rootElement _bindingsTrackings;

			/// <summary>
			/// The order matters: the current value is applied, then the subscription is made.
			/// </summary>
			public void Initialize(AiDialogPage_DataTemplate1 targetRoot, global::Com.Ixnotec.SmartDialog.Student.Models.AIChatHistoryItem dataRoot)
			{
				_targetRoot = targetRoot;
				_dataRoot = dataRoot;

				_bindingsTrackings = new BindingsTrackings_rootElement(this);
				Update();
				_bindingsTrackings.SetPropertyChangedEventHandler0(dataRoot);
			}

			/// <summary>
			/// Safe to call when never initialized or already cleaned up; the null check returns
			/// early.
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
				this.Update0_TranslateContent(value);
			}

			private void Update0_TranslateContent(global::Com.Ixnotec.SmartDialog.Student.Models.AIChatHistoryItem value)
			{
				// One flag drives both elements, so the line and label always appear or disappear
				// together; null or "" hides both.
				var isVisible = !string.IsNullOrEmpty(value.TranslateContent);
				this._targetRoot.line1.IsVisible = isVisible;
				this._targetRoot.label1.IsVisible = isVisible;
			}

			private class BindingsTrackings_rootElement
			{
				private global::System.WeakReference _bindingsWeakRef;

				private global::System.ComponentModel.INotifyPropertyChanged _propertyChangeSource0;

				public BindingsTrackings_rootElement(AiDialogPage_DataTemplate1_Bindings_rootElement bindings)
				{
					// A weak reference, so the data item's handler does not keep the bindings
					// object alive.
					this._bindingsWeakRef = new global::System.WeakReference(bindings);
				}

				public void Cleanup()
				{
					this.SetPropertyChangedEventHandler0(null);
				}

				public void SetPropertyChangedEventHandler0(global::Com.Ixnotec.SmartDialog.Student.Models.AIChatHistoryItem value)
				{
					global::CompiledBindings.MAUI.CompiledBindingsHelper.SetPropertyChangedEventHandler(ref _propertyChangeSource0, value, OnPropertyChanged0);
				}

				private void OnPropertyChanged0(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
				{
					// When the bindings object has been collected, Cleanup is handed to the helper
					// and the event is ignored.
					var bindings = global::CompiledBindings.MAUI.CompiledBindingsHelper.TryGetBindings<AiDialogPage_DataTemplate1_Bindings_rootElement>(ref _bindingsWeakRef, Cleanup);
					if (bindings == null)
					{
						return;
					}

					var value = (global::Com.Ixnotec.SmartDialog.Student.Models.AIChatHistoryItem)sender;
					// An empty or null name means every property may have changed, so visibility
					// is recomputed; other names are ignored.
					if(string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "TranslateContent")
					{
						bindings.Update0_TranslateContent(value);
					}
				}
			}
		}
	}
}
