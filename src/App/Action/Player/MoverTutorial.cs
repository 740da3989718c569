/*
 * Tutorial version of the grid movement. It uses a fixed speed taken from the MoveUp entry's Init
 * in _DataAbility, with no network sync and no skull inversion. The parent Tutorial's OnMove
 * events enable each swipe direction one at a time, and Stop revokes them all and halts the
 * player. FixedUpdate runs only while at least one direction is enabled. A perpendicular turn is
 * allowed on even integer coordinates instead of floor cells.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using UniRx.Triggers;
using UnityGame.Utility;
using UnityGame.Touch;
using UnityGame.Data;
using UnityGame.App.Scene;

namespace UnityGame.App.Action.Player
{
	/// <summary>
	/// 移動アクション
	/// </summary>
	public class MoverTutorial : ActionBase, IMover
	{
		/// <summary>
		/// パラメータデータ
		/// </summary>
		[SerializeField]
		private DataAbility _DataAbility;

		/// <summary>
		/// Normalized move direction published through IMover.OnSpeed; stopWall sets it to zero.
		/// </summary>
		private ReactiveProperty<Vector3> _StreamSpeed = new ReactiveProperty<Vector3>();

		/// <summary>
		/// 初期化
		/// </summary>
		private void Start()
		{
			// 入力
			var key = Vector3.zero;

			// リジットボディへの参照
			var rigid = GetComponent<Rigidbody>();

			// 移動方向
			var dir = Vector3.zero;

			// 入力を受け付けるか
			var isMove = new bool[4];

			// キー入力判定による速度変更(1回限り)
			var speedDefault = _DataAbility.AbilityPowerup.FirstOrDefault(x => x.Type == ItemType.MoveUp).Init;

			// キー入力中のみの制御をするアクションへの参照
			var setDirection = new UnityAction<UnityAction>((cb) =>
			{
				// A zero key changes nothing; otherwise it becomes dir, is cleared, and then cb
				// runs.
				if (key.sqrMagnitude > 0.0f)
				{
					dir = key;
					key = Vector3.zero;

					cb?.Invoke();
				}
			});

			// Stays zero until a direction is first applied.
			var speed = 0.0f;

			// プロバイダへの参照
			var provider = GetComponent<Provider>();

			// 更新
			this.FixedUpdateAsObservable()
				.Where(_ => isMove.Any(x => x))
				.Subscribe(_ =>
				{
					// 上下左右の位置
					// ジャストの位置に4隅が来たら入力アクションを反映、通路に進行方向が進んでいたら進行方向の入力アクションを無効化するため
					float px = rigid.position.x - (int) rigid.position.x;
					// Fractional position used for the centre test; for example z = 2.3 gives pz =
					// 0.3.
					float pz = rigid.position.z - (int) rigid.position.z;

					// スキルで速度変更
					if (key.sqrMagnitude > 0.0f && dir == key)
					{
						// Either branch keeps speed at speedDefault while a direction is set.
						speed = speedDefault;
					}
					else if (dir.sqrMagnitude > 0.0f)
					{
						speed = speedDefault;
					}

					// 止まっていたらキー入力を即時反映して移動開始
					if (Mathf.Abs(rigid.velocity.x) < 1e-1f)
					{
						if (Mathf.Abs(rigid.velocity.z) < 1e-1f)
						{
							// When stopped, with both velocity components under 0.1, a pending key
							// starts movement at once.
							setDirection(() => { speed = speedDefault; });
						}
					}

					// 現在の進行方向にキー入力とは逆方向が入力された場合、キー入力前に瞬時に進行方向切り替え
					// 進行方向が進入不能の通路上にキー入力された場合、進行方向とキー入力前が一致していなければ、キー入力の開始位置が内側の通路それれかの寄り判定を実施し方向転換
					if (Mathf.Abs(dir.x) > Mathf.Epsilon)
					{
						// A reversal, shown by a negative product, is applied at once.
						if (dir.x * key.x < 0.0f)
						{
							setDirection(null);
						}
						else if (Mathf.Abs(key.z) > Mathf.Epsilon)
						{
							// A turn is allowed only on even truncated coordinates: x = 4.4 gives
							// 4 and can turn near the centre, while x = 5.4 waits.
							if ((int) rigid.position.x % 2 == 0)
							{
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
							if ((int) rigid.position.z % 2 == 0)
							{
								if (Mathf.Abs(pz - 0.5f) <= 0.25f)
								{
									setDirection(null);
								}
							}
						}
					}

					// Velocity is set before dir is normalized.
					rigid.velocity = dir * speed;

					dir.Normalize();

					// プロバイダに影響
					if (dir.sqrMagnitude > 0.0f)
					{
						// The facing yaw comes from Atan2(x, z), so (0,0,1) gives 0 degrees.
						provider.Rotation = Quaternion.Euler(0.0f, Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg, 0.0f);
					}

					// Subscribers such as Effector's glide effects react to this value.
					_StreamSpeed.Value = dir;
				});

			// 上
			GetComponent<IObservableSwipeUp>()
				?.OnSwipeUp()
				.Where(_ => isMove[(int)TutorialMove.Up])
				.Subscribe(_ => key = new Vector3(0.0f, 0.0f, 1.0f));

			// 下
			GetComponent<IObservableSwipeDown>()
				?.OnSwipeDown()
				.Where(_ => isMove[(int)TutorialMove.Down])
				.Subscribe(_ => key = new Vector3(0.0f, 0.0f, -1.0f));

			// 右
			GetComponent<IObservableSwipeRight>()
				?.OnSwipeRight()
				.Where(_ => isMove[(int)TutorialMove.Right])
				.Subscribe(_ => key = new Vector3(1.0f, 0.0f, 0.0f));

			// 左
			GetComponent<IObservableSwipeLeft>()
				?.OnSwipeLeft()
				.Where(_ => isMove[(int)TutorialMove.Left])
				.Subscribe(_ => key = new Vector3(-1.0f, 0.0f, 0.0f));

			// Velocity and the stream are zeroed here because the loop stops running once every
			// isMove entry is false.
			var stopWall = new UnityAction(() =>
			{
				dir = key = Vector3.zero;
				speed = 0.0f;

				_StreamSpeed.Value = dir;

				// 止まったら速度も反映させとく
				rigid.velocity = dir;
			});

			// Needs a Tutorial component on this object or a parent.
			var ObservableMove = GetComponentInParent<Tutorial>().OnMove();
			ObservableMove
				.Where(x => (x == TutorialMove.Stop))
				.Subscribe(_ =>
				{
					// A fresh array makes every entry false, which turns off both swipes and the
					// FixedUpdate loop.
					isMove = new bool[isMove.Length];
					stopWall();
				});

			// Each non-Stop value is used as an index, so it must fall in 0 to 3; enabled
			// directions add up until a Stop event.
			ObservableMove
				.Where(x => (x != TutorialMove.Stop))
				.Subscribe(x => { isMove[(int) x] = true; });

			// Only contacts with no upward normal (normal.y > 0.5 excluded) count as walls and
			// halt the player.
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
