using System.Linq;
using IPSxCore;
using Xunit;

namespace Core.Tests
{
    // Next/previous field of the window's field sets: the search starts after (before) the focused
    // field, and from the start (end) when no field of the set has the focus.
    public class FieldNavigationTests
    {
        [Fact]
        public void NextAndPreviousSkipFieldsThatDoNotMatch()
        {
            var fields = new FieldCollection(Enumerable.Range(0, 4).Select(i => new Field(null) { Confidence = i }));
            bool even(Field f) => f.Confidence % 2 == 0;

            Assert.Same(fields[2], fields.GetNext(fields[0], even));
            Assert.Null(fields.GetNext(fields[2], even));
            Assert.Same(fields[0], fields.GetNext(null, even));
            Assert.Same(fields[0], fields.GetPrev(fields[2], even));
            Assert.Same(fields[2], fields.GetPrev(null, even));
        }
    }
}
