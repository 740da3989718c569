using System;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityGame.App.Action.Collision;

namespace UnityGame.App.Action
{
	/// <summary>
	/// 耐久値: vitality of a block or player. Hits are applied by the object's owner (a hit
	/// found on another client is sent to it), through the DamagePass hook when one is set; the
	/// owner sends each new value to every client, and where it runs out OnDestroy fires once.
	/// </summary>
	public class Vitality : NetworkAction, IVitality, ICollisionReceiver
	{
		// 最大耐久値
		[SerializeField]
		private int _VitalityMax = 1;

		// ゲージ(無くても良い)
		[SerializeField]
		private Presenter.PlayerInfo _PlayerInfo = null;

		private enum EventId
		{
			Hit,	// a hit for the owner to apply (HitParam as object[])
			Value,	// the new vitality and its maximum, for every client
		}

		private int _Vitality;
		private int _Max;
		private bool _IsDestroyed;
		private DamagePassData _DamagePass = new DamagePassData();
		private Subject<VitalityParam> _StreamDestroy = new Subject<VitalityParam>();

		protected override void Awake()
		{
			base.Awake();

			_Vitality = _Max = _VitalityMax;

			ReceiveRPCAsObservable()
				.Where(x => (EventId)x[0] == EventId.Hit)
				.Where(_ => IsMine)
				.Subscribe(x => Damage((HitParam)(object[])x[1]));

			ReceiveRPCAsObservable()
				.Where(x => (EventId)x[0] == EventId.Value)
				.Subscribe(x => SetValue((int)x[1], (int)x[2]));
		}

		/// <summary>
		/// The hook gets the vitality now, the hit and the action that applies it; it may apply
		/// later or never.
		/// </summary>
		private void Damage(HitParam hit)
		{
			if (_Vitality <= 0) return;

			UnityAction apply = () =>
			{
				// A hit applied late may find the vitality already gone.
				if (_Vitality <= 0) return;
				RPC(PhotonTargets.All, EventId.Value, _Vitality - hit.Damage, _Max);
			};

			if (_DamagePass.DamagePass != null)
			{
				_DamagePass.DamagePass(_Vitality, hit, apply);
			}
			else
			{
				apply();
			}
		}

		private void SetValue(int value, int max)
		{
			_Vitality = value;
			_Max = max;

			if (_PlayerInfo)
			{
				_PlayerInfo.SetValue((float)_Vitality / _Max);
			}

			if (_Vitality <= 0 && !_IsDestroyed)
			{
				_IsDestroyed = true;
				_StreamDestroy.OnNext(new VitalityParam() { Pos = transform.position });
			}
		}

		void ICollisionReceiver.OnHit(HitParam param)
		{
			if (_Vitality <= 0) return;

			if (IsMine)
			{
				Damage(param);
			}
			else
			{
				RPC(PhotonTargets.Others, EventId.Hit, (object[])param);
			}
		}

		DamagePassData IVitality.DamagePass() => _DamagePass;

		IObservable<VitalityParam> IVitality.OnDestroy() => _StreamDestroy;

		/// <summary>
		/// Raises the vitality by add but not past max (a vitality already above max stays); the
		/// gauge's full mark grows with it.
		/// </summary>
		void IVitality.Add(int add, int max)
		{
			if (_Vitality <= 0) return;

			var value = Mathf.Max(_Vitality, Mathf.Min(_Vitality + add, max));
			RPC(PhotonTargets.All, EventId.Value, value, Mathf.Max(_Max, value));
		}
	}
}
