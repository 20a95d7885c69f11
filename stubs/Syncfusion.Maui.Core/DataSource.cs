// Stand-in for Syncfusion.Maui.DataSource: filtering and grouping of a list's items (groups keep their expand state by
// key), and the ForEach extension.
using System.Collections;
using System.Collections.ObjectModel;
using Syncfusion.Maui.DataSource.Extensions;

namespace Syncfusion.Maui.DataSource
{
    public class DataSource
    {
        private Predicate<object> filter;
        private readonly List<GroupResult> groups = new();

        public DataSource()
        {
            GroupDescriptors.CollectionChanged += (s, e) => Changed?.Invoke();
        }

        public ObservableCollection<GroupDescriptor> GroupDescriptors { get; } = new();

        /// <summary>Items for which it answers false are not shown.</summary>
        public Predicate<object> Filter { get => filter; set { filter = value; Changed?.Invoke(); } }

        /// <summary>The groups made by the last grouping, in order of their first item.</summary>
        public IReadOnlyList<GroupResult> Groups => groups;

        internal event Action Changed;

        internal IEnumerable<object> Apply(IEnumerable items) =>
            (items?.Cast<object>() ?? Enumerable.Empty<object>()).Where(x => filter == null || filter(x));

        /// <summary>Groups the items by the first descriptor's key; a key seen before keeps its GroupResult and IsExpand.</summary>
        internal IReadOnlyList<GroupResult> Group(IEnumerable<object> items)
        {
            var descriptor = GroupDescriptors[0];
            var old = groups.ToList();
            groups.Clear();
            foreach (var item in items)
            {
                var key = descriptor.KeyOf(item);
                var group = groups.FirstOrDefault(g => Equals(g.Key, key));
                if (group == null)
                {
                    group = old.FirstOrDefault(g => Equals(g.Key, key)) ?? new GroupResult { Key = key };
                    group.Items.Clear();
                    groups.Add(group);
                }
                group.Items.Add(item);
            }
            return groups;
        }
    }

    public class GroupDescriptor
    {
        public string PropertyName { get; set; }
        public Func<object, object> KeySelector { get; set; }

        internal object KeyOf(object item) =>
            KeySelector != null ? KeySelector(item) : item?.GetType().GetProperty(PropertyName)?.GetValue(item);
    }
}

namespace Syncfusion.Maui.DataSource.Extensions
{
    public class GroupResult
    {
        public object Key { get; init; }
        public List<object> Items { get; } = new();
        public int Count => Items.Count;
        public bool IsExpand { get; set; } = true;
        public override string ToString() => Key?.ToString();
    }

    public static class FunctionalExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source) action(item);
        }
    }
}
