/*
 * Defines a stamp table asset, made through the Unity create menu, whose entries pair a stamp
 * number with its unlock rule.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityGame.App;

namespace UnityGame.Data
{
#pragma warning disable 0219, 0414
    [CreateAssetMenu(menuName = "ペンギン/Stamp")]
    public class DataStamp : DataBase
    {
        public List<StampData> StampData;
    }

    [Serializable]
    public class StampData
    {
        // 番号
        public int No;
        // 解放データ
        public ReleaseData ReleaseData;
    }
}
