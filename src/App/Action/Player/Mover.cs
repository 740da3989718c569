/*
 * Moves a player on a grid floor by setting the Rigidbody velocity each FixedUpdate, only between
 * IPlay and IStop. Swipes, inverted while the skull flag is set, and IChanger values store a
 * pending key. Each step decides whether that key becomes the direction: at once when nearly
 * stopped or when reversing, and for a perpendicular turn only when floor.IsValid accepts the
 * neighbouring cell and the player is near the centre of the cell. The result goes to the
 * Rigidbody, Provider.Rotation, PhotonTransformView and the IMover.OnSpeed stream.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using UniRx.Triggers;
using UnityGame.App.Action.Object;
using UnityGame.Utility;
using UnityGame.Touch;

namespace UnityGame.App.Action.Player
{
	/// <summary>
	/// 移動アクション
	/// </summary>
	public class Mover : NetworkAction, IMover
	{
		/// <summary>
		/// Holds the normalized move direction sent to IMover.OnSpeed subscribers such as Effector;
		/// it is zero while stopped.
		/// </summary>
		private ReactiveProperty<Vector3> _StreamSpeed = new ReactiveProperty<Vector3>();

		/// <summary>
		/// ネットワークに依存せず処理を無効化
		/// </summary>
		protected override bool _IsClientDisable => true;

		/// <summary>
		/// 初期化
		/// </summary>
		private void Start()
		{
			// プレイ中かどうか
			var isPlaying = false;

			// 移動方向
			var dir = Vector3.zero;

			// 入力
			var key = Vector3.zero;

			// リジットボディへの参照
			var rigid = GetComponent<Rigidbody>();

			// どくろで反転するかどうか
			var isSkull = false;

			// Kept in a local so the swipe handlers read the current skull state when they fire.
			GetComponent<Ability>()
				?.IsSkull
				.Subscribe(x => { isSkull = x; });

			// プレイヤーパラメータへの参照
			var ability = GetComponent<Ability>();

			// キー入力判定による速度変更(1回限り)
			var speed = 0.0f;

			// キー入力中のみの制御をするアクションへの参照
			var setDirection = new UnityAction<UnityAction>((cb) =>
			{
				// A zero key leaves direction and speed unchanged; otherwise the key is used up
				// and cb runs after dir is set.
				if (key.sqrMagnitude > 0.0f)
				{
					dir = key;
					key = Vector3.zero;

					cb?.Invoke();
				}
			});

			// フロアへの参照
			var floor = GameObject.FindWithTag("Stage").GetComponent<Stage>().Floor;

			// プロバイダへの参照
			var provider = GetComponent<Provider>();

			// PhotonTransformViewへの参照
			var ptv = GetComponent<PhotonTransformView>();

			// 更新
			this.FixedUpdateAsObservable()
				.Where(_ => isPlaying)
				.Subscribe(_ =>
				{
					// 上下左右の位置
					// ジャストの位置に4隅が来たら入力アクションを反映、通路に進行方向が進んでいたら進行方向の入力アクションを無効化するため
					float px = rigid.position.x - (int) rigid.position.x;
					// Fractional parts of the position, for example x = 4.6 gives px = 0.6, used
					// for the near-centre turn test.
					float pz = rigid.position.z - (int) rigid.position.z;

					// スキルで速度変更
					if (key.sqrMagnitude > 0.0f && dir == key)
					{
						// Speed is reloaded from ability.MoveSpeed every step while moving, so a
						// change in MoveSpeed applies on the next FixedUpdate.
						speed = ability.MoveSpeed;
					}
					else if (dir.sqrMagnitude > 0.0f)
					{
						speed = ability.MoveSpeed;
					}

					// 止まっていたらキー入力を即時反映して移動開始
					if (Mathf.Abs(rigid.velocity.x) < 1e-1f)
					{
						// When both velocity components are under 0.1 the player counts as
						// stopped, and any pending key starts movement at once.
						if (Mathf.Abs(rigid.velocity.z) < 1e-1f)
						{
							setDirection(() => { speed = ability.MoveSpeed; });
						}
					}

					// 現在の進行方向にキー入力とは逆方向が入力された場合、キー入力前に瞬時に進行方向切り替え
					// 進行方向が進入不能の通路上にキー入力された場合、進行方向とキー入力前が一致していなければ、キー入力の開始位置が内側の通路それれかの寄り判定を実施し方向転換
					if (Mathf.Abs(dir.x) > Mathf.Epsilon)
					{
						// A negative product means the opposite direction, for example dir.x = 1
						// and key.x = -1, so it is applied at once wherever the player is.
						if (dir.x * key.x < 0.0f)
						{
							setDirection(null);
						}
						else if (Mathf.Abs(key.z) > Mathf.Epsilon)
						{
							// A perpendicular turn is taken only into a cell beside the current
							// one that floor.IsValid accepts; otherwise the key stays pending and
							// is checked again next step.
							if (floor.IsValid(Mathf.FloorToInt(rigid.position.x), Mathf.FloorToInt(rigid.position.z) + (key.z > 0.0f ? 1 : -1)))
							{
								// Allows the turn only when px is in [0.25, 0.75], for example x =
								// 4.6. At x = 4.9 it waits.
								if (Mathf.Abs(px - 0.5f) <= 0.25f)
								{
									setDirection(null);
								}
							}
						}
					}
					else if (Mathf.Abs(dir.z) > Mathf.Epsilon)
					{
						if (dir.z * key.z < 0.0f)
						{
							setDirection(null);
						}
						else if (Mathf.Abs(key.x) > Mathf.Epsilon)
						{
							if (floor.IsValid(Mathf.FloorToInt(rigid.position.x) + (key.x > 0.0f ? 1 : -1), Mathf.FloorToInt(rigid.position.z)))
							{
								if (Mathf.Abs(pz - 0.5f) <= 0.25f)
								{
									setDirection(null);
								}
							}
						}
					}

					// Velocity is set from dir before dir is normalized.
					rigid.velocity = dir * speed;

					dir.Normalize();

					// プロバイダに影響
					if (dir.sqrMagnitude > 0.0f)
					{
						// The yaw comes from Atan2(x, z): (1,0,0) gives 90 degrees and (0,0,-1)
						// gives 180.
						provider.Rotation = Quaternion.Euler(0.0f, Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg, 0.0f);
					}

					// Passes the velocity to PhotonTransformView for network synchronization.
					ptv.SetSynchronizedValues(rigid.velocity, 0.0f);

					_StreamSpeed.Value = dir;
				});

			// 上
			GetComponent<IObservableSwipeUp>()
				?.OnSwipeUp()
				.Where(_ => isPlaying)
				.Subscribe(_ => key = new Vector3(0.0f, 0.0f, 1.0f) * (isSkull ? -1 : 1));

			// 下
			GetComponent<IObservableSwipeDown>()
				?.OnSwipeDown()
				.Where(_ => isPlaying)
				.Subscribe(_ => key = new Vector3(0.0f, 0.0f, -1.0f) * (isSkull ? -1 : 1));

			// 右
			GetComponent<IObservableSwipeRight>()
				?.OnSwipeRight()
				.Where(_ => isPlaying)
				.Subscribe(_ => key = new Vector3(1.0f, 0.0f, 0.0f) * (isSkull ? -1 : 1));

			// 左
			GetComponent<IObservableSwipeLeft>()
				?.OnSwipeLeft()
				.Where(_ => isPlaying)
				.Subscribe(_ => key = new Vector3(-1.0f, 0.0f, 0.0f) * (isSkull ? -1 : 1));

			// These values go straight into key, without the isPlaying check or the skull
			// inversion.
			GetComponent<IChanger>()
				.OnChanger()
				.Subscribe(x => { key = x; });

			// Clears the direction, the pending key and the speed, so the next step gives zero
			// velocity.
			var stopWall = new UnityAction(() =>
			{
				dir = key = Vector3.zero;
				speed = 0.0f;
			});

			// プレイ開始/停止のイベントのバインド
			GetComponent<IPlay>()
				.OnPlay()
				.Subscribe(_ => { isPlaying = true; })
				.AddTo(this);

			// The FixedUpdate loop no longer runs once isPlaying is false, so velocity and the
			// speed stream are zeroed here.
			GetComponent<IStop>()
				.OnStop()
				.Subscribe(_ =>
				{
					isPlaying = false;

					stopWall();

					// 止まったら速度も反映させとく
					rigid.velocity = Vector3.zero;
					_StreamSpeed.Value = Vector3.zero;
				})
				.AddTo(this);

			// A collision counts as a wall only if none of its contacts has normal.y > 0.5, so
			// contact with the floor never stops movement.
			this.OnCollisionEnterAsObservable()
				.Merge(this.OnCollisionStayAsObservable())
				.Where(x => !x.contacts.Any(xx => xx.normal.y > 0.5f))
				.Subscribe(_ => { stopWall(); });
		}

		/// <summary>
		/// 移動速度のイベント登録
		/// </summary>
		IObservable<Vector3> IMover.OnSpeed() => _StreamSpeed;
	}
}
