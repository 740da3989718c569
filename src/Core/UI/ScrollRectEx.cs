/*
 * Snaps a horizontal scroll view to evenly spaced items, shrinks each item by its distance from
 * the centred slot, and shows or hides the side arrows. Start reads the item pitch once from the
 * first item and the layout spacing. Each Update then eases the content toward a target slot,
 * clamps it to the scroll range and writes the position. Clicks and drag events feed that loop
 * through shared locals: clickIndex, selectIndex and isDrag. Start also sizes the content to fit
 * its children and, if there is a scrollbar, keeps it in step each LateUpdate.
 */
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityGame.Core.UI
{
	public class ScrollRectEx : ScrollRect
	{
		private const float Power = 25f;
		private const float CorrectionVelocity = 500f;
		private const float MinVelocity = 15f;

		protected override void Start()
		{
			base.Start();

			var items = content.GetComponentsInChildren<ScrollItem>().ToList();
			var isDrag = false;
			var selectIndex = 0;
			var clickIndex = items.FindIndex(x => x.FirstCursor);

			var layout = GetComponentInChildren<HorizontalLayoutGroup>();
			// Pitch between slots: an item 200 wide with spacing 20 gives 220, so slot i sits at x
			// = -220 * i. At least one ScrollItem must exist under content.
			var width = items.FirstOrDefault().GetComponent<RectTransform>().sizeDelta.x + layout.spacing;
			var sideScaling = items.FirstOrDefault().SideScaling;
			var arrowR = transform.Find("Arrow/Right")?.gameObject;
			var arrowL = transform.Find("Arrow/Left")?.gameObject;

			this.UpdateAsObservable().Subscribe(_ =>
			{
				var pos = content.anchoredPosition.x;
				// A pending click target wins; otherwise this is the nearest slot, e.g. x = -450 /
				// 220 = 2.05, which rounds to slot 2.
				var index = clickIndex >= 0 ? clickIndex : Mathf.RoundToInt(Mathf.Abs(content.anchoredPosition.x / width));
				var correctionPos = -width * index;

				if (!isDrag)
				{
					// 指をはなすと速度が始めにドバってでるのでそれが落ち着いてから実行
					if (Mathf.Abs(velocity.x) < CorrectionVelocity)
					{
						// ほぼ動かないなら強制移動
						if (Mathf.Abs(pos - correctionPos) <= MinVelocity)
						{
							// Settled: velocity is zeroed and the click target is cleared, so
							// later frames fall back to the nearest slot. This branch runs again
							// every frame while the content rests, so Selecting is called
							// repeatedly.
							velocity = Vector2.zero;
							pos = correctionPos;

							selectIndex = index;
							clickIndex = -1;
							items[selectIndex].Selecting();
						}
						// 影響を受ける
						else
						{
							var diff = correctionPos - pos;
							// Frame-rate scaled ease that closes diff * deltaTime * 25 of the gap,
							// about 42% per frame at 60 fps.
							pos += diff * Time.deltaTime * Power;
						}
					}
				}

				// Leftmost limit: 5 items at pitch 220 give -880. Clamping here also overrides
				// drag and inertia.
				var max = -(items.Count - 1) * width;
				if (pos >= 0f)
				{
					pos = 0f;
					velocity = Vector2.zero;
				}
				else if (pos <= max)
				{
					pos = max;
					velocity = Vector2.zero;
				}

				content.SetAnchoredPositionX(pos);

				arrowL?.SetActive(index > 0 && selectIndex > 0);
				arrowR?.SetActive(index < items.Count - 1);
			});

			items.ForEach(x =>
			{
				var i = items.IndexOf(x);
				var p = -width * i;
				// One click does different things by state: on an unselected item it only sets the
				// snap target, and on the selected item it confirms it.
				x.GetComponent<Button>().OnClickAsObservable().Where(_ => selectIndex != i).Subscribe(_ =>
				{
					clickIndex = i;
				});
				x.GetComponent<Button>().OnClickAsObservable().Where(_ => selectIndex == i).Subscribe(_ =>
				{
					x.Selected();
				});

				content.ObserveEveryValueChanged(y => y.anchoredPosition.x).Subscribe(posX =>
				{
					// Linear falloff: at p = -220, posX = -110 and sideScaling 0.2, scale = 1 -
					// 0.5 * 0.2 = 0.9.
					var scale = 1f - Mathf.Abs(p - posX) / width * sideScaling;
					x.transform.localScale = Vector3.one * scale;
				});
			});

			this.OnBeginDragAsObservable().Subscribe(_ => isDrag = true);
			this.OnEndDragAsObservable().Subscribe(_ => isDrag = false);

			// Content width is the sum of all child widths, plus left and right padding, plus one
			// spacing per gap.
			var wid = Enumerable.Range(0, content.childCount).Select(x => content.GetChild(x).GetComponent<RectTransform>())
				.Sum(x => x.sizeDelta.x);
			wid += layout.padding.left + layout.padding.right + (content.childCount - 1) * layout.spacing;

			var con = GetComponentsInChildren<RectTransform>().Where(x => x.name.Equals("Content")).FirstOrDefault();
			var v = con.sizeDelta;
			v.x = wid;
			con.sizeDelta = v;

			var bar = GetComponentInChildren<Scrollbar>();
			if (bar)
			{
				var canvasScaler = GetComponentInParent<CanvasScaler>();
				// Thumb size is the reference width over that width plus the total item length.
				bar.size = canvasScaler.referenceResolution.x / (canvasScaler.referenceResolution.x + items.Count * width + (items.Count - 1) * layout.spacing);

				this.LateUpdateAsObservable().Subscribe(_ => 
				{
					float scrollRange = (items.Count - 1) * width;
					// Maps the offset 0..(count-1)*width onto 0..1, clamped by InverseLerp.
					bar.value = Mathf.InverseLerp(0f, scrollRange, Mathf.Abs(content.anchoredPosition.x));
				});
			}
		}
	}
}
