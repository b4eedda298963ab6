// Stand-in for Photon PUN (Photon.Pun, Photon.Realtime): not Photon, one client in an offline room. No game server
// is reached; networked objects come from PhotonNetwork.PrefabPool, which the start fills.
using UnityEngine;

namespace Photon.Realtime
{
    // Only named by a using.
    internal class Unused
    {
    }
}

namespace Photon.Pun
{
    public class PhotonView : Component
    {
        /// <summary>
        /// True for what this client owns.
        /// </summary>
        public bool IsMine = true;
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }

    public interface IPunPrefabPool
    {
        GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
    }

    public static class PhotonNetwork
    {
        public static IPunPrefabPool PrefabPool;
        public static bool IsConnected = true;

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation) => PrefabPool.Instantiate(prefabName, position, rotation);

        public static void Destroy(GameObject targetGo)
        {
            Object.Destroy(targetGo);
        }

        public static void Disconnect()
        {
            IsConnected = false;
        }
    }
}
