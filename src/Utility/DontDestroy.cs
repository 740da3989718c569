/*
 * Keeps the whole GameObject alive across scene loads from the moment it wakes.
 */
using UnityEngine;

namespace UnityGame.Utility
{
    public class DontDestroy : MonoBehaviour
    {
        private void Awake()
        {
            DontDestroyOnLoad( gameObject );
        }
    }
}
