/*
 * Builds title-side test scenes on top of the GameTest helpers. RegisterTop registers a builder
 * for "Top" that fills the Battle and AvatarRoot fields when the host loads that scene, and
 * ShownParts reads AvatarRoot afterwards, so it needs the scene built first. The other helpers set
 * up the name popup, record scene events and check load state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App;
using UnityGame.App.Manager;
using UnityGame.App.Presenter;
using UnityGame.App.Scene;
using UnityGame.Data;
using UniRx;

namespace Tests
{
	/// <summary>
	/// Scene pieces of the title, settings and stats tests.
	/// </summary>
	public abstract class TitleScenes : GameTest
	{
		protected Button Battle;
		protected Transform AvatarRoot;

		/// <summary>Registers the Top scene: Battle button, avatar (body 1, weapons 1 and 2) and the coin classes.</summary>
		protected void RegisterTop()
		{
			Prefab("Character/1", typeof(PrefabAvatar));
			Prefab("Weapon/1", typeof(PrefabAvatar));
			Prefab("Weapon/2", typeof(PrefabAvatar));
			var avatars = ScriptableObject.CreateInstance<DataAvatar>();
			avatars.AvatarData = new List<AvatarAsset> {
				new AvatarAsset { No = 1, AvatarParts = AvatarParts.Character },
				new AvatarAsset { No = 1, AvatarParts = AvatarParts.Weapon },
				new AvatarAsset { No = 2, AvatarParts = AvatarParts.Weapon },
			};
			var lobby = ScriptableObject.CreateInstance<DataLobby>();
			lobby.Matching = new List<MatchingData> {
				new MatchingData { Class = MatchingClass.Beginner, CoinLimit = 100 },
				new MatchingData { Class = MatchingClass.Intermediate, CoinLimit = 1000 },
				new MatchingData { Class = MatchingClass.Master, CoinLimit = 0 },
			};
			// This lambda runs when the host builds "Top", so Battle and AvatarRoot stay null
			// until then; the avatar and lobby assets made above are shared by every build.
			Host.RegisterScene("Top", () =>
			{
				var top = SceneRoot<Top>();
				var canvas = top.transform.Find("Canvas");
				Battle = Button("Battle", canvas);
				AvatarRoot = Make("Avatar", top.transform).transform;
				Set(top, "_DataAvatar", avatars);
				Set(top, "_DataLobby", lobby);
				Set(top, "_BtnBattle", Battle);
				Set(top, "_Avatar", AvatarRoot);
				top.gameObject.SetActive(true);
			});
		}

		/// <summary>The name entry popup, kept with the managers.</summary>
		protected InputField NamePopup(GameObject managers)
		{
			var popup = Make("SettingName", managers.transform);
			// The popup stays inactive while Root, ButtonDecide, Input and SettingName are added,
			// so Unity runs SettingName's Awake only on activation, after its children exist; Root
			// itself is left inactive.
			popup.SetActive(false);
			var root = Make("Root", popup.transform, typeof(CanvasGroup));
			Button("ButtonDecide", root.transform);
			var input = Make("Input", root.transform, typeof(InputField)).GetComponent<InputField>();
			root.SetActive(false);
			popup.AddComponent<SettingName>();
			popup.SetActive(true);
			return input;
		}

		protected static Button Decide(InputField input)
		{
			// This relies on NamePopup's layout, where ButtonDecide and Input share Root as
			// parent.
			return input.transform.parent.Find("ButtonDecide").GetComponent<Button>();
		}

		/// <summary>Every scene event from now on.</summary>
		protected static List<SceneParam> SceneEvents()
		{
			var list = new List<SceneParam>();
			((IObservable<SceneParam>)Get(SceneManager.Instance, "_StreamScene")).Subscribe(list.Add);
			return list;
		}

		/// <summary>The avatar parts Top shows ("Character/1", ...).</summary>
		protected string[] ShownParts()
		{
			// Only children whose names contain "/" are kept, such as "Weapon/2", so other
			// children under the avatar root are skipped.
			return AvatarRoot.Cast<Transform>().Select(t => t.name).Where(n => n.Contains("/")).ToArray();
		}

		protected static bool IsLoaded(string scene)
		{
			return UnityEngine.SceneManagement.SceneManager.GetSceneByName(scene).isLoaded;
		}
	}
}
