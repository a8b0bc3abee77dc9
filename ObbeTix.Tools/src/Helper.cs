/*
 * Normalizes a service address, picks the highest major version from a list of version strings,
 * turns JSON tokens into plain .NET values, flattens a tree of location responses into one list,
 * and rewrites dot-separated location strings into slash-separated ones. The methods share no
 * state and need no call order. Each works only on its arguments, and the only one that writes
 * through a parameter is CheckApiVersion, via its ref argument.
 */
using ObbeTix.Tools.DTO;
using ObbeTix.Tools.WAObjects;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace ObbeTix.Tools
{
    public static class Helper
    {
        public static string EnsureUriValid(string uri)
        {
            // The prefix test is case-sensitive, so only lowercase schemes are recognized.
            if (!uri.StartsWith("http://") && !uri.StartsWith("https://"))
            {
                uri = "http://" + uri;
            }

            // Make sure uri ends with "/"
            if (uri[uri.Length - 1] != '/')
            {
                uri += "/";
            }

            return uri;
        }

        public static void CheckApiVersion(string[] apis, ref int waVersion)
        {
            if (apis == null || apis.Length == 0)
            {
                waVersion = 1;
                return;
            }

            // Any entry that is not a valid version string makes Version.Parse throw, so nothing
            // is written to waVersion.
            var supportedVersions = apis.Select(api => Version.Parse(api)).ToList();
            supportedVersions.Sort();

            // ex. maxVersion = 2.1.0.0 -> 2
            int maxVersion = supportedVersions.Last().Major;

            waVersion = maxVersion;
        }

        /// <summary>
        /// Converts a <see cref="JToken"/> to compatible .NET object.
        /// </summary>
        /// <param name="tkn"></param>
        /// <returns></returns>
        public static object ToNetObject(this JToken tkn)
        {
            if (tkn == null)
            {
                return null;
            }

            // Integers widen to long and floats to double. Uri becomes its string form. Null
            // becomes null, while None, Undefined and every unlisted type become an empty string.
            switch (tkn.Type)
            {
                case JTokenType.None:
                    return string.Empty;

                case JTokenType.Object:
                    return tkn.Value<object>();

                case JTokenType.Integer:
                    return tkn.Value<long>();

                case JTokenType.Float:
                    return tkn.Value<double>();

                case JTokenType.String:
                    return tkn.Value<string>();

                case JTokenType.Boolean:
                    return tkn.Value<bool>();

                case JTokenType.Null:
                    return null;

                case JTokenType.Undefined:
                    return string.Empty;

                case JTokenType.Date:
                    return tkn.Value<DateTime>();

                case JTokenType.Guid:
                    return tkn.Value<Guid>();

                case JTokenType.Uri:
                    return tkn.Value<string>();

                case JTokenType.TimeSpan:
                    return tkn.Value<TimeSpan>();
                // Token types with no case, such as arrays, land here and come back as an empty
                // string.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Recursively add wa1Location object and its children to a single list.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="wa1Location"></param>
        /// <exception cref="ArgumentNullException">wa1Location</exception>
        public static void RecursiveAddWA1Locations(List<WAOLocation> list, WA1LocationResponse wa1Location)
        {
            if (wa1Location == null)
            {
                throw new ArgumentNullException(nameof(wa1Location));
            }

            // add wa1Location itself
            list.Add(new WAOLocation
            {
                Id = wa1Location.Id,
                IdForWAQuery = wa1Location.Id,
                Name = wa1Location.Name,
                Type = wa1Location.Type,
                Children = wa1Location.Children?.Select(z => z.Id).ToArray()
            }
            );

            // Add wa1Locations children
            if (wa1Location.Children != null && wa1Location.Children.Count > 0)
            {
                // The walk is depth-first and pre-order: a parent is added before its children.
                // Each entry's Children array holds only the child Ids, not the child objects.
                foreach (var child in wa1Location.Children)
                {
                    RecursiveAddWA1Locations(list, child);
                }
            }
        }

        /// <summary>
        /// The first dot part is kept as is. Each later part becomes a "/" segment, reduced to its
        /// number when its first letter is h, s, p or z (any case). For example, "WH1.h3.s12" gives
        /// "WH1/3/12", and "WH1.x5" gives "WH1/x5".
        /// </summary>
        public static string DirectParseWA2ToWA1Location(string location, bool isKeyvalueLocation = false)
        {
            // For key-value locations, only the text after the last "/" is parsed, so "a/b/WH1.h3"
            // is treated as "WH1.h3".
            string actualLocation = isKeyvalueLocation ? location.Split('/').Last() : location;
            string parsedLocation = string.Empty;
            var parts = actualLocation.Split('.');

            if (parts.Length > 0)
            {
                for (int i = 0; i < parts.Length; i++)
                {
                    if (i == 0)
                    {
                        parsedLocation = parts[i];
                    }
                    else
                    {
                        parsedLocation += "/";
                        // numberPart is the first run of digits, with any hyphens right before it.
                        // stringPart is the first letter anywhere in the part, which need not be
                        // its first character.
                        var numberPart = Regex.Match(parts[i], @"-*\d+").Value;
                        var stringPart = Regex.Match(parts[i], @"[A-Za-z]").Value;

                        if (stringPart.ToUpper() == "H"
                            || stringPart.ToUpper() == "S"
                            || stringPart.ToUpper() == "P"
                            || stringPart.ToUpper() == "Z")
                        {
                            // WA2 does not allow values as part of the location string, so strip first character of the location if it is h, s, p, z (for house, stock, packages and section).
                            parsedLocation += numberPart;
                        }
                        else
                        {
                            parsedLocation += parts[i];
                        }
                    }
                }

                return parsedLocation;
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
