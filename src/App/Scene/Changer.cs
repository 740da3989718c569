/*
 * Scene-change button: each click, throttled to one per 0.1 seconds, plays the Decide sound and
 * asks SceneManager to change to the configured name with the single flag.
 */
using System;
using UniRx;
using UnityEngine;
using UnityGame.App.Manager;
using UnityGame.Core;
using SceneManager = UnityGame.App.Manager.SceneManager;

namespace UnityGame.App.Scene
{
	/// <summary>
	/// Changer
	/// </summary>
	public class Changer : MonoBehaviour
	{
		[SerializeField]
		private string _Name = string.Empty;
		[SerializeField]
		private bool _IsSingle;


		/// <summary>
		/// 開始
		/// </summary>
		private void Start()
		{
			gameObject.GetButton().OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1d)).Do(_ => {
				SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
			}).Subscribe(_ => SceneManager.Instance.Change(_Name, _IsSingle, null, 0.25f));
		}
	}
}
