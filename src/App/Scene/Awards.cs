/*
 * Result screen shown after a match. It turns the shared BattleLog counters into experience and
 * coins, adds them to the save data and saves once, then fills the title, kill and exp texts and
 * plays the sound chosen by the player's placing. The rank title first shows the pre-match exp and
 * is then given the new total. A tap release, or seven seconds, leads to Result, at most once and
 * only while the scene's EventSystem is enabled.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using UnityGame.App.Action;
using UnityGame.App.Manager;
using UnityGame.App.Network;
using UnityGame.App.Presenter;
using UnityGame.Data;
using UnityGame.Utility;
using SceneManager = UnityGame.App.Manager.SceneManager;
using UnityGame.Core;
using BattleLog = UnityGame.App.Action.BattleLog;
using Avatar = UnityGame.App.Presenter.Avatar;

namespace UnityGame.App.Scene
{
	/// <summary>
	/// Awards
	/// </summary>
	public class Awards : Base
	{
		[Serializable]
		private class Setting
		{
			public SoundManager.Bgm Bgm;
			public SoundManager.Se Se;
			public string TextId = string.Empty;
		}

		[SerializeField]
		private DataAvatar _DataAvatar;
		[SerializeField]
		private DataBattle _DataBattle;
		[SerializeField]
		private DataTitleofRank _DataTitleofRank;
		[SerializeField]
		private RectTransform _Avatar;
		[SerializeField]
		private GameObject _Light;
		[SerializeField]
		private Text _TextTitle;
		[SerializeField]
		private Text _TextKill;
		[SerializeField]
		private Text _TextExp;
		[SerializeField]
		private Setting[] _Setting;


		/// <summary>
		/// 開始
		/// </summary>
		private void Start()
		{
			Avatar avatar = new Avatar(_DataAvatar, _Avatar, 1f, null);
			avatar.Load(SaveManager.Instance.Game.Avatar, false);

			bool isTransition = false;
			// If the button is already held when the scene starts, its first release only clears
			// this flag. The clearing subscription is made after the transitioning one, so that
			// same release does not also trigger the transition.
			bool isTaping = Input.GetMouseButtonDown(0) || Input.GetMouseButton(0);
			IObservable<Unit> update = this.UpdateAsObservable().Where(_ => Input.GetMouseButtonUp(0));

			EventSystem es = GetComponentInChildren<EventSystem>();
			UnityEngine.Events.UnityAction transition = () => {
				if (!es.enabled) { return; }
				if (isTransition) { return; }
				isTransition = true;
				SceneManager.Instance.Change(typeof(Result).Name, true, null, 0.25f);
			};
			update.Where(_ => !isTaping).Subscribe(_ => transition());
			update.Where(_ => isTaping).Subscribe(_ => isTaping = false);

			Observable.Timer(TimeSpan.FromSeconds(7d)).First().Where(_ => !isTransition).Subscribe(_ => transition());

			TitleofRank titleOfRank = GetComponentInChildren<TitleofRank>();
			// Kill 3 reads ExpKill[2], kills beyond the table use its last entry, and zero kills
			// give 0.
			int exp = BattleLog.Kill > 0 ? _DataTitleofRank.ExpKill[Mathf.Clamp(BattleLog.Kill - 1, 0, _DataTitleofRank.ExpKill.Count - 1)] : 0;
			// This is read before the save's Exp is increased below, so it is the pre-match value.
			titleOfRank.Refresh(SaveManager.Instance.Game.BattleLog.Exp, -1);
			titleOfRank.AddExp(SaveManager.Instance.Game.BattleLog.Exp + exp);

			bool isRank = Config.IsRank(null);
			ScoreData scoreData = isRank ? _DataBattle.RankMatch : _DataBattle.LocalMatch;

			// Fewer players shift the start index into the Ranking table: 4 players give 0 and 2
			// give 2. For example, 2 players and Ranking 1 read Ranking[2].
			int rankPoint = Mathf.Clamp(4 - BattleLog.PlayerNum, 0, 3);
			int coinRank = BattleLog.Ranking > 0 ? scoreData.Ranking[rankPoint + Mathf.Clamp(BattleLog.Ranking, 1, scoreData.Ranking.Length) - 1] : 0;
			int coinKill = BattleLog.Kill > 0 ? scoreData.Kill[Mathf.Clamp(BattleLog.Kill, 1, scoreData.Kill.Length) - 1] : 0;
			int coin = coinRank + coinKill;
			BattleLog.TotalScore = coin;

			SaveManager save = SaveManager.Instance;
			SaveManager.BattleLogData battleLogData = save.Game.BattleLog;
			battleLogData.Count++;
			if (BattleLog.Ranking == 1) {
				battleLogData.Win++;
			} else {
				battleLogData.Lose++;
			}
			// Ranking 1 is counted at index 0. A Ranking of 0 also lands at index 0 and is tallied
			// as a loss.
			battleLogData.RankCount[Mathf.Max(BattleLog.Ranking - 1, 0)]++;
			battleLogData.Kill += BattleLog.Kill;

			save.Coin += coin;
			save.Game.BattleLog.CoinTotal += coin;
			save.Game.BattleLog.Exp += exp;

			if (!isRank) {
				SaveManager.LocalBattleData localBattleData = save.Game.LocalBattle;
				localBattleData.Count++;
				localBattleData.RankCount[Mathf.Max(BattleLog.Ranking - 1, 0)]++;
				localBattleData.Kill += BattleLog.Kill;
			}

			save.Save();

			int rank = Mathf.Max(BattleLog.Ranking - 1, 0);
			_Light.SetActive(rank == 0);
			// _Setting needs an entry for every placing index; only first place turns the light
			// on.
			_TextTitle.text = TextData.Get(_Setting[rank].TextId);
			_TextKill.text = TextData.Get("Awards3");
			_TextKill.text = _TextKill.text.Replace("{n}", string.Format("{0}", BattleLog.Kill));
			_TextExp.text = TextData.Get("Awards4");
			_TextExp.text = _TextExp.text.Replace("{n}", string.Format("{0}", exp));
			// A Bgm or Se value of zero means nothing is played.
			if (_Setting[rank].Bgm > 0) {
				SoundManager.Instance?.PlayBgm(_Setting[rank].Bgm, 1f);
			}
			if (_Setting[rank].Se > 0) {
				SoundManager.Instance?.PlaySe(_Setting[rank].Se);
			}
		}
	}
}
