/*
 * Each time the object is enabled, waits one frame and then plays the chosen BGM through
 * SoundManager, passing 1.0, if an instance exists.
 */
using UnityEngine;
using UnityGame.App.Manager;

namespace UnityGame.Utility
{
    public class PlayBgm : ActionBase
    {
        [SerializeField]
        private SoundManager.Bgm _Bgm;

        private void OnEnable()
        {
            NextFrameAction( () =>
            {
                SoundManager.Instance?.PlayBgm( _Bgm, 1.0f );
            } );
        }
    }
}
