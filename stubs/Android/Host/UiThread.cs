// Stand-in for Android's main (UI) thread: one thread with a message queue, the
// SynchronizationContext that async code resumes on, and MAUI's dispatcher and MainThread on it.
using System.Collections.Concurrent;
using System.Reflection;
using Microsoft.Maui.Dispatching;

namespace Stubs;

public static class UiThread
{
    private static readonly BlockingCollection<Action> Queue = new();
    private static Thread _thread;
    private static int _busy;

    public static SynchronizationContext Context { get; } = new UiSynchronizationContext();

    public static bool IsCurrent => Thread.CurrentThread == _thread;

    /// <summary>Starts the thread once and routes MAUI's MainThread and dispatcher to it.</summary>
    public static void Start()
    {
        if (_thread != null) return;
        _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
        _thread.Start();
        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)!
            .Invoke(null, new object[] { new Func<bool>(() => IsCurrent), new Action<Action>(Post) });
        DispatcherProvider.SetCurrent(new UiDispatcherProvider());
    }

    public static void Post(Action action)
    {
        Start();
        Queue.Add(action);
    }

    /// <summary>Runs the action on the UI thread and waits for it (exceptions flow to the caller).</summary>
    public static void Invoke(Action action) => InvokeAsync(() => { action(); return Task.CompletedTask; }).GetAwaiter().GetResult();

    /// <summary>Runs the function on the UI thread; the task ends when the function's task ends.</summary>
    public static Task InvokeAsync(Func<Task> func)
    {
        var done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        Post(async () =>
        {
            try { await func(); done.SetResult(); }
            catch (Exception e) { done.SetException(e); }
        });
        return done.Task;
    }

    /// <summary>Waits until the queue has been empty for quietMs (or timeoutMs passes).</summary>
    public static void WaitIdle(int quietMs = 300, int timeoutMs = 10000)
    {
        var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        var quietSince = DateTime.UtcNow;
        while (DateTime.UtcNow < end)
        {
            if (Queue.Count > 0 || Volatile.Read(ref _busy) > 0) quietSince = DateTime.UtcNow;
            else if ((DateTime.UtcNow - quietSince).TotalMilliseconds >= quietMs) return;
            Thread.Sleep(20);
        }
    }

    /// <summary>Waits (off the UI thread) until the condition, read on the UI thread, holds.</summary>
    public static bool WaitUntil(Func<bool> condition, int timeoutMs = 10000)
    {
        var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        while (DateTime.UtcNow < end)
        {
            var ok = false;
            Invoke(() => ok = condition());
            if (ok) return true;
            Thread.Sleep(30);
        }
        return false;
    }

    private static void Loop()
    {
        SynchronizationContext.SetSynchronizationContext(Context);
        foreach (var action in Queue.GetConsumingEnumerable())
        {
            Interlocked.Increment(ref _busy);
            try { action(); }
            catch (Exception e)
            {
                // Like Android: an exception that reaches the main loop goes to the runtime's hook.
                Console.Error.WriteLine($"[crash] {e.GetType().Name}: {e.Message}");
                Android.Runtime.AndroidEnvironment.RaiseUnhandled(e);
            }
            finally { Interlocked.Decrement(ref _busy); }
        }
    }

    private sealed class UiSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => UiThread.Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent) d(state);
            else Invoke(() => d(state));
        }

        public override SynchronizationContext CreateCopy() => this;
    }

    private sealed class UiDispatcherProvider : IDispatcherProvider
    {
        private static readonly UiDispatcher Dispatcher = new();
        public IDispatcher GetForCurrentThread() => Dispatcher;
    }

    private sealed class UiDispatcher : IDispatcher
    {
        public bool IsDispatchRequired => !IsCurrent;
        public bool Dispatch(Action action) { Post(action); return true; }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(_ => Post(action));
            return true;
        }

        public IDispatcherTimer CreateTimer() => new UiTimer();
    }

    private sealed class UiTimer : IDispatcherTimer
    {
        private Timer _timer;
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _timer != null;
        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            _timer = new Timer(_ => Post(() =>
            {
                if (_timer == null) return;
                if (!IsRepeating) Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}
