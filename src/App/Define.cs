/*
 * Collects app-wide constants, including the player cap and a per-player color table.
 */
using UnityEngine;

namespace UnityGame.App
{
    public class Define
    {
        public const int AppVersion = 1;
        public const string NetworkVersion = "df1.0.0";
        public const int PlayerMax = 4;
        /// <summary>
        /// One entry per player slot, matching PlayerMax of 4.
        /// </summary>
        public static readonly Color[] PlayerColor =
        {
            Color.white,
            Color.white,
            Color.white,
            Color.white,
        };
    }
}
