/*
 * Shows one lobby slot: the player whose owner ID maps to this slot's index has their avatar moved
 * here and their nickname, rank title and stamp shown. Room and connection events recompute
 * whether the slot is still waiting for a player and publish that as the loading flag exposed
 * through ILoading.
 */
using System;
using System.Linq;
using PhotonRx;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGame.App.Network;
using UnityGame.Core;
using UnityGame.Utility;

/// <summary>
/// ロビー画面のユーザーフレーム.
/// </summary>
namespace UnityGame.App.Presenter
{
	public class LobbyFrameData
	{
		public int ID { get; set; }
		public LobbyPlayer LobbyPlayer { get; set; }
		public int StampID { get; set; }
		public int Exp { get; set; }
	}

	public class LobbyFrame : MonoBehaviour, ILoading
	{
		[SerializeField]
		private Data.DataStamp _DataStamp;

		[SerializeField]
		private int _Index;

		[SerializeField]
		private Transform _Position;

		[SerializeField]
		private Text _TextName;

		[SerializeField]
		private GameObject _StampRoot;

		[SerializeField]
		private Image _ImageStamp;

		private ReactiveProperty<bool> _StreamLoading = new ReactiveProperty<bool>();

		private void Start()
		{
			var lobbyController = GameObject.FindWithTag("Lobby/Root").GetComponent<Scene.Lobby>();

			int stampId = -1;
			var tor = GetComponentInChildren<TitleofRank>();
			var imageTor = tor.GetComponent<Image>();
			lobbyController.OnStreamUpdate().Subscribe(x =>
			{
				// OwnerID() minus 1 gives the slot; updates whose slot is negative or differs from
				// this frame's index are ignored.
				var slotIndex = x.ID.OwnerID() - 1;
				if (slotIndex < 0 || slotIndex != _Index)
				{
					return;
				}
				var lobbyPlayer = x.LobbyPlayer;
				if (lobbyPlayer)
				{
					lobbyPlayer.transform.position = _Position.position;
					lobbyPlayer.transform.SetPositionZ(0);
				}
				// The nickname comes from the player list sorted by ID, taken at the slot index.
				_TextName.text = PhotonNetwork.playerList.OrderBy(y => y.ID).ToList()[slotIndex].NickName;

				// The stamp is rebuilt only when its ID changes; an ID with no stamp data hides
				// the stamp.
				if (stampId != x.StampID)
				{
					stampId = x.StampID;
					var stampData = _DataStamp.StampData.Where(xx => xx.No == stampId).FirstOrDefault();
					if (stampData != null)
					{
						var stamp = Resources.Load<GameObject>(string.Format("Stamp/{0}", stampData.No)).GetComponent<PrefabAvatar>();
						_StampRoot.SetActive(true);
						foreach (Transform tran in _ImageStamp.transform)
						{
							Destroy(tran.gameObject);
						}
						_ImageStamp.sprite = stamp.Data;
						// The stamp pops in from 1% scale to 110% over 0.2 s, settles at 100% over
						// 0.05 s, and only then spawns its effect prefab if it has one.
						_StampRoot.transform.localScale = Vector3.one * 0.01f;
						LeanTween.scale(_StampRoot, Vector3.one * 1.1f, 0.2f).setOnComplete(_ =>
						{
							LeanTween.scale(_StampRoot, Vector3.one * 1.0f, 0.05f).setOnComplete(() =>
							{
								if (stamp.Prefab)
								{
									Instantiate(stamp.Prefab, _ImageStamp.transform);
								}
							});
						});
					}
					else
					{
						_StampRoot.SetActive(false);
					}
				}

				imageTor.enabled = true;
				tor.Refresh(x.Exp, -1);
			});

			_StampRoot.SetActive(false);

			UnityAction update = () =>
			{
				// The slot is loading when the room holds fewer players than its one-based
				// position; with no room the comparison is false.
				var loading = PhotonNetwork.room?.PlayerCount < (_Index + 1);
				if (loading)
				{
					_TextName.text = string.Empty;
					_StampRoot.SetActive(false);
					stampId = -1;
					imageTor.enabled = false;
				}
				_StreamLoading.Value = loading;
			};
			this.OnJoinedRoomAsObservable().Subscribe(_ => { update(); });
			this.OnDisconnectedFromPhotonAsObservable().Subscribe(_ => { update(); });
			this.OnPhotonPlayerConnectedAsObservable().Subscribe(_ => { update(); });
			this.OnPhotonPlayerDisconnectedAsObservable().Subscribe(_ => { update(); });

			// Starts as loading with the rank title hidden until the first update arrives.
			_StreamLoading.Value = true;
			imageTor.enabled = false;
		}

		IObservable<bool> ILoading.OnStreamLoading()
		{
			return _StreamLoading;
		}
	}
}
