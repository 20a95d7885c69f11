/*
 * Runs a callback over and over at a fixed interval on the platform timer until Stop is called.
 */
namespace Com.Ixnotec.Ai.TalkEasy.Services;
internal class CustomTimer
{
    private readonly TimeSpan timespan;
    private readonly Action callback;
    private CancellationTokenSource cancellation;
    public string Data { get; set; }

    public CustomTimer(TimeSpan timespan, Action callback)
    {
        this.timespan = timespan;
        this.callback = callback;
        this.cancellation = new CancellationTokenSource();
    }

    public void Start()
    {
        // Captures this source so this timer loop ends only when this source is cancelled, even
        // after Stop swaps in a new one.
        var cts = cancellation;
        Device.StartTimer(timespan, () => {
            if (cts.IsCancellationRequested)
            {
                return false;
            }

            callback.Invoke();

            return true;  // True = Repeat again, False = Stop the timer
        });
    }

    public void Stop()
    {
        // Swaps in a fresh source atomically and cancels the old one, so the running loop ends at
        // its next tick and a later Start gets an uncancelled source.
        Interlocked.Exchange(ref cancellation, new CancellationTokenSource()).Cancel();
    }
}
