/*
 * Builds small nets from arc matrices indexed [place, transition] and compares the tables in
 * Results with values worked by hand, including the markings, W, bounds, rates, Q, the LU factors
 * and the stationary probabilities. It also checks how ω, inhibitors and capacities disable
 * transitions.
 */
using System.Collections.Generic;
using Xunit;

namespace BrileTix.Tests
{
    public class ResultsTests
    {
        /// <summary>
        /// Equal to Results.Omega, so that the expected markings can hold an unbounded count.
        /// </summary>
        private const uint Omega = uint.MaxValue;

        /// <summary>
        /// P1 -T1-> P2 -T2-> P1 with one token in P1.
        /// </summary>
        private static Results Cycle(double lambda1, double lambda2)
        {
            // The all-zero inhibitor matrix means no inhibitor arcs, and null capacities turn on
            // the ω cut.
            return new Results(new ushort[,] { { 1, 0 }, { 0, 1 } }, new ushort[,] { { 0, 1 }, { 1, 0 } },
                new ushort[2, 2], new uint[] { 1, 0 }, null, new[] { lambda1, lambda2 });
        }

        [Fact]
        public void CycleGivesMarkingsQAndStationaryProbabilities()
        {
            Results r = Cycle(1, 2);
            Assert.Equal(new[] { new uint[] { 1, 0 }, new uint[] { 0, 1 } }, r.Markings);
            Assert.Equal(new[,] { { -1, 1 }, { 1, -1 } }, r.W);
            Assert.Equal(new uint[,] { { 0, 1 }, { 0, 1 } }, r.Boundedness);
            Assert.Equal(new Dictionary<string, double> { { "M0 -> M1", 1 }, { "M1 -> M0", 2 } }, r.Dependencies);
            Assert.Empty(r.DeadMarkings);
            Assert.Equal(new double[,] { { -1, 1 }, { 2, -2 } }, r.Q);
            // A is [[-1, 2], [1, 1]]; the pivots tie, so no rows swap, f = -1 and U[1,1] = 1 + 2 =
            // 3. Then y = (0, 1), so π1 = 1/3 and π0 = -(2/3) / -1 = 2/3.
            Assert.Equal(new double[,] { { 1, 0 }, { -1, 1 } }, r.L);
            Assert.Equal(new double[,] { { -1, 2 }, { 0, 3 } }, r.U);
            Assert.Equal(2.0 / 3, r.StationaryProbabilities[0], 12);
            Assert.Equal(1.0 / 3, r.StationaryProbabilities[1], 12);
        }

        [Fact]
        public void LargerPivotBelowSwapsRows()
        {
            // A = [[-0.5, 2], [1, 1]]: the row of ones is the larger pivot.
            Results r = Cycle(0.5, 2);
            // After the swap b is (1, 0) and y is (1, 0.5), so π1 = 0.5 / 2.5 = 0.2 and π0 = 1 -
            // 0.2 = 0.8.
            Assert.Equal(new double[,] { { 1, 0 }, { -0.5, 1 } }, r.L);
            Assert.Equal(new double[,] { { 1, 1 }, { 0, 2.5 } }, r.U);
            Assert.Equal(0.8, r.StationaryProbabilities[0], 12);
            Assert.Equal(0.2, r.StationaryProbabilities[1], 12);
        }

        [Fact]
        public void ParallelTransitionsAddUpAndSelfLoopsAreLeftOut()
        {
            // T1 and T2 both move the token from P1 to P2; T3 takes it from P2 and puts it back.
            Results r = new Results(new ushort[,] { { 1, 1, 0 }, { 0, 0, 1 } }, new ushort[,] { { 0, 0, 0 }, { 1, 1, 1 } },
                new ushort[2, 3], new uint[] { 1, 0 }, new uint[] { 1, 1 }, new double[] { 1, 2, 5 });
            // T3 leads from M1 back to M1, so it adds no key and leaves row M1 of Q at zero; M1 is
            // still not dead, because T3 is enabled.
            Assert.Equal(new Dictionary<string, double> { { "M0 -> M1", 3 } }, r.Dependencies);
            Assert.Equal(new double[,] { { -3, 3 }, { 0, 0 } }, r.Q);
            Assert.Empty(r.DeadMarkings);
            // M1 absorbs everything: A = [[-3, 0], [1, 1]] keeps its order, y = (0, 1) and π1 = 1.
            Assert.Equal(new double[] { 0, 1 }, r.StationaryProbabilities);
        }

        [Fact]
        public void UnboundedGrowthIsCutToOmegaWhichDisablesInhibitors()
        {
            // T1 has no input and feeds P1; P1 inhibits T2 (multiplicity 5), which feeds P2.
            Results r = new Results(new ushort[2, 2], new ushort[,] { { 1, 0 }, { 0, 1 } },
                new ushort[,] { { 0, 5 }, { 0, 0 } }, new uint[] { 0, 0 }, null, new double[] { 1, 1 });
            // From (0, 0), T1 gives (1, 0), which covers M0, so it becomes (ω, 0); T2 gives (0, ω)
            // the same way. There, T1 gives (1, ω), which is cut to (ω, ω). T2 is dead wherever P1
            // holds ω.
            Assert.Equal(new[] { new uint[] { 0, 0 }, new uint[] { Omega, 0 }, new uint[] { 0, Omega }, new uint[] { Omega, Omega } },
                r.Markings);
            Assert.Equal(new uint[,] { { 0, Omega }, { 0, Omega } }, r.Boundedness);
            Assert.Empty(r.DeadMarkings);
        }

        [Fact]
        public void InhibitorDisablesFromItsMultiplicityOn()
        {
            // The cycle of P1 and P2 with P3 holding one token, which inhibits T2.
            ushort[,] pt = { { 1, 0 }, { 0, 1 }, { 0, 0 } };
            ushort[,] tp = { { 0, 1 }, { 1, 0 }, { 0, 0 } };
            uint[] tokens = { 1, 0, 1 };
            Results blocked = new Results(pt, tp, new ushort[,] { { 0, 0 }, { 0, 0 }, { 0, 1 } }, tokens, null, new double[] { 1, 1 });
            // M1 = (0, 1, 1) enables neither transition, and its index 1 is appended.
            Assert.Equal(new[] { new uint[] { 0, 1, 1, 1 } }, blocked.DeadMarkings);
            Results free = new Results(pt, tp, new ushort[,] { { 0, 0 }, { 0, 0 }, { 0, 2 } }, tokens, null, new double[] { 1, 1 });
            Assert.Empty(free.DeadMarkings);
        }

        [Fact]
        public void FullCapacityDisablesOnlyWithCapacities()
        {
            // P1 -T1-> P2, both holding one token; P2's capacity is 1.
            ushort[,] pt = { { 1 }, { 0 } };
            ushort[,] tp = { { 0 }, { 1 } };
            uint[] tokens = { 1, 1 };
            Results full = new Results(pt, tp, new ushort[2, 1], tokens, new uint[] { 1, 1 }, new double[] { 1 });
            // Without capacities, P2 may reach 2; (0, 2) does not cover (1, 1), so no ω appears,
            // and M1 is dead.
            Assert.Equal(new[] { new uint[] { 1, 1, 0 } }, full.DeadMarkings);
            Results free = new Results(pt, tp, new ushort[2, 1], tokens, null, new double[] { 1 });
            Assert.Equal(new[] { new uint[] { 0, 2, 1 } }, free.DeadMarkings);
        }
    }
}
