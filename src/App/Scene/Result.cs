/*
 * Runs the post-battle result screen. It captures the battle's total score and counts the score
 * label up from zero once the scene is shown. Its buttons lead to the lobby, the title, or the
 * title's customize screen. Every exit goes through one guarded closure that fades out, changes
 * scene, plays a sound and swaps the ad placements. A watched video ad doubles the shown score and
 * banks the score once more.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityGame.Utility;
using UnityGame.Core;
using UnityGame.Data;
using UnityGame.App.Manager;
using UnityGame.App.Presenter;
using UnityGame.Ad;

namespace UnityGame.App.Scene
{
	public class Result : Base
	{
		[SerializeField]
		private UnityGame.Data.DataBattle _DataBattle = null;
		[SerializeField]
		private UnityGame.Data.DataLobby _DataLobby = null;

		[SerializeField]
		private Button _BtnLobby = null;
		[SerializeField]
		private Button _BtnTop = null;
		[SerializeField]
		private Button _BtnVideo = null;
		[SerializeField]
		private Button _BtnSkin = null;
		[SerializeField]
		private Text _TextScore = null;

		void Start()
		{
		// Shared by every exit button, so only the first chosen exit runs and later clicks on any
		// button are ignored.
		bool isTransition = false;
		// 遷移用の処理
		UnityAction<System.Type, object> transition = (type, param) =>
		{
		if(isTransition)
		{
		return;
		}
		isTransition = true;
		FadeManager.Instance.BlackOut(0.5f, () => SceneManager.Instance.Change(type.Name, true, param, 0.25f));
		PlaySe();
		AdRectangle.Hide();
		AdBanner.PreLoad();
		};

			bool isRank = UnityGame.App.Network.Config.IsRank(null);

		SaveManager save = SaveManager.Instance;
		// Read before BattleLog.Reset at the end of Start, so the closures below keep this
		// battle's score.
		var score = UnityGame.App.Action.BattleLog.TotalScore;
		// Lobbyへ移動
		_BtnLobby.OnClickAsObservable()
		.ThrottleFirst(System.TimeSpan.FromSeconds(0.1f))
		.Subscribe(_ =>
		{
				// The matching class is picked from the saved coin total, which already includes
				// any video bonus.
				UnityGame.App.Network.Config.MatchingClass = _DataLobby.GetMatchingClass(SaveManager.Instance.Game.BattleLog.CoinTotal);
				// Outside ranked play the lobby gets a SceneParam with ConnectType.Both; in ranked
				// play it gets null.
				transition(typeof(Lobby), isRank ? null : new UnityGame.App.Scene.Local.SceneParam(){ConnectType = UnityGame.App.Scene.Local.ConnectType.Both});
				});

		// Topへ移動
		_BtnTop.OnClickAsObservable()
		.ThrottleFirst(System.TimeSpan.FromSeconds(0.1f))
		.Subscribe(_ => transition(typeof(Top), null));
		_BtnSkin.OnClickAsObservable()
		.ThrottleFirst(System.TimeSpan.FromSeconds(0.1f))
		.Subscribe(_ => transition(typeof(Top), new Top.SceneParam(){SceneType = typeof(Customize)}));
		// 広告視聴
		_BtnVideo.OnClickAsObservable()
		.ThrottleFirst(System.TimeSpan.FromSeconds(0.1f))
		.Subscribe(_ =>
				{
				AdVideo.Show(() =>
					{
					_BtnVideo.gameObject.SetActive(false);
					// The label shows double, but only one extra score is added to coins: with
					// score 120 it shows 240 and coins grow by 120.
					_TextScore.text = string.Format("{0}", score * 2);
					save.Coin += score;
					save.Game.BattleLog.CoinTotal += score;
					save.Save();
					});
				});
		AdVideo.StreamLoad
		.Subscribe(x =>
		{
		_BtnVideo.interactable = x;
		_BtnVideo.GetComponent<Animator>().enabled = x;
		});

		// テキストのセット
		var textPlus = TextData.Get("Result3");
		// Shows the prefix followed by 0 until the Showed event starts the half-second count-up.
		_TextScore.text = string.Format("{0}0", textPlus);
		_Stream
			.Where(x => x.Event == SceneEvent.Showed)
			.First()
			.Subscribe(_ =>
					{
						LeanTween.value(0, score, 0.5f)
							.setOnUpdate(x => _TextScore.text = string.Format("{0}{1}", textPlus, Mathf.FloorToInt(x)));
						});

			UnityGame.App.Action.BattleLog.Reset();
			AdRectangle.Show();
			}
		}
}
