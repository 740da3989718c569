/*
 * Holds a Font assigned in the Inspector and exposes it read-only as Data.
 */
using UnityEngine;

namespace UnityGame.Utility
{
    public class FontAsset : MonoBehaviour
    {
        [SerializeField]
        private Font _Font;

        public Font Data { get { return _Font; } }
    }
}
