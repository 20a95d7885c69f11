// Stand-in for the CompiledBindings.MAUI runtime that the generated *_DataTemplate* / *_Bindings_* classes call.
using System.ComponentModel;

namespace CompiledBindings.MAUI;

/// <summary>Generated per data template: binds the template's named elements to the root's binding context.</summary>
public interface IGeneratedDataTemplate
{
    void Initialize(Element rootElement);
    void Cleanup(Element rootElement);
}

/// <summary>
/// Attached property that joins a generated class to the root element of a template instance, e.g.
/// &lt;g0:DataTemplateBindings.Bindings&gt;&lt;local:RechargePage_DataTemplate0/&gt;&lt;/g0:DataTemplateBindings.Bindings&gt;.
/// </summary>
public static class DataTemplateBindings
{
    public static readonly BindableProperty BindingsProperty = BindableProperty.CreateAttached("Bindings", typeof(IGeneratedDataTemplate),
        typeof(DataTemplateBindings), null, propertyChanged: (b, o, n) =>
        {
            var root = (Element)b;
            (o as IGeneratedDataTemplate)?.Cleanup(root);
            (n as IGeneratedDataTemplate)?.Initialize(root);
        });

    public static IGeneratedDataTemplate GetBindings(BindableObject element) => (IGeneratedDataTemplate)element.GetValue(BindingsProperty);

    public static void SetBindings(BindableObject element, IGeneratedDataTemplate value) => element.SetValue(BindingsProperty, value);
}

public static class CompiledBindingsHelper
{
    /// <summary>Moves handler from the source held in <paramref name="source"/> to <paramref name="value"/>.</summary>
    public static void SetPropertyChangedEventHandler(ref INotifyPropertyChanged source, object value, PropertyChangedEventHandler handler)
    {
        var next = value as INotifyPropertyChanged;
        if (ReferenceEquals(source, next)) return;
        if (source != null) source.PropertyChanged -= handler;
        source = next;
        if (source != null) source.PropertyChanged += handler;
    }

    /// <summary>The bindings object if still alive; otherwise runs cleanup and gives null.</summary>
    public static T TryGetBindings<T>(ref WeakReference bindingsWeakRef, Action cleanup) where T : class
    {
        if (bindingsWeakRef?.Target is T bindings) return bindings;
        bindingsWeakRef = null;
        cleanup();
        return null;
    }
}
