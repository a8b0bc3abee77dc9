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

        public WebAccess FindByUrlAndUsername(string url, string username)
        {
            lock (items)
            {
                return items.FirstOrDefault(wa => wa.Url == url && wa.Username == username);
            }
        }
    }
}
