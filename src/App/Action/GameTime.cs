using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityGame.Utility;

namespace UnityGame.App.Action
{
	/// <summary>
	/// 試合時間: the match's end time, Standby's start time plus the match length. It is given once,
	/// when the match starts, also to a listener that comes later (SuddenDeath closes the arena before it).
	/// </summary>
	public class GameTime : MonoBehaviour, IObservableEx<float>
	{
		// 試合時間(秒)
		[SerializeField]
		private float _GameSec = 0f;

		// -1 until the start time is known
		private ReactiveProperty<float> _StreamEndTime = new ReactiveProperty<float>(-1.0f);

		private void Start()
		{
			// Given once the start time is reached, so sudden death starts after the countdown.
			var update = this.UpdateAsObservable();
			GameObject.FindWithTag("Standby").GetComponent<IObservableEx<float>>().OnStream()
				.Where(x => x >= 0)
				.First()
				.Subscribe(start => update.Where(_ => PhotonUtility.Time >= start).First()
					.Subscribe(_ => _StreamEndTime.Value = start + _GameSec).AddTo(this))
				.AddTo(this);
		}

		IObservable<float> IObservableEx<float>.OnStream()
		{
			return _StreamEndTime.Where(x => x >= 0);
		}
	}
}
