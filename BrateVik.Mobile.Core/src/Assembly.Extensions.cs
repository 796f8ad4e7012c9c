/*
 * Loads resources embedded in an assembly. `GetEmbededResource` finds a manifest resource by name
 * suffix and opens it as a stream. The JSON readers and the locale zip reader build on top of it.
 * The resource names come from `Constants.ResourceNames`.
 */
using BrateVik.Mobile.Core.Providers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;

namespace BrateVik.Mobile.Core
{
    public static class AssemblyExtension
    {
        public static JObject GetUIResources(this Assembly assembly)
        {
            return GetEmbededJson(assembly, Constants.ResourceNames.UI);
        }

        /// <summary>
        /// The locale resource is a zip of one JSON file per culture (e.g. "en.json"); each file's
        /// content is put under its name without ".json".
        /// </summary>
        public static JObject GetLocaleResources(this Assembly assembly)
        {
            var locales = new JObject();
            // Disposing the archive also disposes the embedded resource stream it wraps.
            using (var zipArchive = new ZipArchive(assembly.GetEmbededResource(Constants.ResourceNames.Locale), ZipArchiveMode.Read))
            {
                foreach (var zipEntry in zipArchive.Entries)
                {
                    using (var reader = new StreamReader(zipEntry.Open()))
                    {
                        // `Name` is the entry's file name without any folder path. If two entries
                        // share a name, the one read later overwrites the earlier one.
                        locales[Path.GetFileNameWithoutExtension(zipEntry.Name)] = JToken.Parse(reader.ReadToEnd());
                    }
                }
            }
            return locales;
        }
        /// <summary>
        /// Returns the whole embedded JSON document deserialized as a `JObject`.
        /// </summary>
        public static JObject GetEmbededJson(this Assembly assembly, string resourceName)
        {
            return assembly.GetEmbededJson<JObject>(resourceName);
        }

        public static Stream GetEmbededResource(this Assembly assembly, string resourceName)
        {
            // `IsEmpty` treats whitespace as empty, so a name like "  " is rejected here too.
            if (resourceName.IsEmpty())
            {
                throw new ArgumentException("Must not be empty.", nameof(resourceName));
            }

            string[] names = assembly.GetManifestResourceNames();

            // replace fwd slashes with '.', for compatibility with embeded json files in folders.
            resourceName = resourceName.Replace("/", ".");

            // Manifest names carry a prefix, so the match is by suffix and ignores case. For
            // example, "resources.ui.json" matches "App.Resources.UI.json". If several names end
            // the same way, the first one listed wins.
            string resourceFullName = names
                .FirstOrDefault(x => x.EndsWith(resourceName, StringComparison.InvariantCultureIgnoreCase));

            // A null from `FirstOrDefault` (no match) counts as empty here, which triggers the
            // throw.
            if (resourceFullName.IsEmpty())
            {
                throw new Exception("No embedded resource found with the name: '" + resourceName + "' in assembly: " + assembly.FullName);
            }

            return assembly.GetManifestResourceStream(resourceFullName);
        }

        /// <summary>
        /// Each `using` disposes its reader or stream once deserialization finishes, whether it
        /// succeeds or fails.
        /// </summary>
        public static T GetEmbededJson<T>(this Assembly assembly, string resourceName)
        {
            using (Stream stream = assembly.GetEmbededResource(resourceName))
            using (StreamReader reader = new StreamReader(stream))
            using (JsonReader json = new JsonTextReader(reader))
            {
                return new JsonSerializer().Deserialize<T>(json);
            }
        }
        public static EmbeddedResourceProvider CreateProvider(this Assembly assembly)
        {
            return new EmbeddedResourceProvider(assembly);
        }
    }
}
