/*
 * An ObservableCollection that can add many items with a single Reset notification, instead of one
 * Add notification per item.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Com.Ixnotec.SmartDialog.Student.Controls {
    public class RangableObservableCollection<T> : ObservableCollection<T> {
        public RangableObservableCollection() : base() {
        }

        public void AddRange(IEnumerable<T> range) {
            foreach (var item in range) {
                // Adding through the inner Items list raises no per-item events.
                this.Items.Add(item);
            }
            this.OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            // Reset tells listeners to reread the whole collection.
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Clearing through Items raises nothing, so the whole replacement produces one Reset from
        /// AddRange.
        /// </summary>
        public void Reset(IEnumerable<T> range) {
            this.Items.Clear();
            AddRange(range);
        }
    }
}
