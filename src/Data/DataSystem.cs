/*
 * Defines a system settings asset with a free coin amount, a list of review limit and count pairs,
 * and an ad interval.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityGame.Data
{
    [CreateAssetMenu(menuName = "ペンギン/System")]
    public class DataSystem : DataBase
    {
        public int FreeCoinAmount;
        public List<ReviewData> Reviews = new List<ReviewData>();
        /// <summary>
        /// New assets start at 3; saved assets keep their serialized value.
        /// </summary>
        public int AdInterstitialInterval = 3;
    }

    [Serializable]
    public class ReviewData
    {
        public int Limit;
        public int Count;
    }
}
