using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App;
using UnityGame.App.Action;
using UnityGame.App.Action.Object;
using UnityGame.App.Action.Player;
using UnityGame.App.Action.Presenter;
using UnityGame.App.Manager;
using UnityGame.App.Network;
using UnityGame.Core.Effect;
using UnityGame.Data;
using UnityGame.Touch;
using UniRx;
using static Tests.GameTest;
using Ability = UnityGame.App.Action.Player.Ability;
using Animator = UnityGame.App.Action.Player.Animator;

namespace Tests
{
	/// <summary>
	/// The Game scene of the moving, shooting, block and item jobs (offline, as a single player): the stage
	/// from a floor grid (rows are z), its blocks, fixed blocks and items, the judge, Standby and Countdown,
	/// and the Player prefab that Standby places at (1.5, 0, 1.5) facing +x.
	/// </summary>
	public class SoloMatch
	{
		/// 1 fixed block, 2 block, 0 floor, 102 a bridge (a trigger zone). The player starts in cell (1, 1).
		public static readonly int[][] Floor =
		{
			new[] { 1, 1, 1, 1, 1, 1, 1 },
			new[] { 1, 0, 102, 2, 0, 2, 1 },
			new[] { 1, 0, 1, 0, 1, 0, 1 },
			new[] { 1, 0, 0, 0, 0, 0, 1 },
			new[] { 1, 1, 1, 1, 1, 1, 1 },
		};

		public DataStage Data;
		public Stage Stage;
		public List<Block> Blocks = new List<Block>();
		public List<Item> Items = new List<Item>();
		public GameObject FixedBlocks;
		public GameObject Player;
		public bool Playing;

		public Ability Ability => Player.GetComponent<Ability>();
		public Vector3 Pos => Player.transform.position;
		/// <summary>
		/// Cells are floors of the position; the start (1.5, 0, 1.5) is cell (1, 1), a 0 in Floor.
		/// </summary>
		public Vector2Int Cell => new Vector2Int(Mathf.FloorToInt(Pos.x), Mathf.FloorToInt(Pos.z));
		public bool Still => Player.GetComponent<Rigidbody>().velocity == Vector3.zero;

		/// Builds the scene and steps until the countdown lets the player play.
		public static SoloMatch Play(int[][] floor = null, int blockHp = 1, int items = 0, params ItemSetData[] itemSet)
		{
			var m = Build(floor ?? Floor, blockHp, items, itemSet);
			// This gives up after 400 frames.
			Until(() => m.Playing, 400);
			return m;
		}

		public static SoloMatch Build(int[][] floor, int blockHp, int items, params ItemSetData[] itemSet)
		{
			Config.StageId = 1;
			Config.DesignId = 0;
			var m = new SoloMatch();
			var managers = Managers();
			Set(managers.GetComponent<EffectManager>(), "_Prefabs", Enumerable.Range(0, 5).Select(i => Prefab("Fx" + i, typeof(EffectParticle), typeof(ParticleSystem))).ToList());
			// Each sound effect has a 3-second mono clip named as its enum member: 44100 × 3
			// samples at 44100 Hz. Sounding matches on that name.
			Set(managers.GetComponent<SoundManager>(), "_SeList", Enum.GetNames(typeof(SoundManager.Se)).Select(x => AudioClip.Create(x, 44100 * 3, 1, 44100, false)).ToList());

			var basic = Prefab("Basic");
			Prefab("Stage/Basic/DesignGrass");
			var bridge = Prefab("Gimmick/102", typeof(BoxCollider)).GetComponent<BoxCollider>();
			// A center of 0.5 on every axis fills the unit cell from its corner, the same as Box
			// does for blocks.
			bridge.center = Vector3.one * 0.5f;
			bridge.isTrigger = true;
			m.Data = ScriptableObject.CreateInstance<DataStage>();
			m.Data.StageData = new List<StageData> { new StageData {
				No = 1,
				StageBasic = new StageBasicData { W = floor[0].Length, H = floor.Length, Prefab = basic },
				StartSet = new List<StartSetData> { new StartSetData { Pos = new Vector3(1.5f, 0, 1.5f), Angle = new Vector3(0, 90, 0) } },
				ItemSet = itemSet.ToList(),
				Floor = new FloorData { Value = floor.Select(r => new FloorData.FloorDataSub { Value = r.ToList() }).ToList() },
			} };

			var stage = Make("Stage");
			stage.tag = "Stage";
			m.Stage = Add<Stage>(stage, "_DataStage", m.Data);

			m.FixedBlocks = Make("FixedBlocks");
			// The root stays inactive until the setter is added, so the setter starts with every
			// child in place.
			m.FixedBlocks.SetActive(false);
			// One more than the fixed cells; for Floor that is 22 + 1 = 23.
			for (var i = floor.Sum(r => r.Count(c => c == 1)) + 1; i > 0; i--)
			{
				var fb = Make("FixedBlock", m.FixedBlocks.transform, typeof(BoxCollider));
				Box(fb);
				Make("Sprite", fb.transform, typeof(SpriteRenderer));
			}
			Add<FixedBlockSetter>(m.FixedBlocks, "_Sprites", Sprites(3));
			m.FixedBlocks.SetActive(true);

			var blockRoot = Make("Blocks");
			blockRoot.tag = "Block";
			blockRoot.SetActive(false);
			// One block per cell of 2; Floor has 2.
			for (var i = floor.Sum(r => r.Count(c => c == 2)); i > 0; i--)
			{
				var b = Make("Block" + i, blockRoot.transform, typeof(BoxCollider));
				Box(b);
				// View IDs run from the block count down to 1, so they are distinct and non-zero.
				b.AddComponent<PhotonView>().viewID = i;
				Add<Vitality>(b, "_VitalityMax", blockHp);
				var mesh = Make("Mesh", b.transform, typeof(SpriteRenderer));
				m.Blocks.Add(Add<Block>(b, "_Mesh", mesh, "_SpriteDesign", Sprites(3)));
			}
			Add<BlockSetter>(blockRoot, "_DataStage", m.Data);
			blockRoot.SetActive(true);

			var itemRoot = Make("Items");
			itemRoot.SetActive(false);
			for (var i = 0; i < items; i++)
			{
				var it = Make("Item" + i, itemRoot.transform);
				var look = Make("Look", it.transform, typeof(SpriteRenderer), typeof(MeshRenderer), typeof(MeshFilter), typeof(UnityGame.App.Effect.Shiny));
				look.AddComponent<BoxCollider>().isTrigger = true;
				m.Items.Add(Add<Item>(it, "_Sprites", Sprites(7)));
			}
			Add<ItemSetter>(itemRoot, "_DataStage", m.Data);
			itemRoot.SetActive(true);

			Make("Judge", null, typeof(Judge)).tag = "Judge";
			var standby = Make("Standby");
			standby.tag = "Standby";
			Add<Standby>(standby, "_DataStage", m.Data);
			var countdown = Make("Countdown");
			countdown.tag = "Canvas/Countdown";
			countdown.SetActive(false);
			Make("Root", countdown.transform, typeof(CanvasGroup));
			var image = Make("Image", countdown.transform, typeof(Image)).GetComponent<Image>();
			var cd = Add<Countdown>(countdown, "_Image", image, "_Sprites", Sprites(4));
			countdown.SetActive(true);
			((IPlay)cd).OnPlay().Subscribe(x => m.Playing = x);

			PlayerPrefab(Abilities());
			// The spawned player is found by the tag "Player1" within 10 frames.
			Until(() => (m.Player = GameObject.FindWithTag("Player1")) != null, 10);
			return m;
		}

		/// Power-ups: speed 2 (+0.5, max 3), shell life 0.4 s (+0.2, max 0.8; a shell flies 5 a second), interval 0.5 s (-0.1, floor 0.3),
		/// damage 1 (+1, max 3), vitality 3 (+1, max 4); star 2 s at speed 4, skull 2 s at speed 1.
		public static DataAbility Abilities()
		{
			var d = ScriptableObject.CreateInstance<DataAbility>();
			// Each Num is how many pick-ups reach Max. Speed goes 2 → 2.5 → 3. Interval goes 0.5 →
			// 0.4 → 0.3. Shell life goes 0.4 → 0.6 → 0.8, so at 5 a second a shell flies 2 to 4
			// units.
			d.AbilityPowerup = new List<AbilityPowerupData>
			{
				new AbilityPowerupData { Type = ItemType.MoveUp, Init = 2, Add = 0.5f, Max = 3, Num = 2 },
				new AbilityPowerupData { Type = ItemType.ShellLifeUp, Init = 0.4f, Add = 0.2f, Max = 0.8f, Num = 2 },
				new AbilityPowerupData { Type = ItemType.ShellNumUp, Init = 0.5f, Add = -0.1f, Max = 0.3f, Num = 2 },
				new AbilityPowerupData { Type = ItemType.AttackUp, Init = 1, Add = 1, Max = 3, Num = 2 },
				new AbilityPowerupData { Type = ItemType.VitalUp, Init = 3, Add = 1, Max = 4, Num = 1 },
			};
			d.Star = new StarData { Sec = 2, Speed = 4 };
			d.Skull = new StarData { Sec = 2, Speed = 1 };
			return d;
		}

		/// The Player prefab: body with rigidbody and the game's actions, a collider child and the avatar root.
		static void PlayerPrefab(DataAbility ability)
		{
			var avatarData = ScriptableObject.CreateInstance<DataAvatar>();
			avatarData.AvatarData = new List<AvatarAsset> { new AvatarAsset { No = 1, AvatarParts = AvatarParts.Character }, new AvatarAsset { No = 1, AvatarParts = AvatarParts.Weapon } };
			Prefab("Character/1", typeof(PrefabAvatar));
			Prefab("Weapon/1", typeof(PrefabAvatar));
			var flash = Make("Flash");
			Make("Front", flash.transform);
			Make("Side", flash.transform, typeof(ParticleSystem));
			Resources.Register("Flash", flash);

			var p = Make("Player");
			// The prefab is filled while inactive and activated only after it is registered.
			p.SetActive(false);
			p.AddComponent<Rigidbody>();
			var coll = Make("Coll", p.transform);
			var box = coll.AddComponent<BoxCollider>();
			box.center = new Vector3(0, 0.5f, 0);
			box.size = new Vector3(0.5f, 1, 0.5f);
			var avatar = Make("Avatar", p.transform, typeof(UnityEngine.Animator));
			foreach (var t in new[] { typeof(PhotonView), typeof(PhotonTransformView), typeof(Provider), typeof(TouchInput) }) p.AddComponent(t);
			Add<Vitality>(p, "_VitalityMax", 3);
			Add<Ability>(p, "_DataAbility", ability);
			Add<Actor>(p, "_DataAvatar", avatarData, "_AvatarRoot", avatar.transform, "_Coll", coll.transform);
			Add<Warper>(p);
			Add<Mover>(p);
			Add<Shooter>(p);
			Add<Animator>(p, "_Animator", avatar.GetComponent<UnityEngine.Animator>());
			Add<Recoiler>(p, "_EffectMuzzleFlash", flash, "_Avatar", avatar.transform);
			Add<Effector>(p, "_EffectStar", Prefab("Star"), "_EffectSkull", Prefab("Skull"), "_EffectGlide", Enumerable.Range(0, 4).Select(i => Prefab("Glide" + i)).ToList());
			Resources.Register("Player", p);
			p.SetActive(true);

			var shell = Make("Shell");
			shell.SetActive(false);
			// A kinematic body with a trigger lets the shell report overlaps without physics
			// pushing it.
			shell.AddComponent<Rigidbody>().isKinematic = true;
			var sb = shell.AddComponent<BoxCollider>();
			sb.isTrigger = true;
			sb.size = Vector3.one * 0.2f;
			Add<UnityGame.App.Action.Shell.Shell>(shell);
			Resources.Register("Shell", shell);
			shell.SetActive(true);
		}

		static void Box(GameObject go)
		{
			go.GetComponent<BoxCollider>().center = Vector3.one * 0.5f;
		}

		public static Sprite[] Sprites(int n)
		{
			return Enumerable.Range(0, n).Select(i => Sprite.Create(null, new Rect(0, 0, 10, 10), Vector2.zero)).ToArray();
		}

		/// A swipe on the screen along dir (x right, z up).
		public static void SwipeTo(Vector3 dir)
		{
			var from = new Vector3(300, 500, 0);
			// Screen y takes dir.z. A dir of (1, 0, 0) swipes from (300, 500) to (500, 500).
			Swipe(from, from + new Vector3(dir.x, dir.z, 0) * 200);
		}

		/// Whether the sound effect of that name is playing.
		public static bool Sounding(SoundManager.Se se)
		{
			return UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(x => x.isPlaying && x.clip != null && x.clip.name == se.ToString());
		}

		/// Steps until the player stands still.
		public void UntilStill(int frames = 600)
		{
			// Two frames first give a swipe time to set a velocity, so a player who has not yet
			// started moving is not taken as still.
			Frames(2);
			Until(() => Still, frames);
		}
	}
}
