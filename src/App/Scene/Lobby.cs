using System;
using System.Linq;
using PhotonRx;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityGame.Ad;
using UnityGame.App.Manager;
using UnityGame.App.Network;
using UnityGame.App.Presenter;
using UnityGame.Core;
using UnityGame.Core.UI;
using UnityGame.Utility;
using SceneManager = UnityGame.App.Manager.SceneManager;

namespace UnityGame.App.Scene
{
	/// <summary>
	/// Matching screen, on the object tagged "Lobby/Root": connects, joins or creates the ranked or
	/// local room, makes this player's LobbyPlayer in it and passes the players on to the frames.
	/// </summary>
	public class Lobby : Base
	{
		/// <summary>Prefab under Resources made for this player on joining</summary>
		private const string PrefabPlayer = "LobbyPlayer";

		[SerializeField]
		private LobbyController _LobbyController = null;

		/// <summary>Made with the object, so frames that start first can already listen</summary>
		private Subject<LobbyFrameData> _StreamUpdate = new Subject<LobbyFrameData>();

		/// <summary>
		/// 開始
		/// </summary>
		private void Start()
		{
			// Once set, leaving, errors and lost connections no longer start another change.
			bool isTransition = false;
			// Set on Fadeout: the disconnect that a failed start makes is handled as its Error.
			bool isStarting = false;
			Local.SceneParam param = null;

			UnityAction<bool> backTop = isFade =>
			{
				if (isTransition) { return; }
				isTransition = true;
				if (PhotonNetwork.connected) { PhotonNetwork.Disconnect(); }
				UnityAction change = () => SceneManager.Instance.Change(typeof(Top).Name, true, null, 0.25f);
				if (isFade) {
					FadeManager.Instance.BlackOut(0.5f, change);
				} else {
					change();
				}
			};

			// The room holds the matching properties and shows them in the lobby, where
			// JoinRandomRoom filters by them.
			UnityAction create = () =>
			{
				RoomOptions options = new RoomOptions() {
					MaxPlayers = (byte)Define.PlayerMax,
					CustomRoomProperties = Config.MatchingParam,
					CustomRoomPropertiesForLobby = Config.MatchingParam.Keys.Select(x => x.ToString()).ToArray(),
				};
				PhotonNetwork.CreateRoom(null, options, TypedLobby.Default);
			};
			// A leader makes its room; the others look for one with the same properties (the
			// rank class, or the password).
			UnityAction join = () =>
			{
				if (param != null && param.ConnectType == Local.ConnectType.Leader) {
					create();
				} else {
					PhotonNetwork.JoinRandomRoom(Config.MatchingParam, (byte)Define.PlayerMax);
				}
			};

			this.OnJoinedLobbyAsObservable().Where(_ => !isTransition).Subscribe(_ => join()).AddTo(this);
			this.OnPhotonRandomJoinFailedAsObservable().Where(_ => !isTransition).Subscribe(_ =>
			{
				if (param == null || param.ConnectType != Local.ConnectType.Member) {
					create();
					return;
				}
				// A member never makes a room: no room with its password is reported, then back to Top.
				MessagePopup.PopupParam popup = MessagePopup.GetParamOne(TextData.Get("Lobby_NoRoom"));
				popup.Callback0 = () => backTop(true);
				UIManager.Instance.Show(nameof(MessagePopup), new PopupParam().SetParam(popup));
			}).AddTo(this);
			this.OnJoinedRoomAsObservable()
				.Subscribe(_ => PhotonNetwork.Instantiate(PrefabPlayer, Vector3.zero, Quaternion.identity, 0))
				.AddTo(this);

			IObservable<LobbyEvent> streamEvent = ((IObservableEx<LobbyEvent>)_LobbyController).OnStream();
			streamEvent.Where(x => x == LobbyEvent.Fadeout).Subscribe(_ => isStarting = true).AddTo(this);
			streamEvent.Where(x => x == LobbyEvent.Leave).Subscribe(_ => backTop(true)).AddTo(this);
			// The controller has disconnected and fades back in by itself.
			streamEvent.Where(x => x == LobbyEvent.Error).Subscribe(_ => backTop(false)).AddTo(this);
			this.OnDisconnectedFromPhotonAsObservable().Where(_ => !isStarting).Subscribe(_ => backTop(true)).AddTo(this);

			// Connecting waits until this scene is shown: the scene param has arrived, the other objects of
			// the scene (LobbyController, LobbyFrame) listen for the room callbacks from their Start, and the
			// scene left behind is being unloaded, so this player's LobbyPlayer is not made in it.
			_Stream.Where(x => x.Event == SceneEvent.Showed && x.Name == GetType().Name).First().Subscribe(_ =>
			{
				// Null or "Top" is a ranked match, in the class chosen before the change.
				param = _Param as Local.SceneParam;
				if (param == null) {
					Config.SetRank(Config.MatchingClass);
				}
				PhotonNetwork.automaticallySyncScene = true;
				PhotonNetwork.playerName = SaveManager.Instance.Game.PlayerName;
				if (PhotonNetwork.inRoom) {
					// A room left over from a match: the lobby is joined again after leaving it.
					PhotonNetwork.LeaveRoom();
				} else if (PhotonNetwork.insideLobby) {
					join();
				} else if (!PhotonNetwork.connected) {
					PhotonNetwork.ConnectUsingSettings(Define.NetworkVersion);
				}
			}).AddTo(this);

			if (FadeManager.Instance && !FadeManager.Instance.IsTransition) {
				FadeManager.Instance.BlackIn(0.5f);
			}
			AdBanner.Show();
		}

		/// <summary>
		/// A LobbyPlayer reports its owner (actor ID), stamp and exp for the frames.
		/// </summary>
		public void UpdatePlayer(int actorId, LobbyPlayer lobbyPlayer, int stampId, int exp)
		{
			_StreamUpdate.OnNext(new LobbyFrameData() { ID = actorId, LobbyPlayer = lobbyPlayer, StampID = stampId, Exp = exp });
		}

		public IObservable<LobbyFrameData> OnStreamUpdate()
		{
			return _StreamUpdate;
		}
	}
}
