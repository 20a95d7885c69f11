// Stand-in for MAUI's Android host: MauiApplication builds the app like Android's Application
// does, MauiAppCompatActivity creates the window, and headless handlers stand where the native
// views would be, so navigation, page lifecycle and alerts run as on a phone.
using Android.OS;
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;
using Stubs;

namespace Microsoft.Maui
{
    public abstract class MauiApplication : Android.App.Application, IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership) { }

        public static MauiApplication Current { get; private set; }

        public IServiceProvider Services { get; protected set; }

        public IApplication Application { get; protected set; }

        protected abstract MauiApp CreateMauiApp();

        public override void OnCreate()
        {
            base.OnCreate();
            UiThread.Start();
            if (SynchronizationContext.Current == null && UiThread.IsCurrent == false)
                SynchronizationContext.SetSynchronizationContext(UiThread.Context);
            Stubs.Essentials.Install(GetType().Assembly);
            Current = this;
            IPlatformApplication.Current = this;
            var mauiApp = CreateMauiApp();
            Services = mauiApp.Services;
            Application = Services.GetRequiredService<IApplication>();
        }
    }

    public class MauiAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        public Microsoft.Maui.Controls.Window MauiWindow { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Microsoft.Maui.ApplicationModel.AndroidPlatform.CurrentActivity = this;
            var app = MauiApplication.Current;
            var context = new MauiContext(new HostServices(app.Services));
            MauiWindow = (Microsoft.Maui.Controls.Window)app.Application.CreateWindow(new ActivationState(context));
            // Right after its handlers are attached, the window is created, activated and resumed
            // in one go here, whereas on Android activation and resume follow the activity's later
            // OnResume.
            HeadlessHandlers.Attach(MauiWindow, context);
            ((IWindow)MauiWindow).Created();
            ((IWindow)MauiWindow).Activated();
            ((IWindow)MauiWindow).Resumed();
        }

        public override void OnBackPressed()
        {
            if (!((IWindow)MauiWindow).BackButtonClicked())
                Finish();
        }
    }

    /// <summary>The window's services: the app's, plus the alert and action-sheet presenters MAUI asks for by key.</summary>
    internal sealed class HostServices : IKeyedServiceProvider
    {
        private readonly IServiceProvider _inner;
        public HostServices(IServiceProvider inner) { _inner = inner; }

        public object GetService(Type serviceType) => _inner.GetService(serviceType);

        public object GetKeyedService(Type serviceType, object serviceKey) => serviceKey switch
        {
            "Microsoft.Maui.Controls.DisplayAlert" => new Func<Microsoft.Maui.Controls.Page, AlertArguments, Task<bool>>((_, a) =>
                Show(a.Title, a.Message, a.Accept == null ? new[] { a.Cancel } : new[] { a.Accept, a.Cancel }).ContinueWith(t => a.Accept != null && t.Result == 0)),
            "Microsoft.Maui.Controls.DisplayActionSheet" => new Func<Microsoft.Maui.Controls.Page, ActionSheetArguments, Task<string>>((_, a) =>
            {
                var buttons = a.Buttons.Where(b => b != null).Concat(new[] { a.Destruction, a.Cancel }.Where(b => b != null)).ToList();
                return Show(a.Title, null, buttons).ContinueWith(t => buttons[t.Result]);
            }),
            _ => (_inner as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey),
        };

        public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
            GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service {serviceType} for {serviceKey}");

        private static Task<int> Show(string title, string message, IReadOnlyList<string> buttons)
        {
            var answer = new TaskCompletionSource<int>();
            Dialog dialog = null;
            dialog = new Dialog
            {
                Title = title, Message = message, Buttons = buttons,
                Answer = i => { DeviceScreen.Dialogs.Remove(dialog); DeviceScreen.RaiseChanged(); answer.TrySetResult(i); }
            };
            DeviceScreen.Dialogs.Add(dialog);
            DeviceScreen.RaiseChanged();
            return answer.Task;
        }
    }

    /// <summary>Handlers with no native view: they let pages count as shown and answer navigation requests at once.</summary>
    internal static class HeadlessHandlers
    {
        // Popup contents are no window descendants: they get their handlers when shown.
        private static Action<Microsoft.Maui.Controls.Element> _attachOverlay;
        static HeadlessHandlers() => DeviceScreen.Overlays.CollectionChanged += (_, e) =>
        {
            foreach (var overlay in e.NewItems?.OfType<Overlay>() ?? []) if (overlay.Content != null) _attachOverlay?.Invoke(overlay.Content);
        };

        public static void Attach(Microsoft.Maui.Controls.Window window, IMauiContext context)
        {
            var appAssembly = MauiApplication.Current.Application.GetType().Assembly;
            var windowHandler = new HeadlessWindowHandler();
            windowHandler.SetMauiContext(context);
            window.Handler = windowHandler;
            void AttachPage(Microsoft.Maui.Controls.Element element)
            {
                if (element is Microsoft.Maui.Controls.Page page && page.Handler == null)
                {
                    IViewHandler handler = page is IStackNavigationView ? new HeadlessNavigationHandler() : new HeadlessPageHandler();
                    handler.SetMauiContext(context);
                    page.Handler = handler;
                }
                // Views the app maps to its own handlers (e.g. a snapshot view) get them, as on the phone.
                else if (element is Microsoft.Maui.Controls.View view && view.Handler == null
                         && context.Handlers.GetHandlerType(view.GetType()) is { } type && type.Assembly == appAssembly)
                {
                    // Only views whose mapped handler type lives in the app's assembly get a
                    // handler here; built-in controls stay without one, unlike Android, where
                    // every shown view gets its platform handler.
                    var handler = (IViewHandler)Activator.CreateInstance(type);
                    handler.SetMauiContext(context);
                    view.Handler = handler;
                }
            }
            void AttachTree(Microsoft.Maui.Controls.Element element)
            {
                AttachPage(element);
                foreach (var child in ((Microsoft.Maui.Controls.IElementController)element).LogicalChildren.ToList()) AttachTree(child);
            }
            _attachOverlay = AttachTree;
            window.DescendantAdded += (_, e) => AttachPage(e.Element);
            window.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(window.Page) && window.Page != null) AttachTree(window.Page); };
            window.ModalPushing += (_, e) => AttachTree(e.Modal);
            if (window.Page != null) AttachTree(window.Page);
        }
    }

    internal sealed class HeadlessWindowHandler : ElementHandler<IWindow, object>
    {
        public HeadlessWindowHandler() : base(new PropertyMapper<IWindow, HeadlessWindowHandler>()) { }
        protected override object CreatePlatformElement() => new object();
    }

    internal sealed class HeadlessPageHandler : ViewHandler<IView, object>
    {
        public HeadlessPageHandler() : base(new PropertyMapper<IView, HeadlessPageHandler>()) { }
        protected override object CreatePlatformView() => new object();
    }

    internal sealed class HeadlessNavigationHandler : ViewHandler<IStackNavigationView, object>
    {
        public HeadlessNavigationHandler() : base(new PropertyMapper<IStackNavigationView, HeadlessNavigationHandler>(),
            new CommandMapper<IStackNavigationView, HeadlessNavigationHandler>
            {
                [nameof(IStackNavigation.RequestNavigation)] = (_, view, args) => view.NavigationFinished(((NavigationRequest)args!).NavigationStack),
            })
        { }

        protected override object CreatePlatformView() => new object();
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    /// <summary>What MAUI's Platform class gives on Android: the current activity and the app context.</summary>
    public static class AndroidPlatform
    {
        public static Android.App.Activity CurrentActivity { get; internal set; }
        public static Android.Content.Context AppContext => Android.App.Application.Context;
    }
}
