/*
 * Links a scene object to a note definition held in a serialized field.
 */
using UnityEngine;

namespace Notes
{
    public sealed class ReadableNote : MonoBehaviour
    {
        [SerializeField] private NoteDefinition definition;

        public NoteDefinition Definition => definition;
    }
}
