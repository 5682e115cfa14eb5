// Stand-in of the Unity engine (UnityEngine.AI, navigation). Written from what src/ calls; not Unity's code.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    // The whole ground counts as walkable: a path runs straight from start to end.
    public static class NavMesh
    {
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }

    public class NavMeshData : Object { }

    public class NavMeshSurface : Behaviour
    {
        public NavMeshData navMeshData;

        public void BuildNavMesh() => navMeshData = new NavMeshData { name = name };
        // Takes the built data out of the navigation; navMeshData itself stays set.
        public void RemoveData() { }
    }

    public class NavMeshAgent : Behaviour { }
}
