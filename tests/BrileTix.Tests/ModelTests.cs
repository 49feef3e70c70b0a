/*
 * Checks in xUnit how Place, Transition and Node properties adjust one another when set: tokens
 * against capacity, multi-selection, transparency, the Stoch and Determ switch, and snapping to a
 * grid.
 */
using System.Windows;
using Xunit;

namespace BrileTix.Tests
{
    public class ModelTests
    {
        [Fact]
        public void InitTokensRaisesCapacityAndResetsActTokens()
        {
            // InitTokens of 5 is above the capacity of 3, so the capacity is expected to rise to
            // 5, and ActTokens is expected to follow InitTokens even though it was set to 1.
            Place p = new Place { Capacity = 3 };
            p.ActTokens = 1;
            p.InitTokens = 5;
            Assert.Equal(5u, p.Capacity);
            Assert.Equal(5u, p.ActTokens);
        }

        [Fact]
        public void LowerCapacityPullsInitTokensDown()
        {
            Place p = new Place { InitTokens = 5 };
            p.Capacity = 2;
            Assert.Equal(2u, p.InitTokens);
            Assert.Equal(2u, p.ActTokens);
        }

        [Fact]
        public void MultiSelectionLeavesTokensAndCapacityAlone()
        {
            // With MultiSelection on, neither setter is expected to touch the other values:
            // Capacity and ActTokens stay at 2, and InitTokens stays at 7.
            Place p = new Place { InitTokens = 2, MultiSelection = true };
            p.InitTokens = 7;
            Assert.Equal(2u, p.Capacity);
            Assert.Equal(2u, p.ActTokens);
            p.Capacity = 1;
            Assert.Equal(7u, p.InitTokens);
        }

        [Fact]
        public void TransparentPlaceShowsColourOnlyWithTokens()
        {
            Place p = new Place { Colour = "Yellow", Transparent = true };
            Assert.Equal("Transparent", p.Colour);
            p.ActTokens = 1;
            Assert.Equal("Yellow", p.Colour);
        }

        [Fact]
        public void StochAndDetermExcludeEachOther()
        {
            Transition t = new Transition { Stoch = true };
            // Setting one flag clears the other, but clearing Stoch does not turn Determ back on.
            t.Determ = true;
            Assert.False(t.Stoch);
            t.Stoch = true;
            Assert.False(t.Determ);
            t.Stoch = false;
            Assert.False(t.Stoch || t.Determ);
        }

        [Fact]
        public void ResnapMovesToNearestGridMultiple()
        {
            Node n = new Node { Location = new Point(47, 14) };
            // 47 goes to 50 and 14 goes to 10, the nearest multiples of 10.
            n.Resnap(10);
            Assert.Equal(new Point(50, 10), n.Location);
        }
    }
}
