/*
 * Shows "current/max" for one item type of the local player's Ability on a UI text. One update
 * stream polls for the tagged Player object until it is found and then disposes itself. A second
 * stream refreshes the text only when the first HUD value changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityGame.Utility;
using UnityGame.App.Action.Object;

namespace UnityGame.App.Action.Presenter
{
    public class Ability : MonoBehaviour
    {
        [SerializeField]
        private ItemType _ItemType;
        [SerializeField]
        private Text _Text;

        // Start is called before the first frame update
        private void Start()
        {
            int id = Utility.PhotonUtility.MyID;

            IDisposable disposable = null;
            Player.Ability ability = null;
            disposable = this.UpdateAsObservable().
                Select(_ => GameObject.FindGameObjectWithTag(string.Format("Player{0}", id))).
                Where(x => x != null).
                Subscribe(x =>
                {
                    // Update emits only after Start returns, so disposable is already assigned
                    // here.
                    disposable.Dispose();
                    ability = x.GetComponent<Player.Ability>();
                });

            // Starting at -1 forces the first read to update the text; the current value is capped
            // at the max, e.g. 7 of 5 shows 5/5.
            int old = -1;
            this.UpdateAsObservable().
                Where(_ => ability != null).
                Select(_ => ability.GetHudData(_ItemType)).
                Where(x => x.Param0 != old).
                Do(x => old = x.Param0).
                Subscribe(x => _Text.text = string.Format("{0}/{1}", Mathf.Min(x.Param0, x.Param1), x.Param1));
        }
    }
}
