/*
 * Swaps the handlers that WebRequest uses for chosen URI prefixes, by default "http" and "https",
 * for one that builds HttpWebRequest objects with GZip and Deflate decompression turned on.
 * RegisterWithPrefixes first reads the framework's non-public static prefix list through
 * reflection and removes the existing entries whose Prefix field matches. It then registers a
 * single shared creator for each prefix. Create is called through the IWebRequestCreate interface
 * for each request URI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;

namespace SYNOLIO.Mobile.Client.Android
{
    public class CompressionEnabledHttpRequestCreator : IWebRequestCreate
    {
        public static void RegisterWithDefaultPrefixes()
        {
            RegisterWithPrefixes(["http", "https"]);
        }

        public static void RegisterWithPrefixes(string[] prefixes)
        {
            Type webRequestType = typeof(WebRequest);
            Assembly systemAssembly = Assembly.GetAssembly(webRequestType);
            // Reflection on the non-public static PrefixList property reaches the registered
            // prefix entries.
            IEnumerable prefixList = webRequestType.GetProperty("PrefixList", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null, null) as IEnumerable;
            // Matching entries are found on this copy and then removed from the framework's own
            // list, so RegisterPrefix below can add the replacement handler.
            List<object> prefixListCopy = prefixList.Cast<object>().ToList();
            List<object> toBeReplaced = new List<object>();
            foreach (object prefixElement in prefixListCopy)
            {
                Type prefixElementType = prefixElement.GetType();
                if (prefixElementType.Name.Equals("WebRequestPrefixElement"))
                {
                    FieldInfo prefixField = prefixElementType.GetField("Prefix");
                    if (prefixField != null)
                    {
                        string prefixValue = prefixField.GetValue(prefixElement).ToString();
                        // Matching uses the array's default string equality, so it is exact and
                        // case-sensitive: "HTTP" would not match "http".
                        if (prefixes.Contains(prefixValue))
                        {
                            toBeReplaced.Add(prefixElement);
                        }
                    }
                }
            }
            foreach (var element in toBeReplaced)
            {
                prefixListCopy.Remove(element);
                (prefixList as IList)?.Remove(element);
            }

            var myImplementation = new CompressionEnabledHttpRequestCreator();
            foreach (string prefix in prefixes)
            {
                // The same stateless instance serves every prefix.
                WebRequest.RegisterPrefix(prefix, myImplementation);
            }
        }

        WebRequest IWebRequestCreate.Create(Uri uri)
        {
            // Including NonPublic in the binding flags lets Activator pick a non-public
            // HttpWebRequest constructor that takes the single Uri argument.
            var result =
            (HttpWebRequest)Activator.CreateInstance(
                typeof(HttpWebRequest),
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.CreateInstance,
                null,
                [uri],
                null);
            if (result == null)
            {
                return null;
            }
            // With both flags set, response streams for this request are decompressed
            // automatically.
            result.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            return result;
        }
    }
}
