/*
 * Wraps a List<T> so that counting, clearing, appending a range and reading by position each run
 * under a lock on the list itself. Readers get one item by index or a copied slice, so no caller
 * walks the live list.
 */
using System.Collections.Generic;
using System.Linq;

namespace ExportService.Core
{
    public sealed class ThreadSafeList<T>
    {
        private List<T> items = new List<T>();

        public int Count
        { get {
                lock (items)
                {
                    return items.Count;
                }
            }
        }

        public void Clear()
        {
            lock (items)
            {
                items?.Clear();
            }
        }

        public void Add(IEnumerable<T> kv)
        {
            lock (items)
            {
                items.AddRange(kv);
            }
        }

        public T Take(int index)
        {
            lock (items)
            {
                return items[index];
            }
        }

        public IEnumerable<T> Take(int index, int count)
        {
            lock (items)
            {
                // ToList runs inside the lock, so the returned slice is a snapshot. An index past
                // the end yields an empty list instead of throwing.
                return items.Skip(index).Take(count).ToList();
            }
        }
    }
}
