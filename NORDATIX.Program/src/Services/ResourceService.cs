/*
 * Reads an embedded text resource of the running assembly, picking the first manifest name that
 * ends with the given name.
 */
using System.IO;
using System.Linq;
using System.Reflection;

namespace NORDATIX.Program.Services
{
    internal class ResourceService
    {
        public static string GetResourceContent(string resourceName)
        {
            var assembly = Assembly.GetExecutingAssembly();
            // Suffix matching lets a short name match several resources, and the first one listed
            // wins. With no match the name is null and GetManifestResourceStream throws
            // ArgumentNullException.
            var nodeFullName = assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith(resourceName));

            using (Stream stream = assembly.GetManifestResourceStream(nodeFullName))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
