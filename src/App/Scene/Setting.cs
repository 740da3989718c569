/*
 * Fades the settings screen in from black unless a fade is already running, then shows the banner
 * ad.
 */
using UnityEngine;
using UnityGame.Core;
using UnityGame.Ad;

namespace UnityGame.App.Scene
{
	public class Setting : Base
	{
		void Start()
		{
			if(FadeManager.Instance && !FadeManager.Instance.IsTransition)
			{
				FadeManager.Instance.BlackIn(0.5f);
			}
			AdBanner.Show();
		}
	}
}
