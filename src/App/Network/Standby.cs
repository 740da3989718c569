/*
 * Spawns the local player at its stage start point and holds the match back until every client has
 * loaded, then publishes a shared start time. In a room the player is created through the network,
 * and offline a local prefab is used. The master gathers a Loaded call from each client, and a
 * client that drops before sending it counts as loaded. Once all flags are set, the master
 * broadcasts Ready with a start time set a countdown ahead. Each client takes the first Ready it
 * gets, or falls back to its own clock after the timeout, then clears the loading flag.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using PhotonRx;
using UnityGame.Core;
using UnityGame.Data;
using UnityGame.Develop;
using UnityGame.Utility;
using UniRx;
using UniRx.Triggers;
using UnityGame.App.Action;
using UnityGame.App.Manager;
using Logger = UnityGame.Develop.Logger;

namespace UnityGame.App.Network {
    public class Standby : NetworkAction, IObservableEx<float>, ILoading {
        private const float CountdownSec = 4.0f;
        private const float TimeoutSec = 10.0f;

        [SerializeField]
        private DataStage _DataStage;
        /// <summary>
        /// Starts at -1 so subscribers can tell that no start time has been set yet.
        /// </summary>
        private ReactiveProperty<float> _StreamStartTime { get; } = new ReactiveProperty<float>(-1.0f);
        private ReactiveProperty<bool> _StreamLoading = new ReactiveProperty<bool>();

        protected override bool _IsClientDisable {
            get { return true; }
        }

        void Start() {
            var stageData = _DataStage.StageData.FirstOrDefault(x => x.No == Config.StageId);

            PhotonNetwork.automaticallySyncScene = false;
            if (PhotonNetwork.inRoom) {
                // ID is 1-based, so player ID 2 takes the second entry of StartSet.
                var startSet = stageData.StartSet[ID - 1];
                var player = PhotonNetwork.Instantiate("Player", startSet.Pos, Quaternion.identity, default(byte));
                player.GetComponent<Provider>().Rotation = startSet.Rot;
            }
            else {
                // Offline, only the first start entry is used, so exactly one local player is
                // spawned.
                for (var i = 0; i < 1; i++) {
                    var startSet = stageData.StartSet[i];
                    var prefab = Resources.Load<GameObject>("Player");
                    var player = Instantiate(prefab, startSet.Pos, Quaternion.identity);
                    player.GetComponent<Provider>().Rotation = startSet.Rot;
                }
            }

            // Holds one ready flag per player slot, indexed by slot minus one.
            var syncReady = new bool[PlayerCount];
            // Photon IDs sorted ascending turn a raw ID into a slot: IDs 3 and 5 give [3,5], so
            // when ID 5 drops, IndexOf returns 1 and the slot is 2.
            var playerList = PhotonNetwork.playerList.OrderBy(x => x.ID).Select(x => x.ID).ToArray();

            var disposable = new SingleAssignmentDisposable();
            var streamDisconnectedId = this.OnPhotonPlayerDisconnectedAsObservable()
                .Where(_ => IsMaster)
                .Select(x => Array.IndexOf(playerList, x.ID) + 1)
                .Where(id => !syncReady[id - 1]);
            // Each frame in which all flags are true, the master sends Ready again, until the
            // Ready handler disposes this subscription.
            disposable.Disposable = this.UpdateAsObservable()
                .Where(_ => IsMaster)
                .Subscribe(_ => {
                    if (!syncReady.Any(x => !x)) {
                        // Adds the countdown to the network time and wraps the result into the
                        // range from zero up to the given bound.
                        var time = Mathf.Repeat(PhotonUtility.Time + CountdownSec, 4294967.5f);
                        RPC(PhotonTargets.All, Event.Ready, time);
                    }
                });
            // Only the master records Loaded slots; other clients get the flags through view
            // serialization.
            ReceiveRPCAsObservable()
                .Where(_ => IsMaster)
                .Where(x => (Event)x[0] == Event.Loaded)
                .Select(x => (int)x[1])
                .Merge(streamDisconnectedId)
                .Subscribe(id => {
                    syncReady[id - 1] = true;
                });
            // Every client, the master included, acts on the first Ready only. If none comes
            // within ten seconds, the error branch runs instead.
            ReceiveRPCAsObservable()
                .Where(x => (Event)x[0] == Event.Ready)
                .First()
                .Timeout(TimeSpan.FromSeconds(TimeoutSec))
                .Select(x => (float)x[1])
                .Subscribe(x => {
                    disposable.Dispose();

                    if (PhotonNetwork.inRoom) {
                        this._StreamStartTime.Value = x;
                    }
                    else {
                        this._StreamStartTime.Value = x;
                    }

                    _StreamLoading.Value = false;
                }, _ => {
                    disposable.Dispose();

                    // On timeout the start time is this client's own network time plus the
                    // countdown, so clients may not agree on it.
                    _StreamStartTime.Value = PhotonUtility.Time + CountdownSec;
                    _StreamLoading.Value = false;
                });

            // Writes the flags in array order, and the read side overwrites them in the same
            // order, so both sides need the same PlayerCount.
            SerializeViewWrite().Subscribe(x => {
                syncReady.ToList().ForEach(xx => x.SendNext(xx));
            });
            SerializeViewRead().Subscribe(x => {
                for (var i = 0; i < syncReady.Length; i++) {
                    syncReady[i] = (bool)x.ReceiveNext();
                }
            });

            var ready = new UnityAction(() => {
                RPC(PhotonTargets.MasterClient, Event.Loaded, ID);
            });
            // The Loaded call goes to the master only after the half-second fade-in finishes.
            FadeManager.Instance.BlackIn(0.5f, ready);

            this.OnPhotonPlayerDisconnectedAsObservable().Subscribe(x => {
                Logger.Log($"{x.NickName} is left.");
            });

            this.OnDisconnectedFromPhotonAsObservable().Subscribe(_ => {
                Logger.Log("disconected.");
            });

            // Loading is set true at the end of Start and goes false only when a start time is
            // published.
            _StreamLoading.Value = true;
        }

        IObservable<float> IObservableEx<float>.OnStream() {
            return _StreamStartTime;
        }

        IObservable<bool> ILoading.OnStreamLoading() {
            return _StreamLoading;
        }

        private enum Event {
            Loaded,
            Ready,
        }
    }
}
