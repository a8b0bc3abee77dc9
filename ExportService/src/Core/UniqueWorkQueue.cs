/*
 * Keeps a first-in, first-out queue of config ids, each stamped with the time it was added, behind
 * one lock object that every member takes. Enqueue skips an id that is already waiting with a
 * stamp of the same day of the year. Dequeue and Peek return null instead of throwing when the
 * queue is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExportService.Core
{
    public class UniqueWorkQueue
    {
        private Queue<Tuple<string, DateTimeOffset>> taskQueue = new Queue<Tuple<string, DateTimeOffset>>();
        private object qLock = new object();

        public int Count
        {
            get
            {
                lock (qLock)
                {
                   return taskQueue.Count;                    
                }
            }
        }

        public bool IsEmpty
        {
            get
            {
                lock (qLock)
                {
                    return taskQueue.Count == 0;                    
                }
            }
        }

        public void Clear()
        {
            lock (qLock)
            {
                taskQueue.Clear();
            }
        }

        public string Dequeue()
        {
            lock (qLock)
            {
                try
                {
                    // An empty queue makes Queue.Dequeue throw InvalidOperationException, which is
                    // turned into a null return here.
                    return taskQueue.Dequeue().Item1;
                }
                catch (InvalidOperationException)
                {
                    return null;
                }
            }
        }

        public void Enqueue(string configId)
        {
            lock (qLock)
            {
                // IsInQueue takes no lock of its own, so it must only be called while qLock is
                // held, as it is here.
                if (IsInQueue(configId) == false)
                {
                    taskQueue.Enqueue(new Tuple<string, DateTimeOffset>(configId, DateTimeOffset.Now));
                }
            }
        }

        public string Peek()
        {
            lock (qLock)
            {
                try
                {
                    return taskQueue.Peek().Item1;
                }
                catch (InvalidOperationException)
                {
                    return null;
                }
            }
        }

        private bool IsInQueue(string configId)
        {
            // Only DayOfYear is compared, not the time of day. An id added at 09:00 and again at
            // 17:00 on the same day is queued once, while the same id from the previous day does
            // not block a new entry.
            return taskQueue.Any(x => x.Item1 == configId && x.Item2.DayOfYear == DateTimeOffset.Now.DayOfYear);
        }
    }
}
