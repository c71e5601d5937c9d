/*
 * Checks that UnionRegistry recognises a Dunet union declared in this test assembly and lists its
 * nested cases, and that a case type itself is not treated as a union.
 */
using System.Linq;
using Dorlavex.UnionType;
using Xunit;

namespace Dorlavex.Tests.UnionType
{
    [Dunet.Union]
    public abstract class Shape
    {
        public sealed class Circle : Shape { }
        public sealed class Square : Shape { }
    }

    public class UnionRegistryTests
    {
        [Fact]
        public void Finds_the_members_of_a_union_in_its_own_assembly()
        {
            Assert.True(UnionRegistry.TryGetMemberTypes(typeof(Shape), out var members));
            Assert.Equal(new[] { "Circle", "Square" }, members.Select(t => t.Name).OrderBy(n => n));
            Assert.False(UnionRegistry.TryGetMemberTypes(typeof(Shape.Circle), out _));
        }
    }
}
