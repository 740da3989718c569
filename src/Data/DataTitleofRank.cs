/*
 * Defines a rank title table asset: each title has an experience threshold, a text id and a
 * sprite, alongside a kill experience list.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace UnityGame.Data
{
#pragma warning disable 0219, 0414
    [CreateAssetMenu(menuName = "ペンギン/称号")]
    public class DataTitleofRank : DataBase
    {
        public List<TitleofRankData> TitleofRankData; //称号データ

        public List<int> ExpKill; //SPを得られる敵の数（1〜5人）のキルEXP
    }

    [Serializable]
    public class TitleofRankData
    {
        //称号テーブルデータ
        public int Exp;
        public string TextId;
        public Sprite Sprite;
    }
}
