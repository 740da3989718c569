/*
 * Turns a button into an on/off toggle: each click, throttled to 0.1 s, flips the state, swaps
 * sprite and label, pushes the new value to subscribers and plays a sound. The state starts on.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Manager;
using UnityGame.Core;
using UnityGame.Utility;

namespace UnityGame.App.Presenter
{
	public class ButtonToggle : MonoBehaviour, IObservableEx<bool>
	{
		[SerializeField]
		Sprite _SpriteOn;

		[SerializeField]
		Sprite _SpriteOff;

		private UnityEngine.Events.UnityAction<bool> _Set = _ => { };
		private Subject<bool> _Stream;

		void Start()
		{
			var button = gameObject.GetButton();
			var img = gameObject.GetImage();
			var text = GetComponentInChildren<Text>();
			var isOn = true;
			button.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
			{
				_Set.Invoke(!isOn);
				// _Set has already updated isOn, so subscribers receive the new state.
				_Stream?.OnNext(isOn);
				SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
			});
			_Set = x =>
			{
				isOn = x;
				img.sprite = isOn ? _SpriteOn : _SpriteOff;
				text.text = isOn ? TextData.Get("Setting_On") : TextData.Get("Setting_Off");
			};
		}

		public void Init(bool on)
		{
			// Waits one frame so the value reaches the _Set assigned in Start rather than the
			// initial no-op.
			Observable.NextFrame().Subscribe(_ => _Set?.Invoke(on));
		}

		IObservable<bool> IObservableEx<bool>.OnStream() => _Stream ?? (_Stream = new Subject<bool>());
	}
}
