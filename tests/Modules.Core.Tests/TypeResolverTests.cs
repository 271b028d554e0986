/*
 * Checks that FindType resolves system types by short name, including lowercase string.
 */
using Xunit;

namespace Modules.Core.Tests
{
    public class TypeResolverTests
    {
        [Fact]
        public void FindsSystemTypesNamedInAnyCase()
        {
            Assert.Equal(typeof(string), TypeResolver.FindType("string"));
            Assert.Equal(typeof(int), TypeResolver.FindType("Int32"));
        }
    }
}
