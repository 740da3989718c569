/*
 * Shows a player's visual effects: star and skull effects, direction-based glide effects and hit
 * effects. On the owning client, changes to Ability's IsStar and IsSkull are sent by RPC to all
 * clients. Every client then removes the current effect of that kind, resets sprite colours and
 * the avatar, and instantiates a new effect when the flag is true. Glide effects exist only on the
 * owner: each is instantiated once as a hidden child, and at most one is shown for each direction
 * published by IMover.OnSpeed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityGame.Utility;
using UnityGame.App.Action.Collision;
using UnityGame.App.Manager;

namespace UnityGame.App.Action.Player
{
	/// <summary>
	/// 視覚効果アクション
	/// </summary>
	public class Effector : NetworkAction, ICollisionReceiver
	{
		/// <summary>
		/// イベントタイプの定義
		/// </summary>
		enum EventType
		{
			/// <summary>
			/// 星
			/// </summary>
			Star = 0,
			/// <summary>
			/// どくろ
			/// </summary>
			Skull = 1,
		}

		/// <summary>
		/// しきい値
		/// </summary>
		private const float Threshold = 1e-1f;

		/// <summary>
		/// [EDITOR] 星エフェクト
		/// </summary>
		[SerializeField] private GameObject _EffectStar;

		/// <summary>
		/// [EDITOR] どくろエフェクト
		/// </summary>
		[SerializeField] private GameObject _EffectSkull;

		/// <summary>
		/// [EDITOR] グライドエフェクト
		/// </summary>
		[SerializeField] private List<GameObject> _EffectGlide;

		/// <summary>
		/// 初期化
		/// </summary>
		private void Start()
		{
			// 能力への参照
			var ability = GetComponent<Ability>();

			// Used inside the RPC and death subscriptions below, so this component must exist on
			// the same object.
			var provider = GetComponent<Provider>();

			{
				// エフェクトを管理
				GameObject star = null;

				// エフェクトの生成
				ReceiveRPCAsObservable()
					.Where(x => (EventType) x[0] == EventType.Star)
					.Select(x => (bool) x[1])
					.Subscribe(x =>
					{
						// エフェクトの削除
						if (star != null)
						{
							// Removing the old instance before any new one is made keeps at most
							// one star per player, so a repeated true replaces the effect instead
							// of stacking it.
							Destroy(star);
							star = null;

							// レンダラーの色をリセット
							GetComponentsInChildren<SpriteRenderer>().ToList().ForEach(y =>
								{
									y.color = Color.white;
								}
							);

							// 3Dモデルをアクティブに
							provider.Avatar.SetActiveEffect(true);
						}

						// A false flag ends here after the cleanup above, which is how the effect
						// is switched off.
						if (x)
						{
							// Parented to this transform so the effect follows the player.
							star = Instantiate(_EffectStar, transform);

							// 3Dモデルを非アクティブに
							provider.Avatar.SetActiveEffect(false);
						}
					});
			}

			{
				// エフェクトを管理
				GameObject skull = null;

				// エフェクトの生成
				ReceiveRPCAsObservable()
					.Where(x => (EventType) x[0] == EventType.Skull)
					.Select(x => (bool) x[1])
					.Subscribe(x =>
					{
						// エフェクトの削除
						if (skull != null)
						{
							// Same replace-then-create order as the star, so there is at most one
							// skull instance.
							Destroy(skull);
							skull = null;

							// レンダラーの色をリセット
							GetComponentsInChildren<SpriteRenderer>().ToList().ForEach(y =>
								{
									y.color = Color.white;
								}
							);

							// 3Dモデルをアクティブに
							provider.Avatar.SetActiveEffect(true);
						}

						// On false only the cleanup above has run, so the skull is off.
						if (x)
						{
							// Parented to the player so the effect moves with it.
							skull = Instantiate(_EffectSkull, transform);

							// レンダラーの色を上書き
							GetComponentsInChildren<SpriteRenderer>().ToList().ForEach(y => y.color = new Color(0.5f, 0.0f, 1.0f, 1.0f));

							// 3Dモデルを非アクティブに
							provider.Avatar.SetActiveEffect(false);
						}
					});
			}

			// 能力の状態でOn/Offが切り替わるイベントのバインド
			ability?.IsStar
				.Where(_ => IsMine)
				.Subscribe(x => { RPC(PhotonTargets.All, EventType.Star, x); });

			// The IsMine filter means only the owner broadcasts, and every client, including the
			// owner, reacts through the RPC subscription above.
			ability?.IsSkull
				.Where(_ => IsMine)
				.Subscribe(x => { RPC(PhotonTargets.All, EventType.Skull, x); });

			// Glide effects are local to the owning client and are never sent over the network.
			if (IsMine)
			{
				var eftGlide = new List<GameObject>();

				var oldDir = Vector3.zero;

				// The list order sets the mapping +z, -z, +x, -x to indexes 0 to 3, so
				// _EffectGlide needs at least four entries.
				_EffectGlide.ForEach(x => { eftGlide.Add(Instantiate(x, transform)); });
				eftGlide.ForEach(x => { x?.SetActive(false); });

				GetComponent<IMover>().OnSpeed()
					.Subscribe(dir =>
					{
						// Only a change of direction toggles the effects.
						if (oldDir == dir)
						{
							return;
						}

						oldDir = dir;

						// Hide every glide effect first, so a zero direction such as (0,0,0)
						// leaves all of them hidden.
						eftGlide.ForEach(x => { x?.SetActive(false); });

						// z is tested before x with a 0.1 margin. For example, (0,0,1) shows index
						// 0 and (-1,0,0) shows index 3.
						if (dir.z > Threshold)
						{
							eftGlide[0]?.SetActive(true);
						}
						else if (dir.z < -Threshold)
						{
							eftGlide[1]?.SetActive(true);
						}
						else if (dir.x > Threshold)
						{
							eftGlide[2]?.SetActive(true);
						}
						else if (dir.x < -Threshold)
						{
							eftGlide[3]?.SetActive(true);
						}
					});
			}

			// On death the avatar effect is turned off whatever star or skull state is active.
			provider.StreamDead
				.Subscribe(_ => { provider.Avatar.SetActiveEffect(false); });
		}

		// エフェクト発生通知
		void ICollisionReceiver.OnHit(HitParam param)
		{
			// Hits whose ID is zero or negative produce no effect.
			if (param.ID <= 0)
			{
				return;
			}

			// The point 0.3 units behind the attacker along its own facing. The angle passed below
			// is its yaw plus 270 degrees, in radians; a yaw of 90 gives 360 degrees, which is 2π.
			var pos = param.Attacker.position + param.Attacker.rotation * new Vector3(0.0f, 0.0f, -0.3f);

			// マネージャから生成
			EffectManager.Instance.Activate(EffectType.PlayerHit, pos, Mathf.Deg2Rad * (param.Attacker.rotation.eulerAngles.y + 270.0f), param.ID, OwnerID);
		}
	}
}
