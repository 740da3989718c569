/*
 * Stores a stage floor as rows of integer cell codes, read as Value[y].Value[x], and answers
 * questions about single cells. Rows may differ in length, since each lookup checks the column
 * against its own row. Reads outside the grid give false or Invalid and writes there are ignored,
 * so neighbours can be probed without bounds checks. Value and every row must be assigned first.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace UnityGame.Data
{
#pragma warning disable 0219, 0414

    [System.Serializable]
    public class FloorData
    {
        public enum FloorNo
        {
            Invalid = -1,
            Normal = 0,
            FixedBlock = 1,
            Block = 2,
            /// <summary>
            /// Warp shares the value 100 with Gimmick, so both names are the same cell code and a
            /// switch case on Gimmick also matches Warp.
            /// </summary>
            Gimmick = 100,
            Warp = Gimmick + 0,
            Cliff = Gimmick + 1,
            Bridge = Gimmick + 2,
            Break = 200,
        }

        [System.Serializable]
        public class FloorDataSub
        {
            public List<int> Value;
        }
        public List<FloorDataSub> Value;

        public FloorData()
        {
        }
        public bool IsValid(int x, int y)
        {
            if (x < 0 || y < 0 || y >= Value.Count || x >= Value[y].Value.Count)
            {
                return false;
            }
            return IsPassage(Value[y].Value[x]);
        }
        /// <summary>
        /// Passable codes are 0, 2, 100 and 102; FixedBlock (1), Cliff (101), Break (200) and any
        /// unknown code return false.
        /// </summary>
        public static bool IsPassage(int v)
        {
            switch ((FloorNo)v)
            {
                case FloorNo.Normal:
                case FloorNo.Block:
                case FloorNo.Gimmick:
                case FloorNo.Bridge:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Unlike IsPassage, Bridge returns false here, while Normal, Block and Gimmick (Warp)
        /// return true.
        /// </summary>
        public static bool IsSuddenDeath(FloorNo v)
        {
            switch (v)
            {
                case FloorNo.Normal:
                case FloorNo.Block:
                case FloorNo.Gimmick:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Counts every cell equal to Block (2) across all rows.
        /// </summary>
        public int GetBlockNum()
        {
            return Value.Sum(x => x.Value.Count(y => y == (int)FloorNo.Block));
        }
        public FloorNo GetNo(int x, int y)
        {
            if (x < 0 || y < 0 || y >= Value.Count || x >= Value[y].Value.Count)
            {
                return FloorNo.Invalid;
            }
            return (FloorNo)Value[y].Value[x];
        }
        public void SetNo(int x, int y, FloorNo no)
        {
            if (x < 0 || y < 0 || y >= Value.Count || x >= Value[y].Value.Count)
            {
                return;
            }
            this.Value[y].Value[x] = (int)no;
        }
    }
}
