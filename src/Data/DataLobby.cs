/*
 * Lobby settings asset: scale, stamp offset, timers and matching tiers.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityGame.App;

namespace UnityGame.Data
{
    [CreateAssetMenu(menuName = "ペンギン/Lobby")]
    public class DataLobby: DataBase
    {
        public float Scale;/// <summary>デフォルトの状態を100%にするための値</summary>
        public Vector2 StampOffset;
        public float MatchingSec;
        public float ReadySec;
        public List<MatchingData> Matching;

        public MatchingClass GetMatchingClass(int coin)
        {
            // Returns the first tier whose CoinLimit is at least coin, or is 0 (no limit), so list
            // order matters. With limits 100, 500, 0 and coin 300, the second tier wins. If no
            // tier matches, Find returns null.
            return Matching.Find(x => coin <= x.CoinLimit || x.CoinLimit == 0).Class;
        }
    }

    [Serializable]
    public class MatchingData
    {
        public MatchingClass Class;
        public int CoinLimit;
    }
}
