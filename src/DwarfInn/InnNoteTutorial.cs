/*
 * Holds a reference to the currently active readable note, set from outside.
 */
using UnityEngine;

namespace DwarfInn
{
    public sealed class InnNoteTutorial : MonoBehaviour
    {
        public Notes.ReadableNote ActiveNote { get; set; }
    }
}
