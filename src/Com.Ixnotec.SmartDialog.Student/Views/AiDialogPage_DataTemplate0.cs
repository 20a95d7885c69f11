/*
 * Keeps one chat-history row's voice button in step with its AIChatHistoryItem. The button is
 * shown only when VoiceFile is non-empty, and its stroke is red when NotInChatHistory is true and
 * transparent otherwise. Initialize finds the button by name, subscribes to BindingContextChanged
 * and starts the nested bindings object when the context is an AIChatHistoryItem. Every context
 * change tears down the previous bindings before starting new ones, so only the current item is
 * observed. The bindings object applies both values once, then listens to the item's
 * PropertyChanged and reapplies only the property the event names.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Com.Ixnotec.SmartDialog.Student.Views
{
	class AiDialogPage_DataTemplate0 : global::CompiledBindings.MAUI.IGeneratedDataTemplate
	{
		private global::Com.Ixnotec.SmartDialog.Student.Controls.AnimateContentButton animateContentButton1;

		/// <summary>
		/// The button must be looked up before the bindings start, because Update writes to it
		/// straight away.
		/// </summary>
		public void Initialize(global::Microsoft.Maui.Controls.Element rootElement)
		{
			this.animateContentButton1 = rootElement.FindByName<global::Com.Ixnotec.SmartDialog.Student.Controls.AnimateContentButton>("animateContentButton1");
			rootElement.BindingContextChanged += rootElement_BindingContextChanged;

			// A context of any other type, or null, leaves the button as it was and starts no
			// listener.
			if (rootElement.BindingContext is global::Com.Ixnotec.SmartDialog.Student.Models.AIChatHistoryItem ctx)
			{
				this.Bindings_rootElement.Initialize(this, ctx);
			}
		}

		/// <summary>
		/// Pass the same root element given to Initialize so the handler removal matches the
		/// earlier subscription.
		/// </summary>
		public void Cleanup(Microsoft.Maui.Controls.Element rootElement)
		{
			rootElement.BindingContextChanged -= rootElement_BindingContextChanged;
			this.Bindings_rootElement.Cleanup();
		}

		/// <summary>
		/// Cleanup runs first so the previous item's PropertyChanged listener is detached;
		/// otherwise the old item could keep overwriting this row's button.
		/// </summary>
		private void rootElement_BindingContextChanged(object sender, global::System.EventArgs e)
		{
			this.Bindings_rootElement.Cleanup();
			if (((global::Microsoft.Maui.Controls.Element)sender).BindingContext is global::Com.Ixnotec.SmartDialog.Student.Models.AIChatHistoryItem ctx)
			{
				this.Bindings_rootElement.Initialize(this, ctx);
			}
		}

		/// <summary>
		/// One bindings instance per template instance, reused across every context change.
		/// </summary>
		private AiDialogPage_DataTemplate0_Bindings_rootElement Bindings_rootElement = new AiDialogPage_DataTemplate0_Bindings_rootElement();

		class AiDialogPage_DataTemplate0_Bindings_rootElement
		{
			private AiDialogPage_DataTemplate0 _targetRoot;
			private global::Com.Ixnotec.SmartDialog.Student.Models.AIChatHistoryItem _dataRoot;

			private BindingsTrackings_rootElement _bindingsTrackings;

			/// <summary>
			/// Update applies current values before the subscription, so the button is correct even
			/// if the item never raises PropertyChanged.
			/// </summary>
			public void Initialize(AiDialogPage_DataTemplate0 targetRoot, global::Com.Ixnotec.SmartDialog.Student.Models.AIChatHistoryItem dataRoot)
			{
				_targetRoot = targetRoot;
				_dataRoot = dataRoot;

				_bindingsTrackings = new BindingsTrackings_rootElement(this);
				Update();
				_bindingsTrackings.SetPropertyChangedEventHandler0(dataRoot);
			}

			/// <summary>
			/// The null check makes repeated or premature Cleanup calls a no-op, for example a
			/// context change before any AIChatHistoryItem was bound.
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
				this.Update0(value);
			}

			private void Update0(global::Com.Ixnotec.SmartDialog.Student.Models.AIChatHistoryItem value)
			{
				this.Update0_VoiceFile(value);
				this.Update0_NotInChatHistory(value);
			}

			private void Update0_VoiceFile(global::Com.Ixnotec.SmartDialog.Student.Models.AIChatHistoryItem value)
			{
				// null or "" hides the button; any other string shows it.
				this._targetRoot.animateContentButton1.IsVisible = !string.IsNullOrEmpty(value.VoiceFile);
			}

			private void Update0_NotInChatHistory(global::Com.Ixnotec.SmartDialog.Student.Models.AIChatHistoryItem value)
			{
				// Only true gives Red; every other value falls to the discard arm and gives
				// Transparent.
				this._targetRoot.animateContentButton1.Stroke = value.NotInChatHistory switch
				{
					true => global::Microsoft.Maui.Graphics.Colors.Red,
					_ => global::Microsoft.Maui.Graphics.Colors.Transparent,
				};
			}

			private class BindingsTrackings_rootElement
			{
				private global::System.WeakReference _bindingsWeakRef;

				private global::System.ComponentModel.INotifyPropertyChanged _propertyChangeSource0;

				public BindingsTrackings_rootElement(AiDialogPage_DataTemplate0_Bindings_rootElement bindings)
				{
					// Held weakly, so the item's event subscription does not by itself keep the
					// bindings object alive.
					this._bindingsWeakRef = new global::System.WeakReference(bindings);
				}

				public void Cleanup()
				{
					// Passing null hands the helper no new source, which detaches the handler from
					// the stored one.
					this.SetPropertyChangedEventHandler0(null);
				}

				public void SetPropertyChangedEventHandler0(global::Com.Ixnotec.SmartDialog.Student.Models.AIChatHistoryItem value)
				{
					global::CompiledBindings.MAUI.CompiledBindingsHelper.SetPropertyChangedEventHandler(ref _propertyChangeSource0, value, OnPropertyChanged0);
				}

				private void OnPropertyChanged0(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
				{
					// If the bindings object is gone, the helper receives Cleanup to drop this
					// listener, and a null result ends handling.
					var bindings = global::CompiledBindings.MAUI.CompiledBindingsHelper.TryGetBindings<AiDialogPage_DataTemplate0_Bindings_rootElement>(ref _bindingsWeakRef, Cleanup);
					if (bindings == null)
					{
						return;
					}

					var value = (global::Com.Ixnotec.SmartDialog.Student.Models.AIChatHistoryItem)sender;
					switch(e.PropertyName)
					{
						// A null or empty property name signals that all properties changed, so
						// both updates run; names not listed are ignored.
						case null:
						case "":
						{
							bindings.Update0(value);
							break;
						}
						case "VoiceFile":
						{
							bindings.Update0_VoiceFile(value);
							break;
						}
						case "NotInChatHistory":
						{
							bindings.Update0_NotInChatHistory(value);
							break;
						}
					}
				}
			}
		}
	}
}
