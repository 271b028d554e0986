using System;
using System.IO;
using System.Reflection;

namespace Communication.Core
{
    public static class ResourceStreamLoader
    {
        /// <summary>
        /// Opens a resource embedded in an assembly
        /// </summary>
        /// <param name="assembly">Assembly holding the resource</param>
        /// <param name="type">Type whose namespace prefixes the resource name</param>
        /// <param name="name">Resource name, such as xmlData.Client.xml</param>
        /// <returns>The resource named after the type's namespace, else the one ending with the name, else null</returns>
        public static Stream GetManifestResourceStream(Assembly assembly, Type type, string name)
        {
            Stream stream = assembly.GetManifestResourceStream(type, name);
            if (stream != null)
                return stream;

            foreach (string resourceName in assembly.GetManifestResourceNames())
                if (resourceName.EndsWith("." + name, StringComparison.Ordinal))
                    return assembly.GetManifestResourceStream(resourceName);

            return null;
        }
    }
}
