/*
 * Labels a button with the free-coin amount and enables it only while the ad stream reports true;
 * each completed rewarded video adds that amount to the saved coins.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGame.Ad;
using UnityGame.App.Manager;
using UnityGame.Core;
using UnityGame.Data;
using UnityGame.Utility;

namespace UnityGame.App
{
	/// <summary>
	/// 動画見て無料コイン.
	/// </summary>
	public class FreeCoin : MonoBehaviour
	{
		[SerializeField]
		private DataSystem _DataSystem;

		private void Start()
		{
			var value = TextData.Get("Skin3");
			value = value.Replace("{n}", string.Format("{0}", _DataSystem.FreeCoinAmount));
			GetComponentInChildren<Text>().text = value;

			var button = gameObject.GetButton();
			AdVideo.StreamLoad.Subscribe(x =>
			{
				button.interactable = x;
			}).AddTo(this);
			// Clicks within 0.1 s of an accepted one are dropped, so a double tap opens one ad.
			button.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.10f)).Subscribe(_ =>
			{
				AdVideo.Show(new UnityAction(() =>
				{
					SaveManager.Instance.Coin += _DataSystem.FreeCoinAmount;
					SaveManager.Instance.Save();
				}));
			});
		}
	}
}
