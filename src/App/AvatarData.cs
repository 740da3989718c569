/*
 * Holds the four avatar part ids, indexed by part number, and can copy them into an independent
 * array.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityGame.Data;

namespace UnityGame.App
{
    [Serializable]
    public class AvatarData
    {
        public int[] Ids = new int[4];

        public AvatarData()
        {
        }

        public AvatarData(AvatarData data)
        {
            Ids = data.Ids.ToArray();
        }
    }
}
