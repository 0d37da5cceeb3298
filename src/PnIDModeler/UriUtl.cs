namespace PnIDModeler
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Resources;
    using System.Threading;

    /// <summary>
    /// Helpers for looking up resources compiled into an assembly.
    /// </summary>
    public class UriUtl
    {
        /// <summary>
        /// Checks whether the resource exists in the executing assembly.
        /// </summary>
        public static bool ResourceExists(string resourcePath)
        {
            // Every "../" is stripped anywhere in the path, for example "../../img/a.png" becomes
            // "img/a.png". A null path throws here.
            resourcePath = resourcePath.Replace("../", "");
            return ResourceExists(Assembly.GetExecutingAssembly(), resourcePath);
        }

        /// <summary>
        /// Checks whether the resource exists in the given assembly.
        /// </summary>
        public static bool ResourceExists(Assembly assembly, string resourcePath)
        {
            // Keys in a WPF ".g" resource set are stored lowercase, so the path is lowercased to
            // match, and casing in the caller's path does not matter.
            return GetResourcePaths(assembly).Contains<object>(resourcePath.ToLowerInvariant());
        }

        /// <summary>
        /// Lists the keys of the assembly's compiled resources.
        /// </summary>
        public static IEnumerable<object> GetResourcePaths(Assembly assembly)
        {
            // The resource set is looked up for the current culture and may fall back to the
            // neutral culture, because tryParents is true.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // "<assembly name>.g" is the resource name under which WPF compiles XAML and resource
            // files into the assembly.
            string resourceName = assembly.GetName().Name + ".g";
            ResourceManager resourceManager = new ResourceManager(resourceName, assembly);
            try
            {
                // With createIfNotExists true, a missing resource table makes this call return
                // null, and the foreach then throws.
                ResourceSet resourceSet = resourceManager.GetResourceSet(culture, true, true);
                foreach (DictionaryEntry resource in resourceSet)
                {
                    yield return resource.Key;
                }
            }
            finally
            {
                // Runs when enumeration ends or is abandoned. Because this is an iterator, nothing
                // here runs until a caller starts enumerating.
                resourceManager.ReleaseAllResources();
            }
        }
    }
}
