/*
 * Repeats a callback at a fixed interval on the MAUI timer; Stop cancels the running loop and
 * leaves a fresh token ready for the next Start.
 */
using System;
using System.Threading;

namespace Com.Ixnotec.SmartDialog.Student.Services
{
    class CustomTimer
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
		    // The loop keeps this source, so after Stop swaps it out, the old loop ends at its
		    // next tick without calling back.
		    CancellationTokenSource cts = this.cancellation; // safe copy
		    Microsoft.Maui.Controls.Device.StartTimer(timespan, () => {
			    if (cts.IsCancellationRequested) return false;
			    this.callback.Invoke();
			    return true;
		    });
	    }

	    public void Stop()
	    {
		    Interlocked.Exchange(ref cancellation, new CancellationTokenSource()).Cancel();
	    }
    }
}
