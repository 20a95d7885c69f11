/*
 * Hides the soft keyboard when a password entry completes, or on a tap while the remembered
 * focused entry still has focus and shows its keyboard.
 */
using CommunityToolkit.Maui.Core.Platform;
using Com.Ixnotec.SmartDialog.Student.ViewModels;

namespace Com.Ixnotec.SmartDialog.Student.Views;

public partial class ActivateCardPage : BasePage<ActivateCardViewModel>
{
    private Entry focusedEntry;
    public ActivateCardPage()
	{
		InitializeComponent();
		// Sizes the first row to the shared safe top margin.
		rowDefinition1.Height = Utils.CommonUtils.SafeTopMargin;
	}

    private void PasswordCompleted(object sender, EventArgs e)
    {
        if (sender is not Entry entry)
            return;

        entry.HideKeyboardAsync(CancellationToken.None);
    }

    private void EntryFocused(object sender, FocusEventArgs e)
    {
        // Becomes null if the sender is not an Entry, which the tap handler checks for.
        focusedEntry = sender as Entry;
    }

    private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
    {
        if (focusedEntry != null && focusedEntry.IsFocused && focusedEntry.IsSoftKeyboardShowing())
        {
            focusedEntry.HideKeyboardAsync(CancellationToken.None);
        }
    }
}
