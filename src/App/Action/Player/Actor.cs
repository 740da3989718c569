/*
 * Drives a networked player object. It loads the avatar from an RPC that the owner broadcasts with
 * its player id and part ids, then plays a kill or fall death when the Judge reports a loss or a
 * peer's RPC arrives. It filters incoming damage through a DamagePass callback, spawns kill or
 * fall effects when the vitality is destroyed, and syncs rotation over the view stream. IPlay and
 * IStop let outside code start the player after the countdown and know when it stops.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using UniRx.Triggers;
using UnityGame.App.Action.Collision;
using UnityGame.App.Network;
using UnityGame.App.Manager;
using UnityGame.App.Presenter;
using UnityGame.Core;
using UnityGame.Data;

namespace UnityGame.App.Action.Player {
	public class Actor : NetworkAction, IPlay, IStop {
		/// <summary>
		/// Length of the death fade, shared with the Avatar presenter.
		/// </summary>
		private const float DeadAnimSec = 0.3f;

		[SerializeField]
		private DataAvatar _DataAvatar;

		[SerializeField]
		private Transform _AvatarRoot;

		[SerializeField]
		private Transform _Coll;

		/// <summary>
		/// Created lazily by IStop.OnStop; until then the OnNext calls in Start do nothing.
		/// </summary>
		private Subject<Unit> _StreamStop = null;

		private enum EventId {
			Avatar,
			DeadKill,
			DeadFall
		}

		protected override void Awake ()
		{
			base.Awake();

			// Defaults to 1 and is replaced by the player id carried in the Avatar RPC before load
			// runs.
			var id = 1;
			var avatar = new UnityGame.App.Presenter.Avatar(_DataAvatar, _AvatarRoot, DeadAnimSec);
			var avatarData = new AvatarData();
			var provider = GetComponent<Provider>();
			UnityAction load = () => {
				avatar.Load(avatarData)
					.Where(x => x == AvatarParts.Character)
					.Subscribe(_ => {
						// Animators are rebound one frame after the character part loads.
						Observable.ReturnUnit()
							.DelayFrame(1)
							.Subscribe(__ => {
								GetComponentsInChildren<UnityEngine.Animator>().ToList().ForEach(y => {
									y.Rebind();
								});
							});
					});
				// Tag and layer become "Player" plus the id, for example Player2 for id 2.
				gameObject.tag = string.Format("Player{0}", id);
				gameObject.SetLayer(LayerMask.NameToLayer(string.Format("Player{0}", id)));
				provider.ID = id;
			};
			provider.Avatar = avatar;
			// Subscribed in Awake so the handler exists before this object's Start sends the
			// Avatar RPC.
			ReceiveRPCAsObservable()
				.Where(x => (EventId)x[0] == EventId.Avatar)
				.Subscribe(x => {
					id = (int)x[1];
					avatarData.Ids[(int)AvatarParts.Character] = (int)x[2];
					avatarData.Ids[(int)AvatarParts.Weapon] = (int)x[3];
					avatarData.Ids[(int)AvatarParts.OptionFace] = (int)x[4];
					avatarData.Ids[(int)AvatarParts.OptionBody] = (int)x[5];
					load();
				});
			this.OnDestroyAsObservable()
				.Subscribe(_ => {
					avatar.Destroy();
				});
		}

		private void Start ()
		{
			var judge = GameObject.FindGameObjectWithTag("Judge").GetComponent<Judge>();
			var isFall = false;
			var provider = GetComponent<Provider>();
			// Picks the kill or fall animation from isFall. Only the owner, where isMine is true,
			// destroys the object, one second after the tween ends.
			UnityAction<bool> deadAnim = isMine => {
				if (!isFall) {
					LeanTween.alpha(gameObject, 0.0f, DeadAnimSec)
						.setOnComplete(() => {
							if (isMine) {
								DelayAction(1.0f, Destroy);
							}
						});
					SoundManager.Instance?.PlaySe(SoundManager.Se.Kill);
				}
				else {
					LeanTween.moveLocalY(gameObject, -0.5f, 0.2f);
					LeanTween.scale(gameObject, Vector3.one * 0.01f, 0.2f)
						.setOnComplete(() => {
							if (isMine) {
								DelayAction(1.0f, Destroy);
							}
						});
					if (isMine) {
						var pos = transform.position;
						// Snaps to a tile centre by truncating toward zero: 3.7 becomes 3.5, and
						// -1.2 becomes -0.5.
						pos.x = (int)pos.x + 0.5f;
						pos.z = (int)pos.z + 0.5f;
						LeanTween.move(gameObject, pos, 0.5f);
					}
				}
				DelayAction(isFall ? 0.5f : 0.2f, () => {
					provider.Avatar?.PlaySe();
				});
				provider.StreamDead.OnNext(Unit.Default);
			};

			// 敗北した場合.
			judge.StreamEvent
				.Where(_ => IsMine)
				.Where(x => x == Judge.Event.Lose)
				.Subscribe(_ => {
					// Peers are told which death to play, using the isFall value recorded when the
					// lethal hit was requested.
					RPC(PhotonTargets.Others, isFall ? EventId.DeadFall : EventId.DeadKill);
					_Coll.gameObject.SetActive(false);
					deadAnim(true);
					_StreamStop?.OnNext(Unit.Default);
				})
				.AddTo(this);

			// 勝利を通知された場合.
			judge.StreamEvent
				.Where(_ => IsMine)
				.Where(x => x == Judge.Event.Win)
				.Subscribe(_ => {
					_StreamStop?.OnNext(Unit.Default);
				})
				.AddTo(this);

			ReceiveRPCAsObservable()
				.Where(x => (EventId)x[0] == EventId.DeadKill)
				.Subscribe(x => {
					_Coll.gameObject.SetActive(false);
					deadAnim(false);
				});
			ReceiveRPCAsObservable()
				.Where(x => (EventId)x[0] == EventId.DeadFall)
				.Subscribe(x => {
					_Coll.gameObject.SetActive(false);
					// isFall is set before deadAnim so remote copies play the fall version.
					isFall = true;
					deadAnim(false);
				});

			var isStar = false;
			// Only the owner tracks star mode, so only the owner's damage filter ignores hits.
			GetComponent<Ability>().IsStar
				.Where(_ => IsMine)
				.Subscribe(x => {
					isStar = x;
				});
			var vital = GetComponent<IVitality>();
			var atkId = ID;
			// Lethal hits go through the Judge, and cb runs only after DeadReq responds.
			// Non-lethal hits run cb only when the Judge accepts the hit's ID.
			vital.DamagePass().DamagePass = (int now, HitParam hit, UnityAction cb) => {
				if (isStar) {
					return;
				}
				if (now - hit.Damage <= 0) {
					// A lethal hit whose ID is 0 is treated as a fall; the attacker id is kept for
					// the kill effect.
					isFall = (hit.ID == 0);
					atkId = hit.ID;
					judge.DeadReq(OwnerID, hit.ID)
						.Subscribe(_ => {
							cb?.Invoke();
						});
				}
				else if (judge.IsValidID(hit.ID)) {
					cb?.Invoke();
				}
			};
			vital.OnDestroy()
				.Where(_ => IsMine)
				.Where(_ => !isFall)
				.First()
				.Subscribe(_ => {
					// The kill effect appears only on the owner and only for a non-fall death,
					// tagged with the attacker id.
					EffectManager.Instance.Activate(EffectType.Kill, transform.position, Quaternion.identity, atkId);
				})
				.AddTo(this);
			// The fall effect and sound fire 0.2 seconds after destruction.
			vital.OnDestroy()
				.Where(_ => isFall)
				.First()
				.Delay(TimeSpan.FromSeconds(0.2f))
				.Subscribe(_ => {
					EffectManager.Instance.Activate(EffectType.Fall, transform.position, Quaternion.identity);
					SoundManager.Instance.PlaySe(SoundManager.Se.Fall);
				})
				.AddTo(this);
			var saveData = SaveManager.Instance.Game;
			if (IsMine) {
				// Buffered for all clients, so players who join later still receive this avatar.
				RPC(PhotonTargets.AllBuffered, EventId.Avatar, ID, saveData.Avatar.Ids[(int)AvatarParts.Character], saveData.Avatar.Ids[(int)AvatarParts.Weapon], saveData.Avatar.Ids[(int)AvatarParts.OptionFace], saveData.Avatar.Ids[(int)AvatarParts.OptionBody]);
			}

			// 座標同期処理.
			var prov = GetComponent<Provider>();
			prov.StreamRotation
				.Subscribe(x => {
					_Coll.rotation = x;
				});
			// The owner writes the provider's rotation and other clients read it back;
			// StreamRotation then applies it to _Coll.
			SerializeViewWrite()
				.Subscribe(x => {
					x.SendNext(prov.Rotation);
				});
			SerializeViewRead()
				.Subscribe(x => {
					prov.Rotation = (Quaternion)x.ReceiveNext();
				});

			// シーン最初からこっそり見えないようにしておく.
			_AvatarRoot.gameObject.SetActive(false);
			// The avatar stays hidden until the first frame without a fade, then plays its appear
			// animation.
			this.UpdateAsObservable()
				.First(_ => !Core.Singleton<FadeManager>.Instance.IsFading)
				.Subscribe(_ => {
					_AvatarRoot.gameObject.SetActive(true);
					_AvatarRoot.GetComponent<UnityEngine.Animator>().SetTrigger("IsAppear");
				});
		}

		IObservable<bool> IPlay.OnPlay ()
		{
			// Passes through only the true values from the countdown's OnPlay.
			return GameObject.FindWithTag("Canvas/Countdown").GetComponent<IPlay>().OnPlay()
				.Where(x => x);
		}

		IObservable<Unit> IStop.OnStop ()
		{
			return _StreamStop ?? (_StreamStop = new Subject<Unit>());
		}
	}
}
