/*
 * Keeps an in-memory list of WebAccess entries, and every member locks on the list itself, so
 * reads, whole-list replacement, adds, updates and removals never overlap. SetData swaps in a new
 * set of entries, Items hands out a snapshot, and Update, Remove and FindByUrlAndUsername locate
 * entries by Id or by the Url and Username pair, where the first match wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExportService.Data;

namespace ExportService.Infrastructure
{
    /// <summary>
    /// The WebAccess systems of config.xml (element waccess).
    /// </summary>
    public class WASystemRepository
    {
        private readonly List<WebAccess> items = new List<WebAccess>();

        public int Count
        {
            get
            {
                lock (items)
                {
                    return items.Count;
                }
            }
        }

        public IEnumerable<WebAccess> Items
        {
            get
            {
                lock (items)
                {
                    // ToList copies the list under the lock, so callers can enumerate the result
                    // while other threads change the repository; the WebAccess objects inside are
                    // the same instances, not copies.
                    return items.ToList();
                }
            }
        }

        public void SetData(IEnumerable<WebAccess> data)
        {
            lock (items)
            {
                items.Clear();
                items.AddRange(data);
            }
        }

        /// <summary>
        /// Adds a system; one without an Id gets a new one
        /// </summary>
        public bool Add(WebAccess wa)
        {
            lock (items)
            {
                if (string.IsNullOrWhiteSpace(wa.Id))
                {
                    wa.Id = Guid.NewGuid().ToString();
                }
                items.Add(wa);
                return true;
            }
        }

        public bool Update(WebAccess wa)
        {
            lock (items)
            {
                // Add does not check whether an Id is already present, so if duplicates exist only
                // the first match is updated, while Remove drops every entry with that Id.
                var existing = items.FirstOrDefault(x => x.Id == wa.Id);
                existing?.CopyFrom(wa);
                return existing != null;
            }
        }

        public bool Remove(WebAccess wa)
        {
            lock (items)
            {
                return items.RemoveAll(x => x.Id == wa.Id) > 0;
            }
        }

        public WebAccess FindByUrlAndUsername(string url, string username)
        {
            lock (items)
            {
                return items.FirstOrDefault(wa => wa.Url == url && wa.Username == username);
            }
        }
    }
}
