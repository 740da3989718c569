/*
 * Shows the saved coin count in the child Text and updates it as the count changes.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Manager;

namespace UnityGame.App.Presenter
{
	public class Coin : MonoBehaviour
	{
		void Start()
		{
			var text = GetComponentInChildren<Text>();
			SaveManager.Instance.StreamCoin.Subscribe(x => { text.text = string.Format("{0}", x); }).AddTo(this);
		}
	}
}
