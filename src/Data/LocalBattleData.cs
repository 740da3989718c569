/*
 * Pairs a stage design with an order value that stays -1 until set.
 */
using UnityEngine;
using UnityGame.App;

namespace UnityGame.Data
{
#pragma warning disable 0219, 0414
    [System.Serializable]
    public class LocalBattleData
    {
        public int Order = -1;
        public UnityGame.App.StageDesign Design;
    }
#pragma warning restore 0219, 0414
}
