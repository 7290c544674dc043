// Stand-in for UnityEngine.Object, written so that the game's code runs here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int nextEntityId;
        private readonly int entityId = ++nextEntityId;
        private string objectName = string.Empty;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public EntityId GetEntityId()
        {
            return new EntityId(entityId);
        }

        // A destroyed object compares equal to null, as Unity's does.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null);
            bool bNull = ReferenceEquals(b, null);
            if (aNull || bNull)
            {
                return (aNull || a.destroyed) && (bNull || b.destroyed);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object other)
        {
            // This is plain reference equality, so a destroyed object's Equals(null) is false
            // here, while Unity's Equals applies the same null rules as the == operator and gives
            // true.
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        // How an asset copies itself; scene objects are copied by Engine.
        internal virtual Object Copy()
        {
            var copy = (Object)MemberwiseClone();
            copy.destroyed = false;
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original is Component component)
            {
                GameObject copy = Engine.Clone(component.gameObject, parent);
                return (T)(Object)copy.components[component.gameObject.components.IndexOf(component)];
            }
            if (original is GameObject gameObject)
            {
                return (T)(Object)Engine.Clone(gameObject, parent);
            }
            return (T)original.Copy();
        }

        public static void Destroy(Object target)
        {
            if (target)
            {
                Engine.PendingDestroy.Add(target);
            }
        }

        public static void DestroyImmediate(Object target)
        {
            if (target)
            {
                Engine.DestroyNow(target);
            }
        }

        public static T FindFirstObjectByType<T>() where T : Object
        {
            T[] found = FindObjectsByType<T>(FindObjectsSortMode.None);
            return found.Length > 0 ? found[0] : null;
        }

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            var found = new List<T>();
            // Only components are collected, so FindObjectsByType<GameObject> returns an empty
            // array in this stub, while Unity returns the active game objects.
            foreach (GameObject gameObject in Engine.Objects)
            {
                if (gameObject.activeInHierarchy)
                {
                    foreach (Component component in gameObject.components)
                    {
                        if (component is T match)
                        {
                            found.Add(match);
                        }
                    }
                }
            }
            return found.ToArray();
        }
    }
}
