/*
 * Describes an unlock rule as a type, an amount and a product id, and can copy itself.
 */
using UnityEngine;
using System;

namespace UnityGame.App
{
    [Serializable]
    public class ReleaseData : ICloneable
    {
        public enum ReleaseType
        {
            Free,
            Coin,
            RankBattle,
            LocalBattle,
            Purchase,
            RankingBattleFirst,
            Video,
        }
        public ReleaseType Type;
        public int Amount;

        public string ProductId;

        public object Clone()
        {
            // All fields are enums, ints or strings, so this shallow copy shares nothing mutable.
            return MemberwiseClone();
        }
    }
}
