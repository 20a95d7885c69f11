// Stand-in for the phone's screen and touch: starts the app like Android does (MainApplication, then
// MainActivity), prints the current screen as numbered lines and reads touch commands, one a line,
// from a terminal or a pipe, printing the screen again after each.
using System.Diagnostics;
using System.Text;
using Android.Runtime;
using Com.Ixnotec.SmartDialog.Student;
using Microsoft.Maui.Controls;
using Stubs;
using Stubs.Device;

// Unlike Android, the application is built with a zero handle, and all app work runs on UiThread
// through Invoke while this thread reads commands. A command splits into at most three words, so
// type keeps the spaces in its text, and its line number points into the screen printed last.
// Before printing, Show waits for the UI thread to go idle and for HttpWatch's in-flight request
// count to reach zero, giving up on unfinished requests after 20 seconds, and prints only toasts
// added since the last print.
Console.OutputEncoding = Encoding.UTF8;
DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
MainActivity activity = null;
UiThread.Start();
UiThread.Invoke(() =>
{
    var app = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
    app.OnCreate();
    activity = new MainActivity();
    activity.PerformCreate(null);
});
var printer = new ScreenPrinter();
var toastsSeen = 0;
Show();

string input;
while ((input = Console.ReadLine()) != null)
{
    input = input.Trim();
    if (input.Length == 0 || input.StartsWith('#')) continue;
    if (Console.IsInputRedirected) Console.WriteLine("> " + input);
    if (input == "quit") break;
    try
    {
        if (!Run(input.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries))) continue;
    }
    catch (Exception e)
    {
        Console.WriteLine("error: " + e.GetBaseException().Message);
    }
    if (activity.IsFinishing) { Console.WriteLine("(the app has closed)"); break; }
    Show();
}
return 0;

// Runs one command; false when there is no new screen to print.
bool Run(string[] args)
{
    string note = null;
    var arg = args.Length > 1 ? args[1] : "";
    switch (args[0])
    {
        case "tap":
            var tap = Line(arg).Tap;
            UiThread.Invoke(() => note = tap == null ? "(nothing happens)" : tap());
            break;
        case "type":
            var element = Line(arg).Element;
            UiThread.Invoke(() => note = ScreenPrinter.Type(element, args.Length > 2 ? args[2] : ""));
            break;
        case "press" or "release" or "long":
            var target = ScreenPrinter.Pressable(Line(arg).Element) ?? throw new InvalidOperationException("nothing to press on that line");
            if (args[0] == "long" && target is Syncfusion.Maui.Core.SfEffectsView effects) { UiThread.Invoke(effects.RaiseLongPressed); break; }
            if (args[0] != "release") UiThread.Invoke(() => Touch(target, true));
            if (args[0] == "long") Thread.Sleep(1000);
            if (args[0] != "press") UiThread.Invoke(() => Touch(target, false));
            break;
        case "back":
            UiThread.Invoke(() =>
            {
                if (DeviceScreen.Dialogs.LastOrDefault() is { } dialog) dialog.Answer(dialog.Buttons.Count - 1);
                else if (DeviceScreen.Overlays.LastOrDefault() is { } overlay) overlay.Close();
                else activity.OnBackPressed();
            });
            break;
        case "wait":
            Thread.Sleep(int.Parse(arg));
            break;
        case "show":
            break;
        case "mic":
            DeviceScreen.MicrophoneFile = Path.GetFullPath(arg);
            break;
        case "photo":
            DeviceScreen.PhotoFile = arg is "" or "none" ? null : Path.GetFullPath(arg);
            break;
        case "network":
            Essentials.Connectivity.SetNetwork(arg == "on");
            break;
        default:
            Console.WriteLine("commands: tap N | type N TEXT | press N | release N | long N | back | wait MS | show | mic WAVFILE | photo IMAGEFILE|none | network on|off | quit");
            return false;
    }
    if (note != null) Console.WriteLine(note);
    return true;
}

ScreenLine Line(string number)
{
    var line = int.TryParse(number, out var n) && n >= 1 && n <= printer.Lines.Count ? printer.Lines[n - 1] : throw new ArgumentException($"no line {number}");
    return line.Covered ? throw new InvalidOperationException($"line {number} is under the popup or alert on top") : line;
}

void Touch(Element target, bool down)
{
    switch (target)
    {
        case Com.Ixnotec.SmartDialog.Student.Core.ITouchAction touch:
            if (down) touch.TouchesBegan(); else touch.TouchesEnded(target);
            break;
        case Button button:
            if (down) button.SendPressed(); else button.SendReleased();
            break;
        case ImageButton image:
            if (down) image.SendPressed(); else image.SendReleased();
            break;
    }
}

// Waits until the UI thread is quiet and no HTTP request is under way, then prints the screen and new toasts.
void Show()
{
    var end = DateTime.UtcNow.AddSeconds(20);
    do
    {
        UiThread.WaitIdle(300, 8000);
        while (HttpWatch.InFlight > 0 && DateTime.UtcNow < end) Thread.Sleep(20);
        UiThread.WaitIdle(300, 8000);
    } while (HttpWatch.InFlight > 0 && DateTime.UtcNow < end);

    string text = null;
    UiThread.Invoke(() => text = printer.Render(CurrentPage()));
    Console.WriteLine(text);
    lock (DeviceScreen.Toasts)
    {
        if (DeviceScreen.Toasts.Count > toastsSeen) Console.WriteLine("-- toasts: " + string.Join(" | ", DeviceScreen.Toasts.Skip(toastsSeen)));
        toastsSeen = DeviceScreen.Toasts.Count;
    }
    Console.WriteLine();
}

// The page on top: the last modal page, else the navigation stack's current page.
Page CurrentPage()
{
    var page = activity.MauiWindow?.Page;
    if (page?.Navigation.ModalStack.LastOrDefault() is { } modal) page = modal;
    while (true)
    {
        var inner = page switch
        {
            NavigationPage nav => nav.CurrentPage,
            FlyoutPage flyout => flyout.Detail,
            TabbedPage tabs => tabs.CurrentPage,
            _ => null,
        };
        if (inner == null || inner == page) return page;
        page = inner;
    }
}

/// <summary>Counts HTTP requests under way (HttpClient's diagnostic events), so the screen is printed after they finish.</summary>
internal sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
{
    private static int inFlight;
    public static int InFlight => Volatile.Read(ref inFlight);

    public void OnNext(DiagnosticListener listener)
    {
        if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this);
    }

    public void OnNext(KeyValuePair<string, object> e)
    {
        if (e.Key == "System.Net.Http.Request") Interlocked.Increment(ref inFlight);
        else if (e.Key == "System.Net.Http.Response") Interlocked.Decrement(ref inFlight);
    }

    public void OnCompleted() { }
    public void OnError(Exception error) { }
}
