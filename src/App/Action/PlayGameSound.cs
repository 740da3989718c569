/*
 * Picks battle music by the network config's stage design id at start and plays it through the
 * sound manager when an instance exists.
 */
using UnityEngine;
using UnityGame.App.Manager;

namespace UnityGame.App.Action
{
    public class PlayGameSound : MonoBehaviour
    {
        private void Start()
        {
            // Battle is the default, so a design id matching none of the cases still plays it.
            SoundManager.Bgm bgm = SoundManager.Bgm.Battle;
            switch (Network.Config.DesignId)
            {
                case (int)StageDesign.Grass:
                    bgm = SoundManager.Bgm.Battle;
                    break;
                case (int)StageDesign.Snow:
                    bgm = SoundManager.Bgm.Battle2;
                    break;
                case (int)StageDesign.Night:
                    bgm = SoundManager.Bgm.Battle3;
                    break;
            }
            SoundManager.Instance?.PlayBgm(bgm);
        }
    }
}
