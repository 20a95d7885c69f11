// Stand-in for CommunityToolkit.Maui.Core.Platform.KeyboardExtensions. The host has no soft keyboard of
// its own: the keyboard counts as showing while the text input has focus, and hiding it takes the focus away.
namespace CommunityToolkit.Maui.Core.Platform;

public static class KeyboardExtensions
{
    public static bool IsSoftKeyboardShowing(this ITextInput targetView) => targetView is VisualElement { IsFocused: true };

    public static Task<bool> HideKeyboardAsync(this ITextInput targetView, CancellationToken token)
    {
        if (targetView is not VisualElement { IsFocused: true } element) return Task.FromResult(false);
        element.Unfocus();
        ((IView)element).IsFocused = false;
        return Task.FromResult(true);
    }
}
