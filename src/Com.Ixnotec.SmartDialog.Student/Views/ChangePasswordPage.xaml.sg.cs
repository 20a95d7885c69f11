/*
 * Builds a password-change page: a grid whose first row holds a top inset, then a title bar with a
 * close button, a card with old, new and confirm password entries and a submit button, and a card
 * that runs account deletion. Entries and commands bind to ChangePasswordViewModel, and the
 * old-password label, entry and underline show only while IsWithPassword is true. Once the layout
 * is built, the constructor hooks BindingContextChanged so that each time a
 * ChangePasswordViewModel becomes the context, the nested helper sets the first row's height to
 * CommonUtils.SafeTopMargin.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace Com.Ixnotec.SmartDialog.Student.Views {
	[global::Microsoft.Maui.Controls.Xaml.XamlFilePathAttribute("Views\\ChangePasswordPage.xaml")]
	public class ChangePasswordPage : global::Com.Ixnotec.SmartDialog.Student.Views.BasePage<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel> {
		/// <summary>
		/// First row of the page's outer grid; its height is assigned only by the nested helper's
		/// Update.
		/// </summary>
		private global::Microsoft.Maui.Controls.RowDefinition rowDefinition1;
		/// <summary>
		/// Guards InitializeAfterConstructor so a second call neither re-subscribes the handler nor
		/// rebinds.
		/// </summary>
		private bool _generatedCodeInitialized;
		private ChangePasswordPage_Bindings_this Bindings_this = new ChangePasswordPage_Bindings_this();
		
		/// <summary>
		/// InitializeComponent must run first, because the lookup that follows needs the name scope
		/// it registers.
		/// </summary>
		public ChangePasswordPage () {
			InitializeComponent ();
			InitializeAfterConstructor();
		}
		private void InitializeAfterConstructor() {
			if (_generatedCodeInitialized) {
				return;
			}
			_generatedCodeInitialized = true;

			// Reads back the row registered as "rowDefinition1" in the page's name scope, which is
			// the same object InitializeComponent already stored.
			rowDefinition1 = this.FindByName<global::Microsoft.Maui.Controls.RowDefinition>("rowDefinition1");
			BindingContextChanged += this_BindingContextChanged;
			
			// A context that is already set before the handler is attached would otherwise never
			// reach the helper, so it is handled here once.
			global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel dataRootObject = BindingContext as global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel;
			if (dataRootObject is not null) {
				Bindings_this.Initialize(this, dataRootObject);
			}
		}

		/// <summary>
		/// Drops the old view model before binding the new one; any context that is not a
		/// ChangePasswordViewModel leaves the helper cleared and the row height as last set.
		/// </summary>
		private void this_BindingContextChanged (object sender, System.EventArgs e) {
			
			Bindings_this.Cleanup ();

			global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel dataRootObject = BindingContext as global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel;
			if (dataRootObject is not null) {
				Bindings_this.Initialize(this, dataRootObject);
			}
		}

		/// <summary>
		/// Supplies markup extensions with the target object and its ancestors, the
		/// prefix-to-namespace map used to resolve types, and a line position for error reports.
		/// </summary>
		private static global::System.IServiceProvider CreateServiceProvider (object[] objectAndParents, object targetProperty, global::Microsoft.Maui.Controls.Internals.INameScope nameScope, int lineNumber, int linePosition) {
			global::Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider valueTargetProvider = new global::Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider (objectAndParents, targetProperty, nameScope);
			global::Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider serviceProvider = new global::Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider ();
			serviceProvider.Add (typeof (global::Microsoft.Maui.Controls.Xaml.IProvideValueTarget), valueTargetProvider);
			serviceProvider.Add (typeof (global::Microsoft.Maui.Controls.Xaml.IReferenceProvider), valueTargetProvider);
			global::Microsoft.Maui.Controls.Xaml.Internals.XmlNamespaceResolver namespaceResolver = new global::Microsoft.Maui.Controls.Xaml.Internals.XmlNamespaceResolver ();
			namespaceResolver.Add ("", "http://schemas.microsoft.com/dotnet/2021/maui");
			namespaceResolver.Add ("x", "http://schemas.microsoft.com/winfx/2009/xaml");
			namespaceResolver.Add ("d", "http://schemas.microsoft.com/dotnet/2021/maui/design");
			namespaceResolver.Add ("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");
			namespaceResolver.Add ("view", "clr-namespace:Com.Ixnotec.SmartDialog.Student.Views");
			namespaceResolver.Add ("ctrl", "clr-namespace:Com.Ixnotec.SmartDialog.Student.Controls");
			namespaceResolver.Add ("vm", "clr-namespace:Com.Ixnotec.SmartDialog.Student.ViewModels");
			namespaceResolver.Add ("sf", "clr-namespace:Syncfusion.Maui.Core;assembly=Syncfusion.Maui.Core");
			namespaceResolver.Add ("utils", "clr-namespace:Com.Ixnotec.SmartDialog.Student.Utils");
			serviceProvider.Add (typeof (global::Microsoft.Maui.Controls.Xaml.IXamlTypeResolver), new global::Microsoft.Maui.Controls.Xaml.Internals.XamlTypeResolver (namespaceResolver, typeof (ChangePasswordPage).Assembly));
			serviceProvider.Add (typeof (global::Microsoft.Maui.Controls.Xaml.IXmlLineInfoProvider), new global::Microsoft.Maui.Controls.Xaml.Internals.XmlLineInfoProvider (new global::Microsoft.Maui.Controls.Xaml.XmlLineInfo (lineNumber, linePosition)));
			return serviceProvider;
		}

		/// <summary>
		/// Creates every element first, then registers the named row, sets properties, bindings and
		/// static resources, and nests children, with the outer grid set as page content last.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute ("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
		private void InitializeComponent() {
			Microsoft.Maui.Controls.Xaml.StaticResourceExtension _StaticResourceExtension11 = new Microsoft.Maui.Controls.Xaml.StaticResourceExtension ();
			Microsoft.Maui.Controls.RowDefinition rowDefinition_ = new Microsoft.Maui.Controls.RowDefinition ();
			Microsoft.Maui.Controls.RowDefinition rowDefinition_1 = new Microsoft.Maui.Controls.RowDefinition ();
			Microsoft.Maui.Controls.RowDefinition rowDefinition_2 = new Microsoft.Maui.Controls.RowDefinition ();
			Microsoft.Maui.Controls.RowDefinition rowDefinition_3 = new Microsoft.Maui.Controls.RowDefinition ();
			Microsoft.Maui.Controls.RowDefinition rowDefinition_4 = new Microsoft.Maui.Controls.RowDefinition ();
			Microsoft.Maui.Controls.Image image_ = new Microsoft.Maui.Controls.Image ();
			Microsoft.Maui.Controls.Xaml.StaticResourceExtension _StaticResourceExtension13 = new Microsoft.Maui.Controls.Xaml.StaticResourceExtension ();
			Microsoft.Maui.Controls.Xaml.BindingExtension _BindingExtension11 = new Microsoft.Maui.Controls.Xaml.BindingExtension ();
			Microsoft.Maui.Controls.Xaml.StaticResourceExtension _StaticResourceExtension15 = new Microsoft.Maui.Controls.Xaml.StaticResourceExtension ();
			Com.Ixnotec.SmartDialog.Student.Controls.AnimateImageButton animateImageButton_ = new Com.Ixnotec.SmartDialog.Student.Controls.AnimateImageButton ();
			Microsoft.Maui.Controls.Xaml.StaticResourceExtension _StaticResourceExtension17 = new Microsoft.Maui.Controls.Xaml.StaticResourceExtension ();
			Microsoft.Maui.Controls.Label label_ = new Microsoft.Maui.Controls.Label ();
			Microsoft.Maui.Controls.Grid grid_ = new Microsoft.Maui.Controls.Grid ();
			Microsoft.Maui.Controls.Xaml.StaticResourceExtension _StaticResourceExtension19 = new Microsoft.Maui.Controls.Xaml.StaticResourceExtension ();
			Microsoft.Maui.Controls.Xaml.BindingExtension _BindingExtension13 = new Microsoft.Maui.Controls.Xaml.BindingExtension ();
			Microsoft.Maui.Controls.Label label_1 = new Microsoft.Maui.Controls.Label ();
			Microsoft.Maui.Controls.Xaml.BindingExtension _BindingExtension15 = new Microsoft.Maui.Controls.Xaml.BindingExtension ();
			Microsoft.Maui.Controls.Xaml.BindingExtension _BindingExtension17 = new Microsoft.Maui.Controls.Xaml.BindingExtension ();
			Microsoft.Maui.Controls.Entry entry_ = new Microsoft.Maui.Controls.Entry ();
			Microsoft.Maui.Controls.Xaml.BindingExtension _BindingExtension19 = new Microsoft.Maui.Controls.Xaml.BindingExtension ();
			Microsoft.Maui.Controls.BoxView boxView_ = new Microsoft.Maui.Controls.BoxView ();
			Microsoft.Maui.Controls.Xaml.StaticResourceExtension _StaticResourceExtension22 = new Microsoft.Maui.Controls.Xaml.StaticResourceExtension ();
			Microsoft.Maui.Controls.Label label_2 = new Microsoft.Maui.Controls.Label ();
			Microsoft.Maui.Controls.Xaml.BindingExtension _BindingExtension21 = new Microsoft.Maui.Controls.Xaml.BindingExtension ();
			Microsoft.Maui.Controls.Entry entry_1 = new Microsoft.Maui.Controls.Entry ();
			Microsoft.Maui.Controls.BoxView boxView_1 = new Microsoft.Maui.Controls.BoxView ();
			Microsoft.Maui.Controls.Xaml.StaticResourceExtension _StaticResourceExtension25 = new Microsoft.Maui.Controls.Xaml.StaticResourceExtension ();
			Microsoft.Maui.Controls.Label label_3 = new Microsoft.Maui.Controls.Label ();
			Microsoft.Maui.Controls.Xaml.BindingExtension _BindingExtension23 = new Microsoft.Maui.Controls.Xaml.BindingExtension ();
			Microsoft.Maui.Controls.Entry entry_2 = new Microsoft.Maui.Controls.Entry ();
			Microsoft.Maui.Controls.BoxView boxView_2 = new Microsoft.Maui.Controls.BoxView ();
			Microsoft.Maui.Controls.Grid grid_1 = new Microsoft.Maui.Controls.Grid ();
			Microsoft.Maui.Controls.Xaml.StaticResourceExtension _StaticResourceExtension29 = new Microsoft.Maui.Controls.Xaml.StaticResourceExtension ();
			Microsoft.Maui.Controls.Xaml.BindingExtension _BindingExtension25 = new Microsoft.Maui.Controls.Xaml.BindingExtension ();
			Microsoft.Maui.Controls.Xaml.StaticResourceExtension _StaticResourceExtension31 = new Microsoft.Maui.Controls.Xaml.StaticResourceExtension ();
			Microsoft.Maui.Controls.Label label_4 = new Microsoft.Maui.Controls.Label ();
			Com.Ixnotec.SmartDialog.Student.Controls.AnimateContentButton animateContentButton_ = new Com.Ixnotec.SmartDialog.Student.Controls.AnimateContentButton ();
			Microsoft.Maui.Controls.StackLayout stackLayout_ = new Microsoft.Maui.Controls.StackLayout ();
			Microsoft.Maui.Controls.Frame frame_ = new Microsoft.Maui.Controls.Frame ();
			Microsoft.Maui.Controls.Xaml.BindingExtension _BindingExtension27 = new Microsoft.Maui.Controls.Xaml.BindingExtension ();
			Microsoft.Maui.Controls.TapGestureRecognizer tapGestureRecognizer_ = new Microsoft.Maui.Controls.TapGestureRecognizer ();
			Microsoft.Maui.Controls.Xaml.StaticResourceExtension _StaticResourceExtension35 = new Microsoft.Maui.Controls.Xaml.StaticResourceExtension ();
			Microsoft.Maui.Controls.Label label_5 = new Microsoft.Maui.Controls.Label ();
			Microsoft.Maui.Controls.Image image_1 = new Microsoft.Maui.Controls.Image ();
			Microsoft.Maui.Controls.Grid grid_2 = new Microsoft.Maui.Controls.Grid ();
			Microsoft.Maui.Controls.Frame frame_1 = new Microsoft.Maui.Controls.Frame ();
			Microsoft.Maui.Controls.Grid grid_3 = new Microsoft.Maui.Controls.Grid ();

			global::Microsoft.Maui.Controls.Internals.INameScope nameScope = global::Microsoft.Maui.Controls.Internals.NameScope.GetNameScope (this) ?? new global::Microsoft.Maui.Controls.Internals.NameScope ();
			global::Microsoft.Maui.Controls.Internals.NameScope.SetNameScope (this, nameScope);
			nameScope.RegisterName ("rowDefinition1", rowDefinition_);
			rowDefinition1 = rowDefinition_;

			_StaticResourceExtension11.Key = "SecondaryBackgroundLight";
			this.SetValue (Microsoft.Maui.Controls.ContentPage.BackgroundColorProperty, _StaticResourceExtension11.ProvideValue (CreateServiceProvider (new object[] { this }, Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, nameScope, 13, 5)));
			((global::Microsoft.Maui.Controls.DefinitionCollection<global::Microsoft.Maui.Controls.RowDefinition>)grid_3.GetValue (global::Microsoft.Maui.Controls.Grid.RowDefinitionsProperty)).Add (rowDefinition_);
			rowDefinition_1.SetValue (Microsoft.Maui.Controls.RowDefinition.HeightProperty, Microsoft.Maui.GridLength.Auto);
			((global::Microsoft.Maui.Controls.DefinitionCollection<global::Microsoft.Maui.Controls.RowDefinition>)grid_3.GetValue (global::Microsoft.Maui.Controls.Grid.RowDefinitionsProperty)).Add (rowDefinition_1);
			rowDefinition_2.SetValue (Microsoft.Maui.Controls.RowDefinition.HeightProperty, Microsoft.Maui.GridLength.Auto);
			((global::Microsoft.Maui.Controls.DefinitionCollection<global::Microsoft.Maui.Controls.RowDefinition>)grid_3.GetValue (global::Microsoft.Maui.Controls.Grid.RowDefinitionsProperty)).Add (rowDefinition_2);
			rowDefinition_3.SetValue (Microsoft.Maui.Controls.RowDefinition.HeightProperty, Microsoft.Maui.GridLength.Auto);
			((global::Microsoft.Maui.Controls.DefinitionCollection<global::Microsoft.Maui.Controls.RowDefinition>)grid_3.GetValue (global::Microsoft.Maui.Controls.Grid.RowDefinitionsProperty)).Add (rowDefinition_3);
			((global::Microsoft.Maui.Controls.DefinitionCollection<global::Microsoft.Maui.Controls.RowDefinition>)grid_3.GetValue (global::Microsoft.Maui.Controls.Grid.RowDefinitionsProperty)).Add (rowDefinition_4);
			image_.SetValue (Microsoft.Maui.Controls.Grid.RowProperty, 1);
			image_.SetValue (Microsoft.Maui.Controls.Grid.RowSpanProperty, 4);
			image_.SetValue (Microsoft.Maui.Controls.Image.SourceProperty, Microsoft.Maui.Controls.ImageSource.FromFile ("orderbg.png"));
			image_.SetValue (Microsoft.Maui.Controls.Image.AspectProperty, Microsoft.Maui.Aspect.AspectFill);
			grid_3.Children.Add (image_);
			grid_.SetValue (Microsoft.Maui.Controls.Grid.RowProperty, 1);
			_StaticResourceExtension13.Key = "_titleGridStyle";
			grid_.SetValue (Microsoft.Maui.Controls.VisualElement.StyleProperty, _StaticResourceExtension13.ProvideValue (CreateServiceProvider (new object[] { grid_, grid_3, this }, Microsoft.Maui.Controls.VisualElement.StyleProperty, nameScope, 29, 32)));
			_BindingExtension11.Path = "CloseCommand";
			_BindingExtension11.TypedBinding = new global::Microsoft.Maui.Controls.Internals.TypedBinding<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, global::System.Windows.Input.ICommand> (
								 bindingContext => bindingContext != null ? new global::System.ValueTuple<global::System.Windows.Input.ICommand, bool> (((global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel)bindingContext).CloseCommand, true) : default,
								 null,
								 new global::System.Tuple<global::System.Func<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, object>, string>[] {
									new global::System.Tuple<global::System.Func<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, object>, string>(bindingContext => (global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel)bindingContext, "CloseCommand"),
								 });
			object bindingBase = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension<global::Microsoft.Maui.Controls.BindingBase>)_BindingExtension11).ProvideValue (null);
			animateImageButton_.SetBinding (Com.Ixnotec.SmartDialog.Student.Controls.AnimateImageButton.CommandProperty, (Microsoft.Maui.Controls.BindingBase)bindingBase);
			_StaticResourceExtension15.Key = "_closeButtonStyle";
			animateImageButton_.SetValue (Microsoft.Maui.Controls.VisualElement.StyleProperty, _StaticResourceExtension15.ProvideValue (CreateServiceProvider (new object[] { animateImageButton_, grid_, grid_3, this }, Microsoft.Maui.Controls.VisualElement.StyleProperty, nameScope, 30, 75)));
			grid_.Children.Add (animateImageButton_);
			label_.SetValue (Microsoft.Maui.Controls.Label.TextProperty, "账号与安全");
			_StaticResourceExtension17.Key = "_titleLabelStyle";
			label_.SetValue (Microsoft.Maui.Controls.VisualElement.StyleProperty, _StaticResourceExtension17.ProvideValue (CreateServiceProvider (new object[] { label_, grid_, grid_3, this }, Microsoft.Maui.Controls.VisualElement.StyleProperty, nameScope, 31, 37)));
			grid_.Children.Add (label_);
			grid_3.Children.Add (grid_);
			frame_.SetValue (Microsoft.Maui.Controls.Grid.RowProperty, 2);
			frame_.SetValue (Microsoft.Maui.Controls.VisualElement.BackgroundProperty, Microsoft.Maui.Controls.Brush.White);
			frame_.SetValue (Microsoft.Maui.Controls.View.MarginProperty, new Microsoft.Maui.Thickness (5, 0, 5, 4));
			grid_1.SetValue (Microsoft.Maui.Controls.Grid.RowDefinitionsProperty, new Microsoft.Maui.Controls.RowDefinitionCollection (new global::Microsoft.Maui.Controls.RowDefinition[] {
		new global::Microsoft.Maui.Controls.RowDefinition (Microsoft.Maui.GridLength.Auto)
		, new global::Microsoft.Maui.Controls.RowDefinition (Microsoft.Maui.GridLength.Star)
		, new global::Microsoft.Maui.Controls.RowDefinition (Microsoft.Maui.GridLength.Star)
		}));
			grid_1.SetValue (Microsoft.Maui.Controls.Grid.ColumnDefinitionsProperty, new Microsoft.Maui.Controls.ColumnDefinitionCollection (new global::Microsoft.Maui.Controls.ColumnDefinition[] {
		new global::Microsoft.Maui.Controls.ColumnDefinition (new global::Microsoft.Maui.GridLength (100, global::Microsoft.Maui.GridUnitType.Absolute))
		, new global::Microsoft.Maui.Controls.ColumnDefinition (Microsoft.Maui.GridLength.Star)
		}));
			grid_1.SetValue (Microsoft.Maui.Controls.Grid.RowSpacingProperty, 20.0);
			grid_1.SetValue (Microsoft.Maui.Controls.View.MarginProperty, new Microsoft.Maui.Thickness (20, 30, 20, 30));
			grid_1.SetValue (Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
			label_1.SetValue (Microsoft.Maui.Controls.Label.TextProperty, "原密码");
			_StaticResourceExtension19.Key = "Gray600";
			label_1.SetValue (Microsoft.Maui.Controls.Label.TextColorProperty, _StaticResourceExtension19.ProvideValue (CreateServiceProvider (new object[] { label_1, grid_1, stackLayout_, frame_, grid_3, this }, Microsoft.Maui.Controls.Label.TextColorProperty, nameScope, 36, 43)));
			label_1.SetValue (Microsoft.Maui.Controls.Label.FontSizeProperty, 18.0);
			_BindingExtension13.Path = "IsWithPassword";
			_BindingExtension13.TypedBinding = new global::Microsoft.Maui.Controls.Internals.TypedBinding<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, bool> (
								bindingContext => bindingContext != null ? new global::System.ValueTuple<bool, bool> (((global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel)bindingContext).IsWithPassword, true) : default,
								(bindingContext, value) => { if (bindingContext != null) ((global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel)bindingContext).IsWithPassword = value; },
								new global::System.Tuple<global::System.Func<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, object>, string>[] {
								new global::System.Tuple<global::System.Func<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, object>, string>(bindingContext => (global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel)bindingContext, "IsWithPassword"),
								});
			bindingBase = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension<global::Microsoft.Maui.Controls.BindingBase>)_BindingExtension13).ProvideValue (null);
			label_1.SetBinding (Microsoft.Maui.Controls.View.IsVisibleProperty, (Microsoft.Maui.Controls.BindingBase)bindingBase);
			label_1.SetValue (Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
			grid_1.Children.Add (label_1);
			entry_.SetValue (Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
			entry_.SetValue (Microsoft.Maui.Controls.Entry.IsPasswordProperty, true);
			_BindingExtension15.Path = "OldPassword";
			_BindingExtension15.TypedBinding = new global::Microsoft.Maui.Controls.Internals.TypedBinding<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, string> (
								bindingContext => bindingContext != null ? new global::System.ValueTuple<string, bool> (((global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel)bindingContext).OldPassword, true) : default,
								(bindingContext, value) => { if (bindingContext != null) ((global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel)bindingContext).OldPassword = value; },
								new global::System.Tuple<global::System.Func<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, object>, string>[] {
								new global::System.Tuple<global::System.Func<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, object>, string>(bindingContext => (global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel)bindingContext, "OldPassword"),
								});
			bindingBase = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension<global::Microsoft.Maui.Controls.BindingBase>)_BindingExtension15).ProvideValue (null);
			entry_.SetBinding (Microsoft.Maui.Controls.Entry.TextProperty, (Microsoft.Maui.Controls.BindingBase)bindingBase);
			entry_.SetValue (Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Fill);
			entry_.SetValue (Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
			entry_.SetValue (Microsoft.Maui.Controls.Entry.PlaceholderProperty, "填写原密码");
			_BindingExtension17.Path = "IsWithPassword";
			_BindingExtension17.TypedBinding = new global::Microsoft.Maui.Controls.Internals.TypedBinding<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, bool> (
								bindingContext => bindingContext != null ? new global::System.ValueTuple<bool, bool> (((global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel)bindingContext).IsWithPassword, true) : default,
								(bindingContext, value) => { if (bindingContext != null) ((global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel)bindingContext).IsWithPassword = value; },
								new global::System.Tuple<global::System.Func<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, object>, string>[] {
								new global::System.Tuple<global::System.Func<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, object>, string>(bindingContext => (global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel)bindingContext, "IsWithPassword"),
								});
			bindingBase = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension<global::Microsoft.Maui.Controls.BindingBase>)_BindingExtension17).ProvideValue (null);
			entry_.SetBinding (Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, (Microsoft.Maui.Controls.BindingBase)bindingBase);
			entry_.SetValue (Microsoft.Maui.Controls.Entry.FontSizeProperty, 18.0);
			grid_1.Children.Add (entry_);
			boxView_.SetValue (Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
			boxView_.SetValue (Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.End);
			boxView_.SetValue (Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Fill);
			boxView_.SetValue (Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 1.0);
			boxView_.SetValue (Microsoft.Maui.Controls.BoxView.ColorProperty, Microsoft.Maui.Graphics.Colors.LightGray);
			_BindingExtension19.Path = "IsWithPassword";
			_BindingExtension19.TypedBinding = new global::Microsoft.Maui.Controls.Internals.TypedBinding<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, bool> (
								bindingContext => bindingContext != null ? new global::System.ValueTuple<bool, bool> (((global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel)bindingContext).IsWithPassword, true) : default,
								(bindingContext, value) => { if (bindingContext != null) ((global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel)bindingContext).IsWithPassword = value; },
								new global::System.Tuple<global::System.Func<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, object>, string>[] {
								new global::System.Tuple<global::System.Func<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, object>, string>(bindingContext => (global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel)bindingContext, "IsWithPassword"),
								});
			bindingBase = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension<global::Microsoft.Maui.Controls.BindingBase>)_BindingExtension19).ProvideValue (null);
			boxView_.SetBinding (Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, (Microsoft.Maui.Controls.BindingBase)bindingBase);
			grid_1.Children.Add (boxView_);
			label_2.SetValue (Microsoft.Maui.Controls.Label.TextProperty, "新密码");
			label_2.SetValue (Microsoft.Maui.Controls.Grid.RowProperty, 1);
			_StaticResourceExtension22.Key = "Gray600";
			label_2.SetValue (Microsoft.Maui.Controls.Label.TextColorProperty, _StaticResourceExtension22.ProvideValue (CreateServiceProvider (new object[] { label_2, grid_1, stackLayout_, frame_, grid_3, this }, Microsoft.Maui.Controls.Label.TextColorProperty, nameScope, 41, 56)));
			label_2.SetValue (Microsoft.Maui.Controls.Label.FontSizeProperty, 18.0);
			label_2.SetValue (Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
			grid_1.Children.Add (label_2);
			entry_1.SetValue (Microsoft.Maui.Controls.Grid.RowProperty, 1);
			entry_1.SetValue (Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
			entry_1.SetValue (Microsoft.Maui.Controls.Entry.IsPasswordProperty, true);
			_BindingExtension21.Path = "NewPassword";
			_BindingExtension21.TypedBinding = new global::Microsoft.Maui.Controls.Internals.TypedBinding<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, string> (
								bindingContext => bindingContext != null ? new global::System.ValueTuple<string, bool> (((global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel)bindingContext).NewPassword, true) : default,
								(bindingContext, value) => { if (bindingContext != null) ((global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel)bindingContext).NewPassword = value; },
								new global::System.Tuple<global::System.Func<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, object>, string>[] {
								new global::System.Tuple<global::System.Func<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, object>, string>(bindingContext => (global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel)bindingContext, "NewPassword"),
								});
			bindingBase = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension<global::Microsoft.Maui.Controls.BindingBase>)_BindingExtension21).ProvideValue (null);
			entry_1.SetBinding (Microsoft.Maui.Controls.Entry.TextProperty, (Microsoft.Maui.Controls.BindingBase)bindingBase);
			entry_1.SetValue (Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Fill);
			entry_1.SetValue (Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
			entry_1.SetValue (Microsoft.Maui.Controls.Entry.PlaceholderProperty, "填写新密码");
			entry_1.SetValue (Microsoft.Maui.Controls.Entry.FontSizeProperty, 18.0);
			grid_1.Children.Add (entry_1);
			boxView_1.SetValue (Microsoft.Maui.Controls.Grid.RowProperty, 1);
			boxView_1.SetValue (Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
			boxView_1.SetValue (Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.End);
			boxView_1.SetValue (Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Fill);
			boxView_1.SetValue (Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 1.0);
			boxView_1.SetValue (Microsoft.Maui.Controls.BoxView.ColorProperty, Microsoft.Maui.Graphics.Colors.LightGray);
			grid_1.Children.Add (boxView_1);
			label_3.SetValue (Microsoft.Maui.Controls.Label.TextProperty, "确认新密码");
			label_3.SetValue (Microsoft.Maui.Controls.Grid.RowProperty, 2);
			_StaticResourceExtension25.Key = "Gray600";
			label_3.SetValue (Microsoft.Maui.Controls.Label.TextColorProperty, _StaticResourceExtension25.ProvideValue (CreateServiceProvider (new object[] { label_3, grid_1, stackLayout_, frame_, grid_3, this }, Microsoft.Maui.Controls.Label.TextColorProperty, nameScope, 45, 58)));
			label_3.SetValue (Microsoft.Maui.Controls.Label.FontSizeProperty, 18.0);
			label_3.SetValue (Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
			grid_1.Children.Add (label_3);
			entry_2.SetValue (Microsoft.Maui.Controls.Grid.RowProperty, 2);
			entry_2.SetValue (Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
			entry_2.SetValue (Microsoft.Maui.Controls.Entry.IsPasswordProperty, true);
			_BindingExtension23.Path = "ConfirmNewPassword";
			_BindingExtension23.TypedBinding = new global::Microsoft.Maui.Controls.Internals.TypedBinding<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, string> (
								bindingContext => bindingContext != null ? new global::System.ValueTuple<string, bool> (((global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel)bindingContext).ConfirmNewPassword, true) : default,
								(bindingContext, value) => { if (bindingContext != null) ((global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel)bindingContext).ConfirmNewPassword = value; },
								new global::System.Tuple<global::System.Func<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, object>, string>[] {
								new global::System.Tuple<global::System.Func<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, object>, string>(bindingContext => (global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel)bindingContext, "ConfirmNewPassword"),
								});
			bindingBase = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension<global::Microsoft.Maui.Controls.BindingBase>)_BindingExtension23).ProvideValue (null);
			entry_2.SetBinding (Microsoft.Maui.Controls.Entry.TextProperty, (Microsoft.Maui.Controls.BindingBase)bindingBase);
			entry_2.SetValue (Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Fill);
			entry_2.SetValue (Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
			entry_2.SetValue (Microsoft.Maui.Controls.Entry.PlaceholderProperty, "再次填写确认");
			entry_2.SetValue (Microsoft.Maui.Controls.Entry.FontSizeProperty, 18.0);
			grid_1.Children.Add (entry_2);
			boxView_2.SetValue (Microsoft.Maui.Controls.Grid.RowProperty, 2);
			boxView_2.SetValue (Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
			boxView_2.SetValue (Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.End);
			boxView_2.SetValue (Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Fill);
			boxView_2.SetValue (Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 1.0);
			boxView_2.SetValue (Microsoft.Maui.Controls.BoxView.ColorProperty, Microsoft.Maui.Graphics.Colors.LightGray);
			grid_1.Children.Add (boxView_2);
			stackLayout_.Children.Add (grid_1);
			animateContentButton_.SetValue (Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
			_StaticResourceExtension29.Key = "SecondaryAnimateButtonStyle";
			animateContentButton_.SetValue (Microsoft.Maui.Controls.VisualElement.StyleProperty, _StaticResourceExtension29.ProvideValue (CreateServiceProvider (new object[] { animateContentButton_, stackLayout_, frame_, grid_3, this }, Microsoft.Maui.Controls.VisualElement.StyleProperty, nameScope, 50, 65)));
			_BindingExtension25.Path = "CompleteCommand";
			_BindingExtension25.TypedBinding = new global::Microsoft.Maui.Controls.Internals.TypedBinding<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, global::System.Windows.Input.ICommand> (
								bindingContext => bindingContext != null ? new global::System.ValueTuple<global::System.Windows.Input.ICommand, bool> (((global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel)bindingContext).CompleteCommand, true) : default,
								null,
								new global::System.Tuple<global::System.Func<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, object>, string>[] {
									new global::System.Tuple<global::System.Func<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, object>, string>(bindingContext => (global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel)bindingContext, "CompleteCommand"),
								});
			bindingBase = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension<global::Microsoft.Maui.Controls.BindingBase>)_BindingExtension25).ProvideValue (null);
			animateContentButton_.SetBinding (Com.Ixnotec.SmartDialog.Student.Controls.AnimateContentButton.CommandProperty, (Microsoft.Maui.Controls.BindingBase)bindingBase);
			label_4.SetValue (Microsoft.Maui.Controls.Label.TextProperty, "确认修改");
			_StaticResourceExtension31.Key = "SubmitButtonLabelStyle";
			label_4.SetValue (Microsoft.Maui.Controls.VisualElement.StyleProperty, _StaticResourceExtension31.ProvideValue (CreateServiceProvider (new object[] { label_4, animateContentButton_, stackLayout_, frame_, grid_3, this }, Microsoft.Maui.Controls.VisualElement.StyleProperty, nameScope, 51, 44)));
			animateContentButton_.SetValue (Microsoft.Maui.Controls.Border.ContentProperty, label_4);
			stackLayout_.Children.Add (animateContentButton_);
			frame_.SetValue (Microsoft.Maui.Controls.ContentView.ContentProperty, stackLayout_);
			grid_3.Children.Add (frame_);
			frame_1.SetValue (Microsoft.Maui.Controls.Grid.RowProperty, 3);
			frame_1.SetValue (Microsoft.Maui.Controls.VisualElement.BackgroundProperty, Microsoft.Maui.Controls.Brush.White);
			frame_1.SetValue (Microsoft.Maui.Controls.View.MarginProperty, new Microsoft.Maui.Thickness (5, 10, 5, 0));
			grid_2.SetValue (Microsoft.Maui.Controls.Grid.ColumnDefinitionsProperty, new Microsoft.Maui.Controls.ColumnDefinitionCollection (new global::Microsoft.Maui.Controls.ColumnDefinition[] {
		new global::Microsoft.Maui.Controls.ColumnDefinition (Microsoft.Maui.GridLength.Auto)
		, new global::Microsoft.Maui.Controls.ColumnDefinition (Microsoft.Maui.GridLength.Star)
		, new global::Microsoft.Maui.Controls.ColumnDefinition (new global::Microsoft.Maui.GridLength(20))
		}));
			_BindingExtension27.Path = "DeleteAccountCommand";
			_BindingExtension27.TypedBinding = new global::Microsoft.Maui.Controls.Internals.TypedBinding<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, global::System.Windows.Input.ICommand> (
								bindingContext => bindingContext != null ? new global::System.ValueTuple<global::System.Windows.Input.ICommand, bool> (((global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel)bindingContext).DeleteAccountCommand, true) : default,
								null,
								new global::System.Tuple<global::System.Func<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, object>, string>[] {
									new global::System.Tuple<global::System.Func<global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel, object>, string>(bindingContext => (global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel)bindingContext, "DeleteAccountCommand"),
								});
			bindingBase = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension<global::Microsoft.Maui.Controls.BindingBase>)_BindingExtension27).ProvideValue (null);
			tapGestureRecognizer_.SetBinding (Microsoft.Maui.Controls.TapGestureRecognizer.CommandProperty, (Microsoft.Maui.Controls.BindingBase)bindingBase);
			grid_2.GestureRecognizers.Add (tapGestureRecognizer_);
			label_5.SetValue (Microsoft.Maui.Controls.Label.TextProperty, "删除账号");
			_StaticResourceExtension35.Key = "PrimaryWarning";
			label_5.SetValue (Microsoft.Maui.Controls.Label.TextColorProperty, _StaticResourceExtension35.ProvideValue (CreateServiceProvider (new object[] { label_5, grid_2, frame_1, grid_3, this }, Microsoft.Maui.Controls.Label.TextColorProperty, nameScope, 61, 25)));
			label_5.SetValue (Microsoft.Maui.Controls.Label.FontSizeProperty, 18.0);
			label_5.SetValue (Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
			label_5.SetValue (Microsoft.Maui.Controls.View.MarginProperty, new Microsoft.Maui.Thickness (15));
			grid_2.Children.Add (label_5);
			image_1.SetValue (Microsoft.Maui.Controls.Grid.ColumnProperty, 2);
			image_1.SetValue (Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.End);
			image_1.SetValue (Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
			image_1.SetValue (Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, 20.0);
			image_1.SetValue (Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 20.0);
			image_1.SetValue (Microsoft.Maui.Controls.Image.SourceProperty, Microsoft.Maui.Controls.ImageSource.FromFile ("forward.png"));
			grid_2.Children.Add (image_1);
			frame_1.SetValue (Microsoft.Maui.Controls.ContentView.ContentProperty, grid_2);
			grid_3.Children.Add (frame_1);

			this.SetValue (Microsoft.Maui.Controls.ContentPage.ContentProperty, grid_3);
		}
		/// <summary>
		/// Holds the page and view model between Initialize and Cleanup; Update reads _targetRoot,
		/// so it is valid only after Initialize.
		/// </summary>
		private class ChangePasswordPage_Bindings_this {
			private global::Com.Ixnotec.SmartDialog.Student.Views.ChangePasswordPage _targetRoot;
			private global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel _dataRoot;

			public void Initialize (global::Com.Ixnotec.SmartDialog.Student.Views.ChangePasswordPage targetRoot, global::Com.Ixnotec.SmartDialog.Student.ViewModels.ChangePasswordViewModel dataRoot) {
				_targetRoot = targetRoot;
				_dataRoot = dataRoot;
				Update ();
			}
			/// <summary>
			/// Only clears references; the handler on the page stays subscribed.
			/// </summary>
			public void Cleanup () {
				if (_targetRoot != null) {
					_dataRoot = null;
					_targetRoot = null;
				}
			}
			public void Update () {
				// The static SafeTopMargin is converted to a GridLength, so a number like 24 gives
				// an absolute 24-unit row.
				_targetRoot.rowDefinition1.Height = ((global::Microsoft.Maui.GridLength)global::Com.Ixnotec.SmartDialog.Student.Utils.CommonUtils.SafeTopMargin);
			}
		}
	}
}
