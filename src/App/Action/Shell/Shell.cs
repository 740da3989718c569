using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityGame.App.Action.Collision;

namespace UnityGame.App.Action.Shell
{
	/// <summary>
	/// 弾: flies along Dir at a set speed for Life seconds. On the shooter's client it hits the
	/// first receivers it touches (not its own player's), then ends. The parameters go to every
	/// client so each copy flies the same way.
	/// </summary>
	public class Shell : NetworkAction
	{
		public class Param
		{
			// 進む向き
			public Vector3 Dir;
			// 撃ったプレイヤーのID
			public int ID;
			// 飛ぶ秒数
			public float Life;
			// ダメージ
			public int Damage;
		}

		// 速さ(1秒の距離)
		[SerializeField]
		private float _Speed = 5.0f;

		private Param _Param;
		private float _Time;
		private bool _IsEnd;

		protected override void Awake()
		{
			base.Awake();

			ReceiveRPCAsObservable()
				.Subscribe(x =>
				{
					_Param = new Param() { Dir = (Vector3)x[0], ID = (int)x[1], Life = (float)x[2], Damage = (int)x[3] };
				});

			// Trigger zones of the stage (falls, crushes, warps) are passed over; solid things and
			// anything on a rigidbody (players) are hit.
			this.OnTriggerEnterAsObservable()
				.Where(_ => IsMine && _Param != null && !_IsEnd)
				.Where(x => !x.isTrigger || x.attachedRigidbody)
				.Select(x => GetReceivers(x))
				.Where(x => x != null)
				.Subscribe(x =>
				{
					var hit = new HitParam(_Param.ID, _Param.Damage, transform);
					foreach (var receiver in x)
					{
						receiver.OnHit(hit);
					}
					End();
				});
		}

		public void SetParam(Param param)
		{
			RPC(PhotonTargets.All, param.Dir, param.ID, param.Life, param.Damage);
		}

		private void Update()
		{
			if (_Param == null || _IsEnd) return;

			transform.position += _Param.Dir * _Speed * Time.deltaTime;

			_Time += Time.deltaTime;
			if (_Time >= _Param.Life)
			{
				End();
			}
		}

		/// <summary>
		/// The receivers of the rigidbody's object, else of the nearest parent that has any; null
		/// for none or for the shooter's own player.
		/// </summary>
		private ICollisionReceiver[] GetReceivers(Collider coll)
		{
			var rigid = coll.attachedRigidbody;
			var target = rigid ? rigid.gameObject : (coll.GetComponentInParent<ICollisionReceiver>() as Component)?.gameObject;
			if (target == null) return null;

			// 自分には当たらない
			var provider = target.GetComponent<Provider>();
			if ((provider != null && provider.ID == _Param.ID) || target.tag == string.Format("Player{0}", _Param.ID)) return null;

			var receivers = target.GetComponents<ICollisionReceiver>();
			return receivers.Length > 0 ? receivers : null;
		}

		/// <summary>
		/// Hidden at once on every client; the owner destroys it over the network.
		/// </summary>
		private void End()
		{
			_IsEnd = true;
			gameObject.SetActive(false);
			Destroy();
		}
	}
}
