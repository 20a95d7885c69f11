// Stand-in for CommunityToolkit.Maui.Behaviors: EventToCommandBehavior(<T>) and SetFocusOnEntryCompletedBehavior.
using System.Globalization;
using System.Reflection;
using System.Windows.Input;

namespace CommunityToolkit.Maui.Behaviors;

/// <summary>Runs Command when the attached view raises the event named by EventName.</summary>
public class EventToCommandBehavior : Behavior<VisualElement>
{
    public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));
    public static readonly BindableProperty EventArgsConverterProperty = BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));

    VisualElement view;
    EventInfo eventInfo;
    Delegate handler;

    public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
    public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
    public IValueConverter EventArgsConverter { get => (IValueConverter)GetValue(EventArgsConverterProperty); set => SetValue(EventArgsConverterProperty, value); }

    protected override void OnAttachedTo(VisualElement bindable)
    {
        base.OnAttachedTo(bindable);
        view = bindable;
        // The behavior's bindings (Command="{Binding ...}") follow the view's binding context.
        BindingContext = bindable.BindingContext;
        bindable.BindingContextChanged += OnViewBindingContextChanged;
        eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
            ?? throw new ArgumentException($"EventToCommandBehavior: no event '{EventName}' on {bindable.GetType().Name}");
        handler = typeof(EventToCommandBehavior).GetMethod(nameof(OnTriggerHandled), BindingFlags.NonPublic | BindingFlags.Instance)
            .CreateDelegate(eventInfo.EventHandlerType, this);
        eventInfo.AddEventHandler(bindable, handler);
    }

    protected override void OnDetachingFrom(VisualElement bindable)
    {
        eventInfo?.RemoveEventHandler(bindable, handler);
        bindable.BindingContextChanged -= OnViewBindingContextChanged;
        view = null;
        base.OnDetachingFrom(bindable);
    }

    void OnViewBindingContextChanged(object sender, EventArgs e) => BindingContext = view?.BindingContext;

    void OnTriggerHandled(object sender, object eventArgs)
    {
        var parameter = ResolveParameter(eventArgs);
        if (Command?.CanExecute(parameter) == true) Command.Execute(parameter);
    }

    protected virtual object ResolveParameter(object eventArgs)
        => CommandParameter ?? EventArgsConverter?.Convert(eventArgs, typeof(object), null, CultureInfo.InvariantCulture) ?? eventArgs;
}

/// <summary>As EventToCommandBehavior, passing the event args (or what the converter makes of them) as TType.</summary>
public class EventToCommandBehavior<TType> : EventToCommandBehavior
{
    protected override object ResolveParameter(object eventArgs)
        => CommandParameter ?? (base.ResolveParameter(eventArgs) is TType value ? value : default(TType));
}

/// <summary>Attached NextElement: when the entry completes, the focus moves to that element.</summary>
public static class SetFocusOnEntryCompletedBehavior
{
    public static readonly BindableProperty NextElementProperty = BindableProperty.CreateAttached("NextElement", typeof(VisualElement),
        typeof(SetFocusOnEntryCompletedBehavior), null, propertyChanged: OnNextElementChanged);

    public static VisualElement GetNextElement(BindableObject view) => (VisualElement)view.GetValue(NextElementProperty);

    public static void SetNextElement(BindableObject view, VisualElement value) => view.SetValue(NextElementProperty, value);

    static void OnNextElementChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not Entry entry) return;
        entry.Completed -= OnCompleted;
        if (newValue != null) entry.Completed += OnCompleted;
    }

    /// <summary>
    /// Unlike the toolkit's behavior, which moves focus by calling Focus on the next element alone,
    /// this stub also unfocuses the entry and writes IsFocused on both views itself, so the focus
    /// state moves even with no platform view to handle Focus.
    /// </summary>
    static void OnCompleted(object sender, EventArgs e)
    {
        if (GetNextElement((BindableObject)sender) is not { } next) return;
        ((Entry)sender).Unfocus();
        ((IView)sender).IsFocused = false;
        next.Focus();
        ((IView)next).IsFocused = true;
    }
}
