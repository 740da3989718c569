/*
 * Runs a networked lobby. It handles the countdown, the start and leave buttons, stage selection
 * and a ready handshake that ends with the master loading the game level. It also syncs each
 * player's avatar. LobbyController wires everything in Start as closures that share local state
 * (isTransition, syncReady, startTime, isLeave) and pushes lobby events to subscribers through a
 * lazily created subject. Starting works in four steps: the master closes the room and sends a
 * buffered Fadeout RPC; each client blacks out, sends Ready with its ID and starts a timeout; once
 * every ready flag is set, the master sends Start; that cancels the timeouts and makes the master
 * load "Game". LobbyPlayer writes and reads the same seven values in the same order, reloads its
 * avatar and reports itself to the lobby scene root whenever players join or leave.
 */
using System;
using System.Linq;
using Photon;
using PhotonRx;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGame.App.Action;
using UnityGame.App.Manager;
using UnityGame.Ad;
using UnityGame.Core;
using UnityGame.Data;
using UnityGame.Utility;

namespace UnityGame.App.Network
{
    public class LobbyController : NetworkAction, IObservableEx<LobbyEvent>
    {
        /// <summary>
        /// Seconds a client waits, after blacking out and sending its own Ready, for the Start RPC
        /// before it disconnects and emits Error.
        /// </summary>
        private const float TimeoutSec = 3f;

        [SerializeField] private DataLobby _DataLobby;
        [SerializeField] private DataStage _DataStage;
        [SerializeField] private Button _BtnLeave;
        [SerializeField] private Button _BtnStart;
        [SerializeField] private Text _TextTime;
        [SerializeField] private GameObject _StampView;
        [SerializeField] private CanvasGroup _Canvas;
        [SerializeField] private GameObject _ContentRanking;
        [SerializeField] private GameObject _ContentLocal;

        /// <summary>
        /// Carries Leave, Fadeout, Error and Start to whoever subscribes through OnStream.
        /// </summary>
        private Subject<LobbyEvent> _StreamEvent;

        private void Start()
        {
            // Set once a game start begins, whether by start button, countdown expiry or a
            // received Fadeout. It blocks further leave clicks, a second start, the countdown
            // expiry handlers and reopening the room.
            var isTransition = false;

            // This handler only emits Leave on the event stream; it does not disconnect by itself.
            // ThrottleFirst drops repeat clicks within 0.1 s.
            _BtnLeave
                .OnClickAsObservable().Where(_ => !isTransition)
                .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Do(_ =>
                {
                    SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
                })
                .Subscribe(_ =>
                {
                    _StreamEvent.OnNext(LobbyEvent.Leave);
                });

            _BtnStart
                .OnClickAsObservable()
                .Where(_ => IsMaster)
                .Where(_ => !isTransition)
                .Where(_ => PlayerCount >= 2)
                .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Subscribe(_ =>
                {
                    // Closing the room before broadcasting stops new players from joining
                    // mid-start. AllBuffered keeps the RPC on the server for clients that join
                    // later.
                    PhotonNetwork.room.IsOpen = false;
                    isTransition = true;
                    RPC(PhotonTargets.AllBuffered, LobbyEvent.Fadeout);

                    SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
                });

            // disposable holds the master's per-frame all-ready check, and disposableTimeout holds
            // the timeout timer. Both are disposed when Start arrives or the timeout fires.
            var disposable = new SingleAssignmentDisposable();
            IDisposable disposableTimeout = null;
            // The array is sized again from the player count when the fade starts, one flag per
            // player in the room then. Only Ready RPCs carrying an ID from 1 to that count are
            // recorded, because of the filter below.
            var syncReady = new bool[PlayerCount];
            ReceiveRPCAsObservable()
                .Where(x => (LobbyEvent) x[0] == LobbyEvent.Fadeout)
                .Subscribe(_ =>
                    {
                        syncReady = new bool[PlayerCount];
                        _StreamEvent.OnNext(LobbyEvent.Fadeout);
                        FadeManager.Instance.BlackOut(0.5f, () =>
                        {
                            // Ready is sent only after the blackout finishes, so the timeout
                            // counts from the end of the fade.
                            RPC(PhotonTargets.AllBuffered, LobbyEvent.Ready, PhotonUtility.MyID);
                            disposableTimeout = Observable.Timer(TimeSpan.FromSeconds(TimeoutSec))
                                .Subscribe(__ =>
                                {
                                    // Timeout path: stop waiting for Start, drop the connection,
                                    // report Error and fade back in.
                                    disposableTimeout?.Dispose();
                                    disposable?.Dispose();
                                    PhotonNetwork.Disconnect();
                                    _StreamEvent.OnNext(LobbyEvent.Error);
                                    FadeManager.Instance.BlackIn(0.25f);
                                    AdBanner.PreLoad();
                                })
                                .AddTo(this);
                        });

                        // Set on every client that receives Fadeout, not just on the master that
                        // sent it.
                        isTransition = true;

                        AdBanner.Hide();
                        AdRectangle.PreLoad();
                    }
                );

            disposable.Disposable = this.UpdateAsObservable()
                .Where(_ => IsMaster)
                .Subscribe(_ =>
                {
                    // Returns while any flag is still false. If syncReady has zero length, Any
                    // returns false and Start goes out on the first frame.
                    if (syncReady.Any(x => !x)) return;
                    RPC(PhotonTargets.AllBuffered, LobbyEvent.Start);
                });
            // Example: a Ready from player ID 2 sets syncReady[1]. An ID of 5 with four slots
            // fails the range check and is dropped.
            ReceiveRPCAsObservable()
                .Where(_ => IsMaster)
                .Where(x => (LobbyEvent) x[0] == LobbyEvent.Ready)
                .Select(x => (int) x[1])
                .Where(id => id >= 1 && id <= syncReady.Length)
                .Subscribe(id => { syncReady[id - 1] = true; });

            ReceiveRPCAsObservable()
                .Where(x => (LobbyEvent) x[0] == LobbyEvent.Start)
                .Subscribe(_ =>
                {
                    _StreamEvent.OnNext(LobbyEvent.Start);
                    disposable?.Dispose();
                    disposableTimeout?.Dispose();
                    // Every client stops its check and timer, but only the master calls LoadLevel.
                    if (IsMaster) PhotonNetwork.LoadLevel("Game");
                });

            var isLeave = false;
            // Calling OnStream here creates the subject before any handler above pushes into
            // _StreamEvent. The first event emitted marks this client as leaving, so a later
            // disconnect no longer re-enables the canvas.
            GetComponent<IObservableEx<LobbyEvent>>().OnStream()
                .Where(_ => !isLeave)
                .Subscribe(_ => { isLeave = true; }
                );

            // A disconnect that arrives before any lobby event was emitted makes the canvas
            // interactive again.
            this.OnDisconnectedFromPhotonAsObservable()
                .Where(_ => !isLeave)
                .Subscribe(_ =>
                {
                    isLeave = true;
                    _Canvas.interactable = true;
                });

            // Chooses between two countdown and button behaviours: local mode and ranking mode.
            var isLocal = Config.IsLocal();

            // Deadline in Photon time. At -1 the stream below emits nothing. The master sets it,
            // and other clients receive it through SerializeViewRead.
            float startTime = -1;
            this.OnJoinedRoomAsObservable()
                .Where(_ => IsMaster)
                .Subscribe(_ => { startTime = PhotonUtility.Time + _DataLobby.MatchingSec; });
            // A full room shortens the deadline to ReadySec from now; any other join or leave
            // resets it to MatchingSec. Example: with MatchingSec 30 and a join at Photon time
            // 100, the deadline becomes 130.
            this.OnPhotonPlayerConnectedAsObservable()
                .Where(_ => IsMaster)
                .Where(_ => PlayerCount == Define.PlayerMax)
                .Subscribe(_ => { startTime = PhotonUtility.Time + _DataLobby.ReadySec; });
            this.OnPhotonPlayerConnectedAsObservable()
                .Where(_ => IsMaster)
                .Where(_ => PlayerCount != Define.PlayerMax)
                .Subscribe(_ => { startTime = PhotonUtility.Time + _DataLobby.MatchingSec; });
            this.OnPhotonPlayerDisconnectedAsObservable()
                .Where(_ => IsMaster)
                .Subscribe(_ => { startTime = PhotonUtility.Time + _DataLobby.MatchingSec; });
            // A player leaving before a start has begun reopens a room closed earlier, so another
            // player can fill the slot.
            this.OnPhotonPlayerDisconnectedAsObservable()
                .Where(_ => IsMaster)
                .Where(_ => !isTransition)
                .Where(_ => !PhotonNetwork.room.IsOpen)
                .Subscribe(_ => { PhotonNetwork.room.IsOpen = true; });

            // Whole seconds left, rounded up. Example: deadline 130 at time 127.2 gives
            // CeilToInt(2.8) = 3. At time 130.5 it gives CeilToInt(-0.5) = 0. The value only
            // reaches -1 once time is at least 131, so expiry fires about a second after the
            // deadline.
            var stream = this.UpdateAsObservable()
                .Where(_ => startTime >= 0)
                .Select(_ => Mathf.CeilToInt(startTime - PhotonUtility.Time));

            // Last shown value, shared by both modes, so the label is rewritten only when the
            // whole second changes.
            var time = -1;
            stream
                .Where(_ => !isLocal)
                .Where(_ => PhotonNetwork.inRoom)
                .Where(x => x >= 0)
                .Where(x => x != time)
                .Subscribe(x =>
                {
                    time = x;
                    // Shows seconds modulo 60 only. For example, 75 seconds left displays "15".
                    _TextTime.text = $"{time % 60:00}";
                });
            stream
                .Where(_ => !isLocal)
                .Where(_ => !isTransition)
                .Where(_ => IsMaster)
                .Where(x => x < 0)
                .Subscribe(_ =>
                {
                    PhotonNetwork.room.IsOpen = false;
                    isTransition = true;
                    // On expiry a lone master just disconnects; otherwise the game start begins
                    // for everyone.
                    if (PlayerCount == 1)
                        PhotonNetwork.Disconnect();
                    else
                        RPC(PhotonTargets.AllBuffered, LobbyEvent.Fadeout);
                });
            stream
                .Where(_ => !isLocal)
                .Subscribe(x =>
                {
                    // Leaving stays possible while more than ReadySec remain, or at any time when
                    // alone in the room.
                    _BtnLeave.interactable = x > _DataLobby.ReadySec || PlayerCount == 1;
                });

            stream
                .Where(_ => isLocal)
                .Where(_ => PhotonNetwork.inRoom)
                .Where(x => x >= 0)
                .Where(x => x != time)
                .Subscribe(x =>
                {
                    time = x;
                    // Shows m:ss only in the final ReadySec window with a full room, for example
                    // 75 gives "1:15"; otherwise the label is blank.
                    _TextTime.text = x <= _DataLobby.ReadySec && PlayerCount == Define.PlayerMax
                        ? $"{time / 60}:{time % 60:00}"
                        : string.Empty;
                });
            // In local mode, expiry starts the game only with a full room. With fewer players the
            // countdown runs out without effect, and the start button is the way to begin.
            stream
                .Where(_ => isLocal)
                .Where(_ => !isTransition)
                .Where(_ => IsMaster)
                .Where(x => x < 0)
                .Where(_ => PlayerCount == Define.PlayerMax)
                .Subscribe(_ =>
                {
                    PhotonNetwork.room.IsOpen = false;
                    isTransition = true;
                    RPC(PhotonTargets.AllBuffered, LobbyEvent.Fadeout);
                });
            stream.Where(_ => isLocal)
                .Subscribe(_ =>
                {
                    // Rechecked every frame, so the button follows master changes and player
                    // count. The two-player minimum matches the click filter above.
                    _BtnStart.gameObject.SetActive(IsMaster);
                    _BtnStart.interactable = PlayerCount > 1;
                });
            stream.Where(_ => isLocal)
                .Subscribe(x =>
                {
                    // In local mode, leaving is blocked only in the final ReadySec window of a
                    // full room.
                    _BtnLeave.interactable = x > _DataLobby.ReadySec ||
                                             PlayerCount != Define.PlayerMax;
                });

            // Sends the stage, design and deadline chosen on this side; the read handler below
            // applies them in the same order.
            SerializeViewWrite()
                .Subscribe(x =>
                {
                    x.SendNext(Config.StageId);
                    x.SendNext(Config.DesignId);
                    x.SendNext(startTime);
                    // Write the ready flags in index order after the three header values. The
                    // SerializeViewRead reader below expects exactly the same count and order, so
                    // both sides must have built syncReady with the same length.
                    syncReady.ToList().ForEach(xx => x.SendNext(xx));
                });
            SerializeViewRead()
                .Subscribe(x =>
                {
                    Config.StageId = (int) x.ReceiveNext();
                    Config.DesignId = (int) x.ReceiveNext();
                    startTime = (float) x.ReceiveNext();
                    for (var i = 0; i < syncReady.Length; i++) syncReady[i] = (bool) x.ReceiveNext();
                });

            // Fires on joining a room and on every player join or leave. Connect and disconnect
            // are mapped to Unit so the three streams can be merged.
            var streamUpdate = Observable.Merge(
                this.OnJoinedRoomAsObservable(),
                this.OnPhotonPlayerConnectedAsObservable().Select(_ => Unit.Default),
                this.OnPhotonPlayerDisconnectedAsObservable().Select(_ => Unit.Default)
            );

            // Stamps and input become available only once in a room; the end of Start hides them
            // until then.
            this.OnJoinedRoomAsObservable()
                .Subscribe(_ =>
                {
                    _StampView.SetActive(true);
                    _Canvas.interactable = true;
                });

            if (isLocal)
            {
                _ContentRanking.SetActive(false);
                _ContentLocal.SetActive(true);
            }
            else
            {
                _ContentRanking.SetActive(true);
                _ContentLocal.SetActive(false);
            }

            // On each room change the online master picks the stage again. It takes the mini
            // stages when there are two or fewer players, keeps those listed for the current
            // matching class, orders them by random keys and takes the first.
            streamUpdate
                .Where(_ => IsMaster)
                .Where(_ => !isLocal)
                .Subscribe(_ =>
                {
                    var isMini = PlayerCount <= 2;
                    var data = _DataStage.StageData
                        .Where(x => x.StageMatching.IsMini == isMini)
                        .Where(x => x.StageMatching.Class.Any(y => y == Config.MatchingClass)).ToList();
                    var random = new System.Random();
                    data = data.OrderBy(__ => random.Next()).ToList();
                    Config.StageId = data.FirstOrDefault().No;
                    Config.DesignId = Utility.Utility.GetRandom(3);
                });

            // Starting state until the room is joined: start button only in local mode, stamps
            // hidden, canvas not interactive.
            _BtnStart.gameObject.SetActive(isLocal);
            _StampView.SetActive(false);
            _Canvas.interactable = false;
        }

        IObservable<LobbyEvent> IObservableEx<LobbyEvent>.OnStream()
        {
            // Created on first call, so a handler calling OnStream before Start emits anything
            // receives every event.
            return _StreamEvent ?? (_StreamEvent = new Subject<LobbyEvent>());
        }
    }

    /// <summary>
    /// One networked avatar per player. The owner takes its avatar data and exp from the save, and
    /// every other copy rebuilds them from the serialized stream.
    /// </summary>
    public class LobbyPlayer : NetworkAction
    {
        [SerializeField] private DataLobby _DataLobby;
        [SerializeField] private DataAvatar _DataAvatar;
        [SerializeField] private Transform _Avatar;

        protected override void Awake()
        {
            // Stays 0 until the instantiate callback or a stream read supplies the sender's Photon
            // ID. Stamp sounds and lobby updates wait for a positive value.
            var playerId = 0;
            this.OnPhotonInstantiateAsObservable()
                .Subscribe(x => { playerId = x.sender.ID; });

            base.Awake();

            // Scales the avatar further only on vertically long screens; otherwise the factor is
            // 1.
            var ratio = ScreenUtility.IsVerticallyLong() ? ScreenUtility.ScalingAspect() : 1f;
            var avatarData = new AvatarData();
            var avatar = new Presenter.Avatar(_DataAvatar, _Avatar, _DataLobby.Scale * ratio, "Avatar");
            // stampId is the stamp applied and sent; stampIdReq is the latest request from
            // selection or from the stream. load copies the request over and plays a sound when
            // the two differ. -1 means no stamp.
            var stampId = -1;
            var stampIdReq = -1;
            var exp = 0;
            if (SaveManager.Instance != null && IsMine) avatarData = SaveManager.Instance.Game.Avatar;

            var lobby = GameObject.FindWithTag("Lobby/Root").GetComponent<Scene.Lobby>();

            var isShow = false;
            var streamUpdate = new Subject<Unit>();

            var load = new UnityAction(() =>
            {
                // For the owner, plays the sound once, at the first moment the Character part
                // finishes loading.
                avatar.Load(avatarData, false)
                    .Where(_ => IsMine)
                    .Where(x => x == AvatarParts.Character)
                    .First()
                    .Subscribe(_ => { avatar.PlaySe(); });

                if (stampId != stampIdReq && playerId > 0)
                {
                    stampId = stampIdReq;
                    avatar.PlaySe();
                }

                // Children are hidden at the end of Awake and shown on the first load.
                if (!isShow)
                {
                    isShow = true;
                    gameObject.SetActiveChild(true);
                }
            });

            this.OnDestroyAsObservable()
                .Subscribe(_ => { avatar.Destroy(); });
            // Reports this player's current stamp and exp to the lobby scene each time an update
            // is raised and the ID is known.
            streamUpdate
                .Where(_ => playerId > 0)
                .Subscribe(_ => { lobby.UpdatePlayer(playerId, this, stampId, exp); });
            this.OnPhotonPlayerConnectedAsObservable()
                .Subscribe(_ => { streamUpdate.OnNext(Unit.Default); })
                .AddTo(this);
            this.OnJoinedRoomAsObservable()
                .Subscribe(_ => { streamUpdate.OnNext(Unit.Default); })
                .AddTo(this);
            this.OnPhotonPlayerDisconnectedAsObservable()
                .Subscribe(_ => { streamUpdate.OnNext(Unit.Default); })
                .AddTo(this);

            // Must read exactly what the writer below sends, in the same order: ID, four part IDs,
            // stamp, exp. The stamp arrives as a request, so load applies it here as well.
            SerializeViewRead()
                .Subscribe(x =>
                {
                    playerId = (int) x.ReceiveNext();
                    avatarData.Ids[(int)AvatarParts.Character] = (int) x.ReceiveNext();
                    avatarData.Ids[(int)AvatarParts.Weapon] = (int) x.ReceiveNext();
                    avatarData.Ids[(int)AvatarParts.OptionFace] = (int) x.ReceiveNext();
                    avatarData.Ids[(int)AvatarParts.OptionBody] = (int) x.ReceiveNext();
                    stampIdReq = (int) x.ReceiveNext();
                    exp = (int) x.ReceiveNext();
                    load();
                    streamUpdate.OnNext(Unit.Default);
                });
            SerializeViewWrite()
                .Subscribe(x =>
                {
                    x.SendNext(playerId);
                    x.SendNext(avatarData.Ids[(int)AvatarParts.Character]);
                    x.SendNext(avatarData.Ids[(int)AvatarParts.Weapon]);
                    x.SendNext(avatarData.Ids[(int)AvatarParts.OptionFace]);
                    x.SendNext(avatarData.Ids[(int)AvatarParts.OptionBody]);
                    x.SendNext(stampId);
                    x.SendNext(exp);
                });

            if (IsMine)
            {
                // Choosing a stamp only records the request; load then applies it, plays the sound
                // and the lobby is told.
                GameObject.FindWithTag("Lobby/Root").GetComponentInChildren<Presenter.StampPresenter>(true)
                    .OnSelected()
                    .Subscribe(x =>
                    {
                        stampIdReq = x;
                        load();
                        streamUpdate.OnNext(Unit.Default);
                    });
                // Unlike the null-checked avatarData load above, this line needs
                // SaveManager.Instance to exist for the owner.
                exp = SaveManager.Instance.Game.BattleLog.Exp;
            }

            // Hidden until the first load. Both the lobby update and that load run one frame
            // later.
            gameObject.SetActiveChild(false);
            NextFrameAction(() => { streamUpdate.OnNext(Unit.Default); });
            NextFrameAction(load);
        }
    }
}
