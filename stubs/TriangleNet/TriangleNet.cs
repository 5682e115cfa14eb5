// Stand-in of the Triangle.NET library (TriangleNet, TriangleNet.Meshing, TriangleNet.Geometry): Delaunay triangulation
// of a point set. Written from what src/WorldGenerator.cs calls; not the library's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using TriangleNet.Geometry;
using TriangleNet.Meshing;

namespace TriangleNet.Geometry
{
    public class Vertex
    {
        public double x, y;

        public Vertex(double x, double y) { this.x = x; this.y = y; }

        public double X => x;
        public double Y => y;
    }

    // P0, P1: indices of the two vertices in insertion order.
    public class Edge
    {
        public int P0 { get; }
        public int P1 { get; }

        public Edge(int p0, int p1) { P0 = p0; P1 = p1; }
    }

    public class Polygon
    {
        private readonly List<Vertex> points = new List<Vertex>();

        public void Add(Vertex vertex) { points.Add(vertex); }

        // The options have no effect: the polygon holds points only, so the result is their Delaunay triangulation.
        public IMesh Triangulate(ConstraintOptions options) { return new Mesh(points); }
    }
}

namespace TriangleNet.Meshing
{
    public interface IMesh { }

    public class ConstraintOptions
    {
        public bool ConformingDelaunay { get; set; }
        public int SegmentSplitting { get; set; }
        public bool Convex { get; set; }
    }
}

namespace TriangleNet
{
    // Bowyer-Watson with exact integer predicates. Instead of a super triangle, "ghost" triangles (a, b, Ghost) stand
    // for the outside beyond each hull edge a->b. A point at the place of an earlier one falls into that one's index.
    public class Mesh : IMesh
    {
        public readonly Dictionary<int, Vertex> vertices = new Dictionary<int, Vertex>();
        public readonly List<Edge> Edges = new List<Edge>();

        private const int Ghost = -1;
        private readonly BigInteger[] px, py; // exact coordinates of the distinct points, times a common power of two
        private readonly HashSet<(int, int)> seen = new HashSet<(int, int)>();

        internal Mesh(List<Vertex> points)
        {
            var ids = new List<int>(); // insertion index of each distinct point
            for (int i = 0; i < points.Count; i++)
            {
                if (ids.Any(j => points[j].x == points[i].x && points[j].y == points[i].y)) continue;
                ids.Add(i);
                vertices[i] = points[i];
            }
            int n = ids.Count;
            var parts = ids.SelectMany(i => new[] { Split(points[i].x), Split(points[i].y) }).ToList();
            int minExp = parts.Count == 0 ? 0 : parts.Min(s => s.exp);
            BigInteger Exact(int k) => parts[k].man.IsZero ? BigInteger.Zero : parts[k].man << (parts[k].exp - minExp);
            px = Enumerable.Range(0, n).Select(i => Exact(2 * i)).ToArray();
            py = Enumerable.Range(0, n).Select(i => Exact(2 * i + 1)).ToArray();
            if (n < 2) return;

            int c = Enumerable.Range(2, n - 2).FirstOrDefault(i => Orient(0, 1, i) != 0);
            if (c == 0)
            {
                // All on one line: the chain of neighbours along it.
                var order = Enumerable.Range(0, n).OrderBy(i => (px[i] - px[0]) * (px[1] - px[0]) + (py[i] - py[0]) * (py[1] - py[0])).ToList();
                for (int i = 1; i < n; i++) AddEdge(ids[order[i - 1]], ids[order[i]]);
                return;
            }
            int a = 0, b = 1;
            if (Orient(0, 1, c) < 0) { a = 1; b = 0; }
            var tris = new List<int[]> { new[] { a, b, c }, new[] { b, a, Ghost }, new[] { c, b, Ghost }, new[] { a, c, Ghost } };
            for (int p = 2; p < n; p++)
            {
                if (p == c) continue;
                // Remove every triangle whose circumcircle holds p, then join p to the rim of the hole.
                var cavity = tris.Where(t => Conflict(t, p)).ToList();
                tris.RemoveAll(cavity.Contains);
                foreach (int[] t in cavity)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        int u = t[k], v = t[(k + 1) % 3];
                        if (cavity.Any(s => Enumerable.Range(0, 3).Any(m => s[m] == v && s[(m + 1) % 3] == u))) continue;
                        tris.Add(u == Ghost ? new[] { v, p, Ghost } : v == Ghost ? new[] { p, u, Ghost } : new[] { u, v, p });
                    }
                }
            }
            foreach (int[] t in tris.Where(t => t[2] != Ghost))
            {
                for (int k = 0; k < 3; k++) AddEdge(ids[t[k]], ids[t[(k + 1) % 3]]);
            }
        }

        private void AddEdge(int u, int v)
        {
            if (seen.Add((Math.Min(u, v), Math.Max(u, v)))) Edges.Add(new Edge(Math.Min(u, v), Math.Max(u, v)));
        }

        // A double as an odd integer mantissa times 2^exp (exp biased as in the IEEE bits).
        private static (BigInteger man, int exp) Split(double value)
        {
            long bits = BitConverter.DoubleToInt64Bits(value);
            int exp = (int)((bits >> 52) & 0x7FF);
            long man = bits & 0xFFFFFFFFFFFFFL;
            if (exp == 0) exp = 1; else man |= 1L << 52;
            if (man == 0) return (BigInteger.Zero, int.MaxValue);
            int zeros = BitOperations.TrailingZeroCount(man);
            return (bits < 0 ? -(man >> zeros) : man >> zeros, exp + zeros);
        }

        // Positive when a, b, c turn counter-clockwise.
        private BigInteger Orient(int a, int b, int c)
        {
            return (px[b] - px[a]) * (py[c] - py[a]) - (py[b] - py[a]) * (px[c] - px[a]);
        }

        // Whether p lies strictly inside the circumcircle of t; for a ghost, strictly outside its hull edge or inside that segment.
        private bool Conflict(int[] t, int p)
        {
            if (t[2] == Ghost)
            {
                BigInteger o = Orient(t[0], t[1], p);
                return o > 0 || o == 0 && (px[p] - px[t[0]]) * (px[p] - px[t[1]]) + (py[p] - py[t[0]]) * (py[p] - py[t[1]]) < 0;
            }
            BigInteger ax = px[t[0]] - px[p], ay = py[t[0]] - py[p];
            BigInteger bx = px[t[1]] - px[p], by = py[t[1]] - py[p];
            BigInteger cx = px[t[2]] - px[p], cy = py[t[2]] - py[p];
            return (ax * ax + ay * ay) * (bx * cy - cx * by) - (bx * bx + by * by) * (ax * cy - cx * ay) + (cx * cx + cy * cy) * (ax * by - bx * ay) > 0;
        }
    }
}
