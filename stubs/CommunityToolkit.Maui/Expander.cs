// Stand-in for CommunityToolkit.Maui.Views.Expander: a header that, when tapped, shows or hides the
// content and runs Command.
using System.Windows.Input;

namespace CommunityToolkit.Maui.Views;

public enum ExpandDirection { Down, Up }

[ContentProperty(nameof(Content))]
public class Expander : ContentView
{
    public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander),
        propertyChanged: (b, o, n) => ((Expander)b).Arrange());
    public static new readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander),
        propertyChanged: (b, o, n) => ((Expander)b).Arrange());
    public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false,
        BindingMode.TwoWay, propertyChanged: (b, o, n) => ((Expander)b).Arrange());
    public static readonly BindableProperty DirectionProperty = BindableProperty.Create(nameof(Direction), typeof(ExpandDirection), typeof(Expander), ExpandDirection.Down,
        propertyChanged: (b, o, n) => ((Expander)b).Arrange());
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(Expander));
    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(Expander));

    readonly VerticalStackLayout stack = new();
    readonly ContentView headerHolder = new();

    public Expander()
    {
        var tap = new TapGestureRecognizer();
        // A tap flips IsExpanded and then runs Command; unlike the toolkit's Expander, this stub
        // raises no ExpandedChanged event.
        tap.Tapped += (s, e) =>
        {
            IsExpanded = !IsExpanded;
            if (Command?.CanExecute(CommandParameter) == true) Command.Execute(CommandParameter);
        };
        headerHolder.GestureRecognizers.Add(tap);
        base.Content = stack;
    }

    public View Header { get => (View)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
    public new View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }
    public ExpandDirection Direction { get => (ExpandDirection)GetValue(DirectionProperty); set => SetValue(DirectionProperty, value); }
    public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

    /// <summary>Header first, the content under it (above it for Up) while expanded.</summary>
    void Arrange()
    {
        headerHolder.Content = Header;
        stack.Clear();
        if (IsExpanded && Content != null && Direction == ExpandDirection.Up) stack.Add(Content);
        stack.Add(headerHolder);
        if (IsExpanded && Content != null && Direction == ExpandDirection.Down) stack.Add(Content);
    }
}
