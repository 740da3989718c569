using UniRx;
using UnityEngine;
using UnityGame.App.Manager;
using UnityGame.App.Network;
using BattleLog = UnityGame.App.Action.BattleLog;

namespace UnityGame.App.Scene
{
	/// <summary>
	/// Game
	/// </summary>
	public class Game : Base
	{
		/// <summary>
		/// 開始
		/// </summary>
		private void Start()
		{
			// The banner is hidden during play.
			Ad.AdBanner.Hide();

			// The match end: this player's placing goes into the battle log, and once the winner is
			// declared the room is left and Awards fades in over the stage.
			Judge judge = GameObject.FindGameObjectWithTag("Judge").GetComponent<Judge>();
			judge.StreamRank.Where(x => x > 0).Subscribe(x => BattleLog.Ranking = x).AddTo(this);
			judge.StreamExit.First().Subscribe(_ =>
			{
				if (PhotonNetwork.inRoom) { PhotonNetwork.LeaveRoom(); }
				SceneManager.Instance.Change(typeof(Awards).Name, true, null, 0.5f);
			}).AddTo(this);
		}
	}
}
