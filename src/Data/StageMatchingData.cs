/*
 * Holds stage matching settings: a mini flag and a list of matching classes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityGame.Data
{
    #region StageMatching

    [System.Serializable]
    public class StageMatchingData
    {
        public bool IsMini;
        public List<MatchingClass> Class;
    }

    #endregion
}
