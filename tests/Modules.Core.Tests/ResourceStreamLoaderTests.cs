/*
 * Checks that a definition is found under the test type's namespace, then by name suffix under
 * another prefix, and that a missing one gives null.
 */
using System.IO;
using Communication.Core;
using Xunit;

namespace Modules.Core.Tests
{
    public class ResourceStreamLoaderTests
    {
        private static string Read(string name)
        {
            // Gives null when no resource matches, else the trimmed text.
            using (Stream stream = ResourceStreamLoader.GetManifestResourceStream(typeof(ResourceStreamLoaderTests).Assembly, typeof(ResourceStreamLoaderTests), name))
                return stream == null ? null : new StreamReader(stream).ReadToEnd().Trim();
        }

        [Fact]
        public void FindsDefinitionUnderTypeNamespaceThenUnderAnyPrefix()
        {
            Assert.Equal("<TestClient />", Read("xmlData.TestClient.xml"));
            Assert.Equal("<OtherClient />", Read("xmlData.OtherClient.xml"));
            Assert.Null(Read("xmlData.Missing.xml"));
        }
    }
}
