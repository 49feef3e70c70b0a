using System;
using System.Collections.Generic;
using System.Linq;

namespace BrileTix
{
    /// <summary>
    /// The analysis of one net, the data that ResultsWindow shows. The arrays are indexed by place
    /// and transition in the order of Places and Transitions; everything is computed at once.
    /// </summary>
    public class Results
    {
        /// <summary>
        /// An unbounded token count, shown as ω.
        /// </summary>
        public const uint Omega = UInt32.MaxValue;

        private readonly ushort[,] _inhibitors;
        private readonly uint[] _capacities;

        public ushort[,] PT { get; }
        public ushort[,] TP { get; }
        public int[,] W { get; }
        public List<uint[]> Markings { get; }

        /// <summary>
        /// Each marking that enables no transition, with its index appended as a last element.
        /// </summary>
        public List<uint[]> DeadMarkings { get; }

        /// <summary>
        /// The least (column 0) and the greatest (column 1) count of each place over all markings.
        /// </summary>
        public uint[,] Boundedness { get; }

        /// <summary>
        /// "M{i} -> M{j}" with the sum of Lambda of the transitions that lead from Mi to Mj.
        /// </summary>
        public Dictionary<string, double> Dependencies { get; }
        public double[,] Q { get; }
        public double[,] L { get; }
        public double[,] U { get; }
        public double[] StationaryProbabilities { get; }

        /// <summary>
        /// pt, tp and inhibitors hold the multiplicities of the arcs between place p and transition
        /// t, 0 for none; capacities is null when capacities are not used.
        /// </summary>
        public Results(ushort[,] pt, ushort[,] tp, ushort[,] inhibitors, uint[] initTokens, uint[] capacities, double[] lambdas)
        {
            int places = initTokens.Length;
            int transitions = lambdas.Length;
            PT = pt;
            TP = tp;
            _inhibitors = inhibitors;
            _capacities = capacities;
            W = new int[places, transitions];
            for (int p = 0; p < places; p++)
            {
                for (int t = 0; t < transitions; t++)
                {
                    W[p, t] = tp[p, t] - pt[p, t];
                }
            }

            // Breadth first from M0; parents holds the marking each one was first reached from,
            // so that a new marking is compared with those on its own path only.
            Markings = new List<uint[]> { (uint[])initTokens.Clone() };
            List<int> parents = new List<int> { -1 };
            List<int[]> arcs = new List<int[]>();
            DeadMarkings = new List<uint[]>();
            for (int i = 0; i < Markings.Count; i++)
            {
                bool dead = true;
                for (int t = 0; t < transitions; t++)
                {
                    uint[] next = Fire(Markings[i], t);
                    if (next == null)
                    {
                        continue;
                    }
                    dead = false;
                    // With capacities every place is bounded, so only a net without them is cut.
                    if (capacities == null)
                    {
                        for (int a = i; a >= 0; a = parents[a])
                        {
                            uint[] ancestor = Markings[a];
                            if (Enumerable.Range(0, places).All(p => next[p] >= ancestor[p]))
                            {
                                for (int p = 0; p < places; p++)
                                {
                                    if (next[p] > ancestor[p])
                                    {
                                        next[p] = Omega;
                                    }
                                }
                            }
                        }
                    }
                    int j = Markings.FindIndex(x => x.SequenceEqual(next));
                    if (j < 0)
                    {
                        j = Markings.Count;
                        Markings.Add(next);
                        parents.Add(i);
                    }
                    arcs.Add(new[] { i, j, t });
                }
                if (dead)
                {
                    DeadMarkings.Add(Markings[i].Concat(new[] { (uint)i }).ToArray());
                }
            }

            Boundedness = new uint[places, 2];
            for (int p = 0; p < places; p++)
            {
                Boundedness[p, 0] = Markings.Min(x => x[p]);
                Boundedness[p, 1] = Markings.Max(x => x[p]);
            }

            int n = Markings.Count;
            Dependencies = new Dictionary<string, double>();
            Q = new double[n, n];
            foreach (int[] arc in arcs.Where(x => x[0] != x[1]))
            {
                string key = "M" + arc[0] + " -> M" + arc[1];
                Dependencies.TryGetValue(key, out double sum);
                Dependencies[key] = sum + lambdas[arc[2]];
                Q[arc[0], arc[1]] += lambdas[arc[2]];
                Q[arc[0], arc[0]] -= lambdas[arc[2]];
            }

            // πQ = 0 with Σπ = 1: A is the transpose of Q with its last row replaced by ones, and
            // A·π = (0, …, 0, 1) is solved through PA = LU with partial pivoting.
            U = new double[n, n];
            L = new double[n, n];
            double[] b = new double[n];
            b[n - 1] = 1;
            for (int r = 0; r < n; r++)
            {
                for (int c = 0; c < n; c++)
                {
                    U[r, c] = r == n - 1 ? 1 : Q[c, r];
                }
            }
            for (int k = 0; k < n; k++)
            {
                int pivot = k;
                for (int r = k + 1; r < n; r++)
                {
                    if (Math.Abs(U[r, k]) > Math.Abs(U[pivot, k]))
                    {
                        pivot = r;
                    }
                }
                if (pivot != k)
                {
                    for (int c = 0; c < n; c++)
                    {
                        Swap(U, k, pivot, c);
                        if (c < k)
                        {
                            Swap(L, k, pivot, c);
                        }
                    }
                    double bk = b[k];
                    b[k] = b[pivot];
                    b[pivot] = bk;
                }
                L[k, k] = 1;
                for (int r = k + 1; r < n; r++)
                {
                    double f = U[r, k] / U[k, k];
                    L[r, k] = f;
                    U[r, k] = 0;
                    for (int c = k + 1; c < n; c++)
                    {
                        U[r, c] -= f * U[k, c];
                    }
                }
            }
            double[] y = new double[n];
            for (int r = 0; r < n; r++)
            {
                y[r] = b[r];
                for (int c = 0; c < r; c++)
                {
                    y[r] -= L[r, c] * y[c];
                }
            }
            StationaryProbabilities = new double[n];
            for (int r = n - 1; r >= 0; r--)
            {
                double x = y[r];
                for (int c = r + 1; c < n; c++)
                {
                    x -= U[r, c] * StationaryProbabilities[c];
                }
                StationaryProbabilities[r] = x / U[r, r];
            }
        }

        /// <summary>
        /// The marking after firing t, or null when t is not enabled: a place holds fewer tokens
        /// than its input arc takes, an inhibitor's place holds as many as its multiplicity or more
        /// (ω always does), or a place would end above its capacity. ω minus or plus anything stays
        /// ω.
        /// </summary>
        private uint[] Fire(uint[] marking, int t)
        {
            uint[] next = new uint[marking.Length];
            for (int p = 0; p < marking.Length; p++)
            {
                if (marking[p] < PT[p, t] || (_inhibitors[p, t] > 0 && marking[p] >= _inhibitors[p, t]))
                {
                    return null;
                }
                next[p] = marking[p] == Omega ? Omega : marking[p] - PT[p, t] + TP[p, t];
                if (_capacities != null && next[p] > _capacities[p])
                {
                    return null;
                }
            }
            return next;
        }

        private static void Swap(double[,] matrix, int row1, int row2, int column)
        {
            double v = matrix[row1, column];
            matrix[row1, column] = matrix[row2, column];
            matrix[row2, column] = v;
        }
    }
}
