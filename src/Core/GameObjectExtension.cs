/*
 * Extension helpers on GameObject: component getters that give null when the component is missing,
 * name lookups over the hierarchy, and setters that spread active state or layer to children.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityGame.Core
{
	/// <summary>
	/// GameObject の便利メソッド
	/// </summary>
	public static class GameObjectExtension
	{
		public static Button GetButton(this GameObject self)
		{
			return self.GetComponent<Button>();
		}

		public static Text GetText(this GameObject self)
		{
			return self.GetComponent<Text>();
		}

		public static Image GetImage(this GameObject self)
		{
			return self.GetComponent<Image>();
		}

		/// <summary>
		/// 子 (自分も含む) の Text。ボタンのラベルなど
		/// </summary>
		public static Text GetChildText(this GameObject self)
		{
			// includeInactive is left false, so inactive objects are skipped and the first active
			// Text found is returned.
			return self.GetComponentInChildren<Text>();
		}

		public static RectTransform GetRectTransform(this GameObject self)
		{
			return self.GetComponent<RectTransform>();
		}

		public static SpriteRenderer GetSpriteRenderer(this GameObject self)
		{
			return self.GetComponent<SpriteRenderer>();
		}

		/// <summary>
		/// 自分と子孫から名前で探す (非アクティブも含む、近い階層から)。なければ null
		/// </summary>
		public static GameObject FindEx(this GameObject self, string name)
		{
			return self.name == name ? self : self.FindObject(name);
		}

		/// <summary>
		/// 子孫から名前で探す (非アクティブも含む、近い階層から)。なければ null
		/// </summary>
		public static GameObject FindObject(this GameObject self, string name)
		{
			// Breadth-first search: each level is checked before the next, so with duplicate names
			// the shallowest match wins, and among siblings the lowest index.
			var queue = new System.Collections.Generic.Queue<Transform>();
			queue.Enqueue(self.transform);
			while (queue.Count > 0)
			{
				var parent = queue.Dequeue();
				for (int i = 0; i < parent.childCount; i++)
				{
					// GetChild also returns inactive children, so hidden objects are found too.
					var child = parent.GetChild(i);
					if (child.name == name)
					{
						return child.gameObject;
					}
					queue.Enqueue(child);
				}
			}
			return null;
		}

		/// <summary>
		/// 直下の子をすべて表示/非表示にする
		/// </summary>
		public static void SetActiveChild(this GameObject self, bool active)
		{
			// Only direct children change; the object itself and deeper levels keep their own
			// active flags.
			for (int i = 0; i < self.transform.childCount; i++)
			{
				self.transform.GetChild(i).gameObject.SetActive(active);
			}
		}

		/// <summary>
		/// 自分と子孫すべてのレイヤーを変える
		/// </summary>
		public static void SetLayer(this GameObject self, int layer)
		{
			self.layer = layer;
			for (int i = 0; i < self.transform.childCount; i++)
			{
				// Recursion covers the whole subtree depth-first; each call sets its own layer
				// before visiting its children.
				self.transform.GetChild(i).gameObject.SetLayer(layer);
			}
		}
	}
}
