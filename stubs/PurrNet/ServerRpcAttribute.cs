// Stand-in for PurrNet's ServerRpc, written so that the game's code runs here: the call runs in process, as on the host.
using System;

namespace PurrNet
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ServerRpcAttribute : Attribute
    {
    }
}
