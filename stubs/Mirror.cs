// Stand-in for Mirror networking: whether this machine is the server, and whether a networked
// behaviour belongs to the local player; both set by the host (the start example, the tests).
namespace Mirror
{
    public static class NetworkServer
    {
        public static bool active;
    }

    public class NetworkBehaviour : UnityEngine.MonoBehaviour
    {
        public bool isLocalPlayer;
    }
}
