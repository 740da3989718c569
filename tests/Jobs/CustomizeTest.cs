/*
 * Drives the Customize scene from start to finish, and its weapon list on its own, through a fake
 * store and save. The checks cover which parts unlock, what the decide button says and which ids
 * end up equipped. Each test builds the scene by hand with the CustomizeScenes helpers: rule
 * assets, one list presenter per tab, and a scene root whose serialized fields are wired by name.
 * Order matters here. Managers and the save come first, and the store object is tagged Purchase
 * before any list opens. Each root stays inactive until its fields are set, then frames run so its
 * components wake with those fields in place.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityGame.App;
using UnityGame.App.Manager;
using UnityGame.App.Presenter;
using UnityGame.App.Scene;
using UnityGame.Data;
using Xunit;
using static Tests.CustomizeScenes;
using Category = UnityGame.App.ReleaseId.CategoryId;
using Type = UnityGame.App.ReleaseData.ReleaseType;

namespace Tests.Jobs
{
	public class CustomizeTest : GameTest
	{
		/// <summary>
		/// True when the save holds a release id with this category and number, so an unlock is
		/// read from storage and not from the UI.
		/// </summary>
		static bool Unlocked(Category category, int no)
		{
			return SaveManager.Instance.Game.ReleaseIds.Any(x => x.Category == category && x.Id == no);
		}

		/// <summary>
		/// Matches exact child names anywhere under the avatar, such as Character/2. A part counts
		/// as shown once a child named after its asset exists.
		/// </summary>
		static bool Shows(GameObject avatar, string part) { return avatar.GetComponentsInChildren<Transform>().Any(x => x.name == part); }

		[Fact]
		public void CustomizeSwitchesTabsPreviewsUnlocksByCoinsVideoOrPurchaseAndSavesTheEquippedPart()
		{
			Managers();
			var save = SaveManager.Instance;
			// Fifty coins is below the 100 that body 2 costs, so its first decide must leave it
			// unsold.
			save.Coin = 50;
			// Registers the price that the stamp 3 button is expected to show. TestPaysNext is
			// left unset here, and the last assertions expect that purchase to stay locked.
			CodelessIAPStoreListener.AddProduct("stamp3", "$0.99");
			Make("Store", null, typeof(IAPListener), typeof(Purchase)).tag = "Purchase";
			// Body rules in list order: free, 100 coins, three ranked battles, two local battles.
			var bodies = Avatars(AvatarParts.Character, Rule(Type.Free), Rule(Type.Coin, 100), Rule(Type.RankBattle, 3), Rule(Type.LocalBattle, 2));
			var weapons = Avatars(AvatarParts.Weapon, Rule(Type.Free), Rule(Type.Free));
			// The scene's _DataAvatar is given the body asset only, so the weapon assets are
			// appended to it for the weapon tab to resolve.
			bodies.AvatarData.AddRange(weapons.AvatarData);
			var stamps = Stamps(Rule(Type.Free), Rule(Type.Video, 2), Rule(Type.Purchase, 0, "stamp3"));
			var scene = SceneRoot<Customize>();
			var canvas = scene.transform.Find("Canvas");
			var avatar = Make("Avatar", Make("AvatarView", canvas).transform);
			var stampImage = Make("Stamp", Make("StampView", canvas).transform, typeof(Image)).GetComponent<Image>();
			var tabs = new[] { Button("Tab0", canvas), Button("Tab1", canvas), Button("Tab2", canvas) };
			var roots = new[] { Make("Bodies", canvas), Make("Weapons", canvas), Make("Stamps", canvas) };
			// All three roots start hidden, and the scene is expected to open only the first tab's
			// root.
			roots.ToList().ForEach(x => x.SetActive(false));
			var bodyList = List<AvatarPresenter>(roots[0].transform, Item<AvatarItem>("AvatarItem"), "_DataAvatar", bodies, "_AvatarParts", AvatarParts.Character);
			var weaponList = List<AvatarPresenter>(roots[1].transform, Item<AvatarItem>("WeaponItem"), "_DataAvatar", weapons, "_AvatarParts", AvatarParts.Weapon);
			var stampList = List<StampPresenter>(roots[2].transform, Item<StampCustomizeItem>("StampItem"), "_DataStamp", stamps);
			// Each _TabContent entry pairs a tab button with the root of the same index, so
			// tabs[i] opens roots[i].
			Wire(scene, "_DataAvatar", bodies, "_DataStamp", stamps, "_BtnClose", Button("Close", canvas), "_Avatar", avatar, "_ImageStamp", stampImage,
				"_TabContent", ListOf(tabs.Select((t, i) => Nested(typeof(Customize), "Content", "Tab", t, "Root", roots[i])).ToArray()));
			scene.gameObject.SetActive(true);
			Frames(3);

			// The first tab shows the bodies; the equipped one says so. Body 2 (100 coins) is previewed, not sold for 50.
			Assert.False(roots[2].activeSelf);
			Assert.Equal("Equipped", Decide(bodyList).GetComponentInChildren<Text>().text);
			Assert.True(Shows(avatar, "Character/1"));
			// A second body tapped before the first has loaded is the one shown.
			Click(Entries(bodyList)[2]);
			Click(Entries(bodyList)[1]);
			Frames(2);
			Assert.True(Shows(avatar, "Character/2"));
			Assert.False(Shows(avatar, "Character/3"));
			// Deciding body 2 with 50 coins must not buy it; Ids[0] is the body slot and stays at
			// 1.
			Click(Decide(bodyList));
			Assert.Equal(1, save.Game.Avatar.Ids[0]);
			// After it, bodies unlocked by battle counts show their own: 3 of 3 ranked battles is enough, 1 of 2 local ones is not.
			save.Game.BattleLog.Count = 4;
			save.Game.LocalBattle.Count = 1;
			foreach (var (entry, shown) in new[] { (2, "Ranked battles 3/3"), (3, "Local battles 1/2") })
			{
				Click(Entries(bodyList)[entry]);
				Assert.Equal(shown, Decide(bodyList).GetComponentInChildren<Text>().text);
				// Only the met rule leaves the button interactable.
				Assert.Equal(entry == 2, Decide(bodyList).interactable);
			}
			Click(Entries(bodyList)[1]);
			// At 150 coins body 2 sells: 150 − 100 leaves the 50 checked next.
			save.Coin = 150;
			Click(Decide(bodyList));
			Assert.Equal(50, save.Coin);
			// A second SaveManager on a new object is expected to read body 2 as equipped, so the
			// choice was stored and not only held in the live instance.
			Assert.Equal(2, Make("Reader", null, typeof(SaveManager)).GetComponent<SaveManager>().Game.Avatar.Ids[0]);

			// A weapon tapped, then a body before the weapon has loaded: the weapon comes first, with no body to hold it yet.
			Click(tabs[1]);
			Frames(3);
			// The weapon load is still pending when the body tab opens and a body is tapped.
			// NoErrors checks that the weapon arriving with no body does no harm.
			Click(Entries(weaponList)[1]);
			Click(tabs[0]);
			Click(Entries(bodyList)[0]);
			Frames(2);
			NoErrors();

			// The stamp tab: stamp 2 unlocks after two videos, stamp 3 is refused while unpaid.
			Click(tabs[2]);
			Frames(3);
			// On the stamp tab, the avatar's view (its parent) is hidden.
			Assert.False(avatar.transform.parent.gameObject.activeSelf);
			var items = Entries(stampList);
			Click(items[1]);
			// Tapping a stamp previews it at once by swapping the sprite.
			Assert.Equal("Stamp/2", stampImage.sprite.name);
			Click(Decide(stampList));
			Frames(10);
			// The item's text is searched including inactive children and reads 1 after the first
			// of the two videos, with the stamp still locked.
			Assert.Equal("1", items[1].GetComponentInChildren<Text>(true).text);
			Assert.False(Unlocked(Category.Stamp, 2));
			Click(Decide(stampList));
			Frames(10);
			Assert.True(Unlocked(Category.Stamp, 2));
			Click(items[2]);
			// The button shows the store's registered price for the product named in the rule.
			Assert.Equal("$0.99", Decide(stampList).GetComponentInChildren<Text>().text);
			Click(Decide(stampList));
			Frames(10);
			Assert.False(Unlocked(Category.Stamp, 3));
			NoErrors();
		}

		/// <summary>A weapon list made and shown, as the Customize scene shows its tab.</summary>
		static AvatarPresenter Weapons(params ReleaseData[] rules)
		{
			// Each list gets its own canvas, and the root is hidden while the presenter's fields
			// are set.
			var root = Make("Weapons", Make("Canvas").transform);
			root.SetActive(false);
			var list = List<AvatarPresenter>(root.transform, Item<AvatarItem>("AvatarItem"), "_AvatarParts", AvatarParts.Weapon,
				"_DataAvatar", Avatars(AvatarParts.Weapon, rules));
			// One frame passes with the root inactive before it is shown, mirroring a tab opening
			// after the scene has started.
			Frames(1);
			root.SetActive(true);
			Frames(3);
			return list;
		}

		/// <summary>
		/// Weapon 2 of the given rule is selected and decided with the given save: it unlocks and is equipped, or not.
		/// Unlocks of number 2 in other categories count for nothing.
		/// </summary>
		[Theory]
		[InlineData(Type.Coin, 100, 100, 0, 0, 0, 0, true)]
		[InlineData(Type.Coin, 100, 99, 0, 0, 0, 0, false)]
		[InlineData(Type.RankBattle, 3, 0, 5, 2, 0, 0, true)]
		[InlineData(Type.RankBattle, 3, 0, 5, 3, 0, 0, false)]
		[InlineData(Type.LocalBattle, 2, 0, 2, 2, 0, 0, true)]
		[InlineData(Type.LocalBattle, 2, 0, 9, 1, 0, 0, false)]
		[InlineData(Type.RankingBattleFirst, 2, 0, 9, 0, 3, 1, true)]
		[InlineData(Type.RankingBattleFirst, 2, 0, 9, 0, 3, 2, false)]
		[InlineData(Type.Video, 1, 0, 0, 0, 0, 0, true)]
		[InlineData(Type.Purchase, 0, 0, 0, 0, 0, 0, true)]
		public void DecidingAWeaponUnlocksItOnlyWhenItsRuleIsMet(Type type, int amount, int coins, int battles, int localBattles, int firsts, int localFirsts, bool unlocks)
		{
			Managers();
			var save = SaveManager.Instance;
			save.Coin = coins;
			save.Game.BattleLog.Count = battles;
			// RankingBattleFirst rows expect firsts counted as BattleLog.RankCount[0] minus
			// LocalBattle.RankCount[0]: 3 − 1 = 2 meets the rule, while 3 − 2 = 1 does not.
			// RankBattle rows likewise expect 5 − 2 = 3 to meet 3.
			save.Game.BattleLog.RankCount[0] = firsts;
			save.Game.LocalBattle.Count = localBattles;
			save.Game.LocalBattle.RankCount[0] = localFirsts;
			// Number 2 is already unlocked for Body and Stamp, so a check matching on the number
			// alone would report weapon 2 as unlocked in every row.
			save.Game.ReleaseIds.AddRange(new[] { Category.Body, Category.Stamp }.Select(x => new ReleaseId { Category = x, Id = 2 }));
			CodelessIAPStoreListener.AddProduct("weapon2", "$1");
			// The fake store pays the next purchase, which is why the Purchase row unlocks.
			CodelessIAPStoreListener.TestPaysNext = true;
			Make("Store", null, typeof(IAPListener), typeof(Purchase)).tag = "Purchase";
			var list = Weapons(Rule(Type.Free), Rule(type, amount, "weapon2"));

			Click(Entries(list)[1]);
			Click(Decide(list));

			Assert.Equal(unlocks, Unlocked(Category.Weapon, 2));
			// Ids[1] is the weapon slot. It holds 2 after an unlock and stays at 1, the free
			// weapon, otherwise.
			Assert.Equal(unlocks ? 2 : 1, save.Game.Avatar.Ids[1]);
			// Only a successful coin unlock spends: 100 − 100 = 0. The 99-coin row and every other
			// rule leave the coins as set.
			Assert.Equal(type == Type.Coin && unlocks ? 0 : coins, save.Coin);
			NoErrors();
		}

		[Fact]
		public void AListWhoseEquippedPartIsNotOfferedOpensWithNothingSelectedAndStillSells()
		{
			Managers();
			var save = SaveManager.Instance;
			// Weapon 9 is not among the list's two entries.
			save.Game.Avatar.Ids[1] = 9;
			var list = Weapons(Rule(Type.Free), Rule(Type.Coin, 100));
			// Coins are set after the list opens, so the price is checked at decide time.
			save.Coin = 100;
			Click(Entries(list)[1]);
			Click(Decide(list));
			Assert.Equal(2, save.Game.Avatar.Ids[1]);
			NoErrors();
		}
	}
}
