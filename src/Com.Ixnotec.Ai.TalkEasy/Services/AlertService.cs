/*
 * Shows modal alerts and action sheets on the application's current main page and returns the
 * dialog's task so callers can await the user's choice. Each method first checks that an
 * application and a main page exist and throws InvalidOperationException otherwise, so it can only
 * be called once the main page is set.
 */
using Com.Ixnotec.Ai.TalkEasy.Core;

namespace Com.Ixnotec.Ai.TalkEasy.Services;

public class AlertService : IAlertService
{
	public Task DisplayAlertAsync(string title, string message, string cancel)
	{
        if (Application.Current == null || Application.Current.MainPage == null)
        {
            throw new InvalidOperationException("Application.Current or Application.Current.MainPage cannot be null.");
        }
        return Application.Current.MainPage.DisplayAlert(title, message, cancel);
	}

	/// <summary>
	/// The awaited result is true when the user taps the accept button and false when they tap
	/// cancel.
	/// </summary>
	public Task<bool> DisplayAlertAsync(string title, string message, string accept, string cancel)
	{
        if (Application.Current == null || Application.Current.MainPage == null)
        {
            throw new InvalidOperationException("Application.Current or Application.Current.MainPage cannot be null.");
        }
        return Application.Current.MainPage.DisplayAlert(title, message, accept, cancel);
	}

	/// <summary>
	/// The awaited result is the text of the button the user tapped.
	/// </summary>
	public Task<string> DisplayActionSheetAlertAsync(string title, string cancel, string destruction, params string[] buttons)
	{
        if (Application.Current == null || Application.Current.MainPage == null)
        {
            throw new InvalidOperationException("Application.Current or Application.Current.MainPage cannot be null.");
        }
        return Application.Current.MainPage.DisplayActionSheet(title, cancel, destruction, buttons);
	}
}
