// Stand-in for PurrNet's NetworkBehaviour, written so that the game's code runs here: one process hosts and owns its player.
using UnityEngine;

namespace PurrNet
{
    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isServer { get; set; } = true;

        public bool isOwner { get; set; } = true;
    }
}
