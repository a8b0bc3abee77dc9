/*
 * Builds a query string that filters keyvalues by location, category and name, plus an optional
 * hasvalue flag. Each list becomes repeated parameters and the groups are joined by '&'. A leading
 * '?' is added only when something was written, so an empty filter gives an empty string. ForWA2
 * renames the location parameter to relatedto; ForWA1 and the public constructor keep location.
 */
using System.Net;
using System.Text;
using System.Collections.Generic;

namespace ObbeTix.Tools.QueryFilters
{
    public class KeyvalueQueryFilter
    {
        public static KeyvalueQueryFilter ForWA2()
        {
            return new KeyvalueQueryFilter("relatedto");
        }

        public static KeyvalueQueryFilter ForWA1()
        {
            return new KeyvalueQueryFilter();
        }

        /// <summary>
        /// Left null, hasvalue is left out entirely; true or false is written as 'True' or 'False'.
        /// </summary>
        public bool? HasValue { get; set; }

        /// <summary>
        /// Each entry repeats its parameter, e.g. Locations {"a","b"} gives
        /// location=a&amp;location=b. Values are URL-encoded.
        /// </summary>
        public List<string> Locations { get; } = new List<string>();

        public List<string> Category { get; } = new List<string>();

        public List<string> Name { get; } = new List<string>();

        /// <summary>
        /// Readonly, so only a constructor can change it; the private constructor does this for
        /// ForWA2.
        /// </summary>
        readonly string locationQuery = "location";
        readonly string categoryQuery = "category";
        readonly string nameQuery = "name";

        public KeyvalueQueryFilter()
        {}

        KeyvalueQueryFilter(string location)
        {
            locationQuery = location;
        }

        public override string ToString()
        {
            return GenerateQuery();
        }

        string GenerateQuery()
        {
            var query = new StringBuilder();

            // Each value is written with a trailing '&', and the last one is removed after the
            // loop.
            if (Locations.Count > 0)
            {
                foreach (string location in Locations)
                {
                    query.AppendFormat("{0}={1}&", locationQuery, WebUtility.UrlEncode(location));
                }
                query.Remove(query.Length - 1, 1);
            }

            if (Category.Count > 0)
            {
                // The separator is added only if an earlier group wrote something, so a filter
                // with only categories starts directly with category=.
                if (query.Length > 0)
                    query.Append("&");

                foreach (string category in Category)
                {
                    query.AppendFormat("{0}={1}&", categoryQuery, WebUtility.UrlEncode(category));
                }
                query.Remove(query.Length - 1, 1);
            }

            if (Name.Count > 0)
            {
                if (query.Length > 0)
                    query.Append("&");

                foreach (string name in Name)
                {
                    query.AppendFormat("{0}={1}&", nameQuery, WebUtility.UrlEncode(name));
                }
                query.Remove(query.Length - 1, 1);
            }

            if (HasValue.HasValue)
            {
                if (query.Length > 0)
                    query.Append("&");

                query.Append(string.Format("hasvalue={0}", HasValue.Value));
            }

            // Example: ForWA2 with Locations {"x"} and HasValue true gives
            // "?relatedto=x&hasvalue=True".
            if (query.Length != 0)
                query.Insert(0, "?");

            return query.ToString();
        }
    }
}
