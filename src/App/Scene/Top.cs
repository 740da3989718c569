/*
 * Sets up the title screen. The battle button routes to the tutorial until it is finished, and
 * straight to the lobby after that. The screen shows the saved avatar and asks for a player name
 * when none is stored. When opened with a SceneParam, as the tutorial does on finishing, it waits
 * for its own Showed event and moves on to the requested scene without a fade.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;
using UniRx.Triggers;
using UnityGame.Core;
using UnityGame.Core.UI;
using UnityGame.Utility;
using UnityGame.Data;
using UnityGame.App.Manager;
using UnityGame.App.Action.Player;
using UnityGame.App.Presenter;
using UnityGame.App.Network;
using UnityGame.Ad;

namespace UnityGame.App.Scene
{
	public class Top : Base
	{
		[SerializeField]
		private DataAvatar _DataAvatar;
		[SerializeField]
		private DataLobby _DataLobby;
		[SerializeField]
		private Button _BtnBattle = null;
		[SerializeField]
		private Transform _Avatar = null;

		public class SceneParam
		{
			public Type SceneType { get; set; }
		}

		void Start()
		{
		UnityGame.App.Network.Config.Reset();
		bool isTransition = false;
		// Setting isTransition makes the battle-button stream drop further clicks; the matching
		// class comes from the saved coin total.
		UnityAction<float> transitionBattleLobby = fade =>
		{
			isTransition = true;
			UnityGame.App.Network.Config.MatchingClass = _DataLobby.GetMatchingClass(SaveManager.Instance.Game.BattleLog.CoinTotal);
			SceneManager.Instance.Change(typeof(Lobby).Name, true, "Top", fade);
		};

			SaveManager save = SaveManager.Instance;

			// The two subscriptions below split this click stream on whether the tutorial is
			// finished, so a click takes one of the two routes.
			var stream = _BtnBattle
				.OnClickAsObservable()
				.ThrottleFirst(System.TimeSpan.FromSeconds(0.1f))
				.Where(_ => !isTransition)
				.Do(_ => PlaySe());
			stream.Where(_ => !save.Config.IsTutorial)
				.Subscribe(_ => FadeManager.Instance.BlackOut(0.25f, () => SceneManager.Instance.Change(typeof(Tutorial).Name, true, new Tutorial.SceneParam(){SceneType = typeof(Lobby)}, 0.25f)));
			stream.Where(_ => save.Config.IsTutorial)
				.Subscribe(_ => transitionBattleLobby(0.25f));

		var avatar = new UnityGame.App.Presenter.Avatar(_DataAvatar, _Avatar, 1f);
		avatar.Load(SaveManager.Instance.Game.Avatar);
		// Reloads the avatar each time this object is re-enabled, so changes saved while it was
		// hidden are shown.
		_Avatar
		.OnEnableAsObservable()
		.Subscribe(_ => avatar.Load(SaveManager.Instance.Game.Avatar));

			if(string.IsNullOrEmpty(save.Game.PlayerName))
			{
				var uiParam = new PopupParam().SetParam(string.Empty);
				// The popup writes the entered name into uiParam, and it is saved when the popup
				// closes.
				UIManager.Instance.Show(typeof(SettingName).Name, uiParam).SetClose(() =>
						{
							save.Game.PlayerName = uiParam.GetParam<string>();
							save.Save();
						});
			}

			if(_Param is SceneParam)
			{
				_Stream
					.Where(x => x.Event == SceneEvent.Showed)
					.Where(x => x.Name.Equals(typeof(Top).Name))
					.Subscribe(_ => 
							{
							var param = _Param as SceneParam;
							// A Lobby target uses the lobby transition so the matching class is
							// set; any other target changes scene directly.
							if(param.SceneType == typeof(Lobby))
							{
							transitionBattleLobby(0.0f);
							}
							else
							{
							SceneManager.Instance?.Change((_Param as SceneParam).SceneType.Name, false, null, 0.0f);
							}
							})
					.AddTo(this);
			}
			else if(FadeManager.Instance && !FadeManager.Instance.IsTransition)
			{
				FadeManager.Instance.BlackIn(0.5f);
			}

		// name here is this GameObject's name, so the banner returns only when a scene with the
		// same name reports Hidden.
		_Stream
			.Where(x => x.Event == SceneEvent.Hidden)
			.Where(x => x.Name.Equals(name))
			.Subscribe(_ => AdBanner.Show())
			.AddTo(this);

			AdBanner.Show();
		}
	}
}
