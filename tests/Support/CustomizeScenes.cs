using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App;
using UnityGame.App.Presenter;
using UnityGame.Data;
using static Tests.GameTest;

namespace Tests
{
	/// <summary>Pieces of the Customize screen (its lists and their data) for the customize tests.</summary>
	public static class CustomizeScenes
	{
		/// <summary>Sets fields by (name, value) pairs, as a scene file does.</summary>
		public static T Wire<T>(T target, params object[] fields)
		{
			for (var i = 0; i + 1 < fields.Length; i += 2) { Set(target, (string)fields[i], fields[i + 1]); }
			return target;
		}

		public static object Nested(Type owner, string name, params object[] fields)
		{
			return Wire(Activator.CreateInstance(owner.GetNestedType(name, BindingFlags.NonPublic), true), fields);
		}

		public static IList ListOf(params object[] items)
		{
			var list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(items[0].GetType()));
			foreach (var x in items) { list.Add(x); }
			return list;
		}

		public static AvatarParameter P(ParameterType type, DirectionType dir = DirectionType.Default, float x = 0, float y = 0,
			AvatarParts part = AvatarParts.Character, int no = 0, float value = 0, AvatarKind kind = AvatarKind.Default, JointType joint = JointType.Head, int index = 0)
		{
			return new AvatarParameter { ParameterType = type, Direction = dir, Offset = new Vector2(x, y), AvatarParts = part, No = no,
				ValueF = value, AvatarKind = kind, JointType = joint, Index = index };
		}

		public static AvatarAsset Asset(AvatarParts part, int no, params AvatarParameter[] parameters)
		{
			return new AvatarAsset { AvatarParts = part, No = no, Parameters = parameters.ToList() };
		}

		public static ReleaseData Rule(ReleaseData.ReleaseType type, int amount = 0, string product = null)
		{
			return new ReleaseData { Type = type, Amount = amount, ProductId = product };
		}

		/// <summary>A part's resource ("Character/2", "Stamp/3") with its sprite.</summary>
		public static PrefabAvatar Art(string path)
		{
			return Set(Prefab(path).AddComponent<PrefabAvatar>(), "_Default", new Sprite { name = path });
		}

		/// <summary>Data of one part (or stamps), numbered from 1, one per rule, with their art.</summary>
		public static DataAvatar Avatars(AvatarParts part, params ReleaseData[] rules)
		{
			var data = ScriptableObject.CreateInstance<DataAvatar>();
			data.AvatarData = rules.Select((r, i) => new AvatarAsset { No = i + 1, AvatarParts = part, ReleaseData = r }).ToList();
			data.AvatarData.ForEach(x => Art(part + "/" + x.No));
			return data;
		}

		public static DataStamp Stamps(params ReleaseData[] rules)
		{
			var data = ScriptableObject.CreateInstance<DataStamp>();
			data.StampData = rules.Select((r, i) => new StampData { No = i + 1, ReleaseData = r }).ToList();
			data.StampData.ForEach(x => Art("Stamp/" + x.No));
			return data;
		}

		/// <summary>A list entry: a button with frame, thumbnail, equip mark, lock (image, count) and badge.</summary>
		public static GameObject Item<T>(string path) where T : CustomizeItem
		{
			var go = Prefab(path, typeof(Image), typeof(Button));
			var lockMark = Make("Lock", go.transform);
			var t = go.transform;
			Wire(go.AddComponent<T>(), "_ObjectFrame", Make("Frame", t, typeof(Image)), "_Thumbnail", Make("Thumbnail", t).transform,
				"_ObjectEquip", Make("Equip", t), "_ObjectLock", lockMark, "_ImageLock", Make("Image", lockMark.transform, typeof(Image)).GetComponent<Image>(),
				"_TextLock", Text("Count", lockMark.transform), "_ObjectBadge", Make("Badge", t));
			return go;
		}

		/// <summary>A list: content and decide button in the tab's root, its presenter beside it (it starts while the tab is hidden).</summary>
		public static T List<T>(Transform root, GameObject item, params object[] fields) where T : ItemPresenter
		{
			var decide = Button("Decide", root);
			Text("Text", decide.transform);
			Make("Coin", decide.transform);
			var wiring = new object[] { "_Parent", Make("Content", root).transform, "_PrefabItem", item, "_Decide", decide,
				"_Sprites", Nested(typeof(ItemPresenter), "Sprites") };
			return Add<T>(Make(typeof(T).Name, root.parent), wiring.Concat(fields).ToArray());
		}

		public static Button Decide(ItemPresenter list) { return (Button)Get(list, "_Decide"); }

		public static Button[] Entries(ItemPresenter list)
		{
			return ((Transform)Get(list, "_Parent")).GetComponentsInChildren<CustomizeItem>().Select(x => x.GetComponent<Button>()).ToArray();
		}
	}
}
