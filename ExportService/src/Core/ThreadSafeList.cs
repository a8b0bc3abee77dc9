using System.Collections.Generic;
using System.Linq;

namespace ExportService.Core
{
    public sealed class ThreadSafeList<T>
    {
        private List<T> waHistory = new List<T>();

        public int Count
        { get {
                lock (waHistory)
                {
                    return waHistory.Count;
                }
            }
        }

        public void Clear()
        {
            lock (waHistory)
            {
                waHistory?.Clear();
            }
        }

        public void Add(IEnumerable<T> kv)
        {
            lock (waHistory)
            {
                waHistory.AddRange(kv);
            }
        }

        public T Take(int index)
        {
            lock (waHistory)
            {
                return waHistory[index];
            }
        }

        public IEnumerable<T> Take(int index, int count)
        {
            lock (waHistory)
            {
                return waHistory.Skip(index).Take(count).ToList();
            }
        }
    }
}
