/*
 * Manages the keyboard and top spacing for a password-change page. Pressing return in an entry
 * hides the keyboard, and the last focused entry is remembered so that OK can dismiss its
 * keyboard. The top row gets the safe margin whenever a ChangePasswordViewModel is bound.
 */
using CommunityToolkit.Maui.Core.Platform;
using Com.Ixnotec.SmartDialog.Student.Utils;
using Com.Ixnotec.SmartDialog.Student.ViewModels;

namespace Com.Ixnotec.SmartDialog.Student.Views
{
    public partial class ChangePasswordPage : BasePage<ChangePasswordViewModel>
    {
        /// <summary>
        /// Set by EntryFocused and never cleared, so it can still refer to an entry that has lost
        /// focus.
        /// </summary>
        Entry focusedEntry;
        bool afterConstructorInitialized;
        public ChangePasswordPage()
        {
            InitializeComponent();
            InitializeAfterConstructor();
        }

        void EntryCompleted(object sender, EventArgs e)
        {
            if (sender is not Entry entry) return;
            entry.HideKeyboardAsync(CancellationToken.None);
        }


        void InitializeAfterConstructor()
        {
            // This guard subscribes the handler only once, so a second call cannot attach it
            // twice.
            if (afterConstructorInitialized) return;
            afterConstructorInitialized = true;
            BindingContextChanged += this_BindingContextChanged;
            // Covers a context set before subscribing, since the event reports only later changes.
            if (BindingContext is ChangePasswordViewModel)
            {
                rowDefinition1.Height = CommonUtils.SafeTopMargin;
            }
        }
        void this_BindingContextChanged(object sender, EventArgs e)
        {
            if (((Element)sender).BindingContext is ChangePasswordViewModel)
            {
                rowDefinition1.Height = CommonUtils.SafeTopMargin;
            }
        }

        void OkClicked(object sender, EventArgs e)
        {
            // Because focusedEntry can be stale, the keyboard is hidden only if that entry still
            // has focus and its keyboard is showing.
            if (focusedEntry is not null && focusedEntry.IsFocused && focusedEntry.IsSoftKeyboardShowing())
            {
                focusedEntry.HideKeyboardAsync(CancellationToken.None);
            }
        }

        void EntryFocused(object sender, FocusEventArgs e)
        {
            focusedEntry = sender as Entry;
        }
    }
}
