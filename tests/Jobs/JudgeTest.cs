using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityGame.App;
using UnityGame.App.Action;
using UnityGame.App.Action.Collision;
using UnityGame.App.Action.Player;
using UnityGame.App.Network;
using UnityGame.App.Scene;
using UnityGame.Core.Effect;
using UnityGame.Data;
using UnityGame.Utility;
using Xunit;

namespace Tests.Jobs
{
	public class JudgeTest : GameTest
	{
		public JudgeTest() { BattleLog.Reset(); Config.Reset(); }

		/// <summary>A room of the given size, this client its first player and master.</summary>
		static List<PhotonPlayer> Room(int players)
		{
			PhotonNetwork.ConnectUsingSettings("1");
			Frames(1);
			PhotonNetwork.CreateRoom(null, new RoomOptions { MaxPlayers = 4 });
			Frames(1);
			var list = new List<PhotonPlayer> { PhotonNetwork.player };
			for (var i = 1; i < players; i++) { list.Add(PhotonNetwork.AddRemotePlayer("P" + (i + 1))); }
			return list;
		}

		static Judge MakeJudge()
		{
			var go = Make("Judge", null, typeof(PhotonView), typeof(Judge));
			go.tag = "Judge";
			return go.GetComponent<Judge>();
		}

		/// <summary>A death request as it reaches the master from the dying player's client.</summary>
		static void Dead(Judge judge, int victim, int attacker)
		{
			judge.GetComponent<RPCReceiver>().OnReceiveRPC(typeof(Judge).ToString(), new object[] { Judge.Event.Dead, victim, attacker });
		}

		/// <summary>This client's player as the Player prefab makes it.</summary>
		static GameObject Player(int vitality)
		{
			var go = new GameObject("Player");
			go.SetActive(false);
			go.AddComponent<PhotonView>().ownerId = PhotonNetwork.player.ID;
			go.AddComponent<Provider>();
			var ability = ScriptableObject.CreateInstance<DataAbility>();
			ability.AbilityPowerup = new List<AbilityPowerupData>();
			Set(go.AddComponent<Ability>(), "_DataAbility", ability);
			Set(go.AddComponent<Vitality>(), "_VitalityMax", vitality);
			var avatar = Make("Avatar", go.transform, typeof(UnityEngine.Animator));
			var coll = Make("Coll", go.transform, typeof(BoxCollider));
			var data = ScriptableObject.CreateInstance<DataAvatar>();
			data.AvatarData = new List<AvatarAsset>();
			Add<Actor>(go, "_DataAvatar", data, "_AvatarRoot", avatar.transform, "_Coll", coll.transform);
			go.SetActive(true);
			return go;
		}

		[Theory]
		[InlineData(2, "Effect3(Clone)")]
		[InlineData(0, "Effect4(Clone)")]
		public void TheMasterRanksAKillAndThisPlayersDeathByShotOrFallThenTheWinnerEndsTheMatchIntoAwards(int by, string effect)
		{
			// The managers carry a view for networked effects; the effects carry their colouring.
			Managers().AddComponent<PhotonView>();
			for (var i = 0; i < 5; i++) { Resources.Load<GameObject>("Effect" + i).AddComponent<EffectParticle>(); }
			var awards = false;
			Host.RegisterScene("Awards", () => awards = true);
			Room(3);
			var judge = MakeJudge();
			SceneRoot<Game>().gameObject.SetActive(true);
			var player = Player(2);
			var hp = player.GetComponent<ICollisionReceiver>();
			var killed = new List<VitalityParam>();
			player.GetComponent<IVitality>().OnDestroy().Subscribe(killed.Add);
			Frames(2);

			// Player 3 is shot down by this player; a shell of player 2 hurts this one, then a shell or a fall ends it.
			Dead(judge, 3, 1);
			hp.OnHit(new HitParam(2, 1));
			Assert.Empty(killed);
			Assert.True(player.transform.Find("Coll").gameObject.activeSelf);
			hp.OnHit(new HitParam(by, by == 0 ? 9999 : 1));

			Assert.Single(killed);
			Assert.False(player.transform.Find("Coll").gameObject.activeSelf);
			Assert.Equal((2, 1, 3), (BattleLog.Ranking, BattleLog.Kill, BattleLog.PlayerNum));
			Assert.False(PhotonNetwork.inRoom);
			Until(() => awards);
			Until(() => player == null, 120);
			Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), x => x.name == effect);
			NoErrors();
		}

		[Theory]
		// Deaths are ranked from the last place up; the last one standing wins.
		[InlineData("4:0 3:1 2:1", "4=4 3=3 2=2", 1, 2, 1)]
		// A mutual kill: the second request names a dead attacker and is dropped, so one survives.
		[InlineData("2:3 3:2 2:4 4:0 1:3", "2=4 4=3 1=2", 3, 0, 2)]
		// The last two fall together: the first is second, the winner's own fall still ranks it first.
		[InlineData("4:0 3:0 2:0 1:0", "4=4 3=3 2=2 1=1", 1, 0, 1)]
		// A player who leaves counts as dead with no kill; requests for no such player are ignored.
		[InlineData("3:left 5:1 2:7 2:1 4:1", "3=4 2=3 4=2", 1, 2, 1)]
		public void TheMasterRanksDeathsInOrderCountsKillsAndDeclaresTheLastStanding(string deaths, string ranks, int winner, int kills, int mine)
		{
			var players = Room(4);
			var judge = MakeJudge();
			var rpcs = StageScenes.Rpcs<Judge>(judge.gameObject);
			var rank = 0;
			judge.StreamRank.Subscribe(x => rank = x);
			Frames(2);

			foreach (var death in deaths.Split(' ').Select(x => x.Split(':')))
			{
				var victim = int.Parse(death[0]);
				if (death[1] == "left") { PhotonNetwork.RemoveRemotePlayer(players[victim - 1]); }
				else if (victim == 1) { judge.DeadReq(1, int.Parse(death[1])).Subscribe(_ => { }); }
				else { Dead(judge, victim, int.Parse(death[1])); }
			}

			var lose = rpcs.Where(x => (Judge.Event)x[0] == Judge.Event.Lose).Select(x => x[1] + "=" + x[2]);
			Assert.Equal(ranks, string.Join(" ", lose));
			Assert.Equal(new object[] { winner }, rpcs.Where(x => (Judge.Event)x[0] == Judge.Event.Win).Select(x => x[1]));
			Assert.Equal(kills, BattleLog.Kill);
			Assert.Equal(mine, rank);
			NoErrors();
		}
	}
}
