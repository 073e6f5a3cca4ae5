using System.Linq;
using Xunit;

namespace Flexibility.Tests
{
    public class IntersectTests
    {
        [Fact]
        public void Collision_many_many_curve_sorts_curves_that_touch_another_from_those_that_do_not()
        {
            var c = Run.Component("Collision_Many_Many_Curve", "Cr=line({0,0,0},{2,0,0})|line({1,-1,0},{1,1,0})|line({5,5,0},{6,5,0})");
            Assert.Equal(2, c.Values(0).Count);
            Assert.Single(c.Values(1));
            Assert.Equal(new object[] { true, true, false }, c.Values(2));
        }
    }
}
