/*
 * Shows the saved game's player name on the attached Text, polling it each frame and rewriting the
 * label whenever it changes; does nothing without a save manager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Manager;
using UniRx;
using UnityGame.Core;
using System;

namespace UnityGame.App
{
    public class PlayerName : MonoBehaviour
    {
        private void Start()
        {
            var txt = GetComponent<Text>();
            var save = SaveManager.Instance;

            if (save == null)
                return;

            save.Game.ObserveEveryValueChanged(x => x.PlayerName).Subscribe(x => txt.text = x).AddTo(this);
        }
    }
}
