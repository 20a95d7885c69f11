/*
 * Adds bulk loading to ObservableCollection, raising one Reset notification per call instead of
 * one per item.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;

namespace Com.Ixnotec.Ai.TalkEasy.Controls;

/// <summary>
/// 可进行范围Add的ObservableCollection
/// </summary>
public class RangableObservableCollection<T> : ObservableCollection<T>
{
    public void AddRange(IEnumerable<T> range)
    {
        foreach (var item in range)
        {
            // Writes to the inner list raise no events; the notifications below follow even for an
            // empty range.
            this.Items.Add(item);
        }

        this.OnPropertyChanged(new PropertyChangedEventArgs("Count"));
        this.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
        base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    public void Reset(IEnumerable<T> range)
    {
        // The clear raises nothing here, because the Reset that AddRange raises covers it.
        this.Items.Clear();
        this.AddRange(range);
    }
}
