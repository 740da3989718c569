/*
 * Counts each start of this presenter in the save data and shows an interstitial ad when the count
 * reaches the configured interval. With an interval of 3, every third start shows an ad and resets
 * the count, which is saved only then.
 */
using UnityEngine;
using UnityGame.Core;
using UnityGame.Ad;
using UnityGame.Data;
using UnityGame.App.Manager;

namespace UnityGame.App.Presenter {
    public class AdInterstitial : MonoBehaviour {
        [SerializeField]
        private DataSystem _DataSystem;

        void Start() {
            var sm = SaveManager.Instance;

            sm.Game.Ad.InterstitialCount += 1;

            if (sm.Game.Ad.InterstitialCount >= _DataSystem.AdInterstitialInterval) {
                sm.Game.Ad.InterstitialCount = 0;
                sm.Save();

                UnityGame.Ad.AdInterstitial.Show();
            }
        }
    }
}
