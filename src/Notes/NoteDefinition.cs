/*
 * An asset holding a title string that code reads but cannot set.
 */
using UnityEngine;

namespace Notes
{
    public sealed class NoteDefinition : ScriptableObject
    {
        [SerializeField] private string title;

        public string Title => title;
    }
}
