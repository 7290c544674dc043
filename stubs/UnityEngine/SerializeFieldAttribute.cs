// Stand-in for UnityEngine.SerializeFieldAttribute, written so that the game's code compiles here.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeFieldAttribute : Attribute
    {
        public SerializeFieldAttribute()
        {
        }
    }
}
