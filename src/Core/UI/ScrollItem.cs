/*
 * Marks an entry of a scrolling list and relays its states as UniRx streams. Selecting and
 * Selected push a Unit into subjects that OnSelecting and OnSelected create only when first asked
 * for, so a call made before any subscriber exists is dropped. The serialized settings are only
 * exposed through read-only getters, and AddImage builds a child image for subclasses.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace UnityGame.Core.UI
{
	/// <summary>
	/// ScrollRectEx に並べる項目。中央に止まっている間は Selecting、中央の項目を押すと Selected。
	/// </summary>
	public class ScrollItem : MonoBehaviour
	{
		/// 最初に中央へ持ってくる項目
		[SerializeField]
		private bool _FirstCursor = false;
		/// 中央から一つ離れるごとに小さくなる割合
		[SerializeField]
		private float _SideScaling = 0.2f;

		private Subject<Unit> _StreamSelecting;
		private Subject<Unit> _StreamSelected;

		public bool FirstCursor { get { return _FirstCursor; } }
		public float SideScaling { get { return _SideScaling; } }

		/// <summary>
		/// 中央に止まっている (止まっている間は毎フレーム呼ばれる)
		/// </summary>
		public void Selecting()
		{
			_StreamSelecting?.OnNext(Unit.Default);
		}

		/// <summary>
		/// 中央の項目が押された
		/// </summary>
		public void Selected()
		{
			_StreamSelected?.OnNext(Unit.Default);
		}

		public IObservable<Unit> OnSelecting()
		{
			return _StreamSelecting ?? (_StreamSelecting = new Subject<Unit>());
		}

		public IObservable<Unit> OnSelected()
		{
			return _StreamSelected ?? (_StreamSelected = new Subject<Unit>());
		}

		/// <summary>
		/// 画像を子に作って中央に置く。sprite が null でも空の Image を作る
		/// </summary>
		protected GameObject AddImage(Sprite sprite)
		{
			var go = new GameObject(sprite != null ? sprite.name : "Image");
			// With false, the new object keeps a zero local position and rotation and a unit scale
			// under the item, so it sits at the item's centre.
			go.transform.SetParent(transform, false);
			var image = go.AddComponent<Image>();
			image.sprite = sprite;
			image.SetNativeSize();
			// An Image without a sprite would draw a plain rectangle in its colour, so it stays
			// disabled until a sprite is given.
			image.enabled = sprite != null;
			return go;
		}
	}
}
