// Stand-in of the PrimAlgorithm library (Graph, GraphController, Prim's minimum spanning tree).
// Written from what src/WorldGenerator.cs calls; not the library's code.
using System.Collections.Generic;
using System.Linq;

namespace PrimAlgorithm
{
    public class Graph<T>
    {
        public class Node
        {
            public T context;
            internal readonly Dictionary<Node, int> edges = new Dictionary<Node, int>(); // neighbour -> weight

            internal Node(T context) { this.context = context; }
        }

        private readonly List<Node> nodes;

        public Graph(IEnumerable<T> vertices) { nodes = vertices.Select(v => new Node(v)).ToList(); }

        public Node FindVertex(T context)
        {
            return nodes.FirstOrDefault(n => EqualityComparer<T>.Default.Equals(n.context, context));
        }
    }

    public static class GraphController
    {
        public static class Controller
        {
            // Undirected edge between the nodes holding a and b; setting it again replaces the weight.
            public static void SetEdge<T>(Graph<T> graph, T a, T b, int weight)
            {
                Graph<T>.Node first = graph.FindVertex(a), second = graph.FindVertex(b);
                first.edges[second] = weight;
                second.edges[first] = weight;
            }
        }
    }

    public class Prim<T>
    {
        // Grows the tree from start, each step adding the cheapest node next to it; links gets child -> parent
        // for every node reached.
        public void prim(Graph<T> graph, Graph<T>.Node start, ref Dictionary<Graph<T>.Node, Graph<T>.Node> links)
        {
            var cost = new Dictionary<Graph<T>.Node, int>();
            var parent = new Dictionary<Graph<T>.Node, Graph<T>.Node>();
            var done = new HashSet<Graph<T>.Node>();
            for (Graph<T>.Node node = start; node != null; node = cost.Keys.Where(n => !done.Contains(n)).OrderBy(n => cost[n]).FirstOrDefault())
            {
                done.Add(node);
                if (parent.TryGetValue(node, out Graph<T>.Node from)) links[node] = from;
                foreach (KeyValuePair<Graph<T>.Node, int> edge in node.edges)
                {
                    if (done.Contains(edge.Key) || cost.TryGetValue(edge.Key, out int old) && old <= edge.Value) continue;
                    cost[edge.Key] = edge.Value;
                    parent[edge.Key] = node;
                }
            }
        }
    }
}
