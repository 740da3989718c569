using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Effect;
using UnityGame.App.Manager;
using UnityGame.Core.Effect;
using Xunit;

namespace Tests.Jobs
{
	public class EffectTest : GameTest
	{
		[Fact]
		public void EffectsSpawnLocallyOrThroughTheRoomForTheirTargetInThePlayersColour()
		{
			// The Init scene's manager carries a view for the networked effects, and its prefabs take player colours.
			Managers().AddComponent<PhotonView>();
			Color red = new Color(1, 0, 0, 1), blue = new Color(0, 0, 1, 1);
			var colours = new List<Color> { Color.white, red, blue };
			Set(EffectManager.Instance, "_Prefabs", Enumerable.Range(0, 5).Select(i =>
			{
				var prefab = Prefab("Effect" + i, typeof(ParticleSystem));
				Set(prefab.AddComponent<EffectParticle>(), "_Colors", colours);
				return prefab;
			}).ToList());
			var fx = EffectManager.Instance;

			fx.Activate(EffectType.Block, new Vector3(1, 0, 2), Quaternion.identity, 1);
			fx.Activate(EffectType.Kill, Vector3.zero, Quaternion.identity, 1, 2);
			var shown = Object.FindObjectsOfType<ParticleSystem>();
			Assert.Equal("Effect1(Clone)", Assert.Single(shown).name);
			Assert.Equal(new Vector3(1, 0, 2), shown[0].transform.position);
			Assert.Equal(red, shown[0].main.startColor);

			// In a room, a hit on player 2 goes to everyone; the one who sends it sees it too.
			PhotonNetwork.ConnectUsingSettings("1");
			Frames(1);
			PhotonNetwork.CreateRoom("Room");
			Frames(1);
			PhotonNetwork.AddRemotePlayer("Rival");
			fx.Activate(EffectType.PlayerHit, Vector3.up, 1.5f, 2, 2);
			var hit = Assert.Single(Object.FindObjectsOfType<ParticleSystem>(), x => x.name == "Effect2(Clone)");
			Assert.Equal(1.5f, hit.main.startRotation);
			Assert.Equal(blue, hit.main.startColor);
			fx.Activate(EffectType.Fall, Vector3.zero, Quaternion.identity, 9);
			Assert.Equal(Color.white, Assert.Single(Object.FindObjectsOfType<ParticleSystem>(), x => x.name == "Effect4(Clone)").main.startColor);

			// The next match, on the same managers, in a room another client made: this player is number 2 there,
			// so a rival's hit on player 2 shows here and one on player 1 does not.
			PhotonNetwork.LeaveRoom();
			Frames(1);
			PhotonNetwork.AddRemoteRoom("Other", null, 4);
			PhotonNetwork.JoinRandomRoom();
			Frames(1);
			fx.OnReceive(EffectType.ShellHit, Vector3.zero, Quaternion.identity, 1, 2);
			fx.OnReceive(EffectType.Kill, Vector3.zero, Quaternion.identity, 1, 1);
			Assert.Single(Object.FindObjectsOfType<ParticleSystem>(), x => x.name == "Effect0(Clone)");
			Assert.DoesNotContain(Object.FindObjectsOfType<ParticleSystem>(), x => x.name == "Effect3(Clone)");
			NoErrors();
		}

		[Fact]
		public void ShinesPackTheirSweepIntoTheMeshUvs()
		{
			var shiny = Make("Shiny", null, typeof(MeshFilter), typeof(MeshRenderer));
			var sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), Vector2.zero);
			Add<Shiny>(shiny, "_MainTex", sprite);
			var ui = Make("ShinyUI", null, typeof(Image));
			ui.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 50);
			var shinyUI = ui.AddComponent<ShinyUI>();
			Frames(30);

			// Top vertices sit at 1 on the band, bottom ones at 0; width 0.15 packs to 9; the timer is at 0.5 s.
			var uv2 = shiny.GetComponent<MeshFilter>().sharedMesh.uv2;
			Assert.Equal((63 << 18) + (9 << 12) + (63 << 6) + 63, uv2[0].x);
			Assert.Equal((63 << 18) + (9 << 12) + (63 << 6), uv2[2].x);
			Assert.Equal((4095 << 12) + 2047, uv2[0].y);

			// The UI one sweeps for a second then rests for the interval: after 1.5 s it is held at the end.
			var vh = new VertexHelper();
			vh.AddVert(new UIVertex { position = new Vector3(-100, 25) });
			Frames(60);
			shinyUI.ModifyMesh(vh);
			var v = new UIVertex();
			vh.PopulateUIVertex(ref v, 0);
			Assert.Equal((63 << 18) + (9 << 12) + (63 << 6) + 63, v.uv1.x);
			Assert.Equal(16777215f, v.uv1.y);
			NoErrors();
		}
	}
}
