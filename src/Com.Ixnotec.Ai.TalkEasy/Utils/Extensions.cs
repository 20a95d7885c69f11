/*
 * Extension helpers: convert between DateTime and whole Unix-epoch seconds, and run an action on
 * each item of an ObservableCollection.
 */
using Com.Ixnotec.Android.TalkEasy;
using System;
using System.Collections.ObjectModel;

namespace Com.Ixnotec.Ai.TalkEasy.Utils
{
    public static class Extensions
    {
        internal static DateTime BASETIME = new(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc);

        public static long ToServerTime(this DateTime self)
        {
            // The cast drops fractional seconds toward zero: 00:00:01.9 UTC gives 1.
            return (long)(self.ToUniversalTime() - BASETIME).TotalSeconds;
        }

        public static DateTime ServerTimeToLocal(this long timestamp)
        {
            return BASETIME.AddSeconds(timestamp).ToLocalTime();
        }

        public static void ForEach<T>(this ObservableCollection<T> collection, Action<T> action)
        {
            foreach (var item in collection)
            {
                action(item);
            }
        }


    }
}
