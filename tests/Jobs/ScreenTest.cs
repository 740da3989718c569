/*
 * Tests the screen-fitting components, the loading spinner and the snapping carousel. Each test
 * builds a small hierarchy, lets frames run, then checks positions, scales, rotation or active
 * state. The Rect and Drag helpers build rects of a fixed size and replay a pointer drag frame by
 * frame.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGame.App;
using UnityGame.App.Presenter;
using UnityGame.Core.UI;
using UnityGame.Utility.Adjuster;
using Xunit;

namespace Tests.Jobs
{
	public class ScreenTest : GameTest
	{
		/// <summary>Plays a part of the screen that loads (Standby, LobbyFrame).</summary>
		class Source : MonoBehaviour, ILoading
		{
			/// <summary>
			/// The test pushes true and false here to start and stop loading by hand.
			/// </summary>
			public readonly Subject<bool> Busy = new Subject<bool>();
			public IObservable<bool> OnStreamLoading() { return Busy; }
		}

		/// <summary>
		/// Every rect is 640 wide, centred on x, so only y and height vary between the rects a test
		/// checks.
		/// </summary>
		static RectTransform Rect(Transform parent, float y, float height = 100)
		{
			var rect = (RectTransform)Make("Rect", parent, typeof(RectTransform)).transform;
			rect.anchoredPosition = new Vector2(0, y);
			rect.sizeDelta = new Vector2(640, height);
			return rect;
		}

		/// <summary>iPhone 4 keeps the editor's layout, a 16:9 phone lifts the footers, a tall one also keeps off its notch and home bar.</summary>
		[Theory]
		[InlineData(640, 960, 1f, 500f, -500f, 0f, 1000f, 0f, 0f)]
		[InlineData(750, 1334, 1f, 500f, -500f, 0f, 1000f, 250f, 350f)]
		[InlineData(1125, 2436, 0f, 450f, -461f, -11f, 911f, 343.66f, 454.97f)]
		public void TheScreenFittersPlaceTheLayoutForEachScreenShape(int width, int height, float match, float header, float footer,
			float panelY, float panelHeight, float anchorFooterY, float layoutY)
		{
			// The resolution sets the screen shape each case checks; 640x960 is the case where no
			// value moves.
			Screen.SetResolution(width, height, true);
			var canvas = Make("Canvas", null, typeof(RectTransform), typeof(CanvasScaler)).transform;
			// Starting at 1 lets the tall case show that CanvasAspectSetter lowered it to 0, while
			// the other two cases keep 1.
			canvas.GetComponent<CanvasScaler>().matchWidthOrHeight = 1f;
			canvas.gameObject.AddComponent<CanvasAspectSetter>();
			// Header at 500, footer at -500, and a panel at 0 with height 1000. On 1125x2436 they
			// become 450, -461, and -11 with height 911.
			var safe = new[] { Rect(canvas, 500), Rect(canvas, -500), Rect(canvas, 0, 1000) };
			safe[0].gameObject.AddComponent<SafeAreaSetter>();
			safe[1].gameObject.AddComponent<SafeAreaSetter>();
			// Only the panel has _IsScaling set, so only its height changes, from 1000 to 911 in
			// the tall case.
			Add<SafeAreaSetter>(safe[2].gameObject, "_IsScaling", true);
			var buttons = Rect(canvas, 0).gameObject.AddComponent<AnchorFooter>().GetComponent<RectTransform>();
			var menu = Rect(canvas, 0).gameObject.AddComponent<LayoutSetter>().GetComponent<RectTransform>();
			Frames(1);

			Assert.Equal(match, canvas.GetComponent<CanvasScaler>().matchWidthOrHeight);
			Assert.Equal(new[] { header, footer, panelY }, safe.Select(x => x.anchoredPosition.y));
			Assert.Equal(panelHeight, safe[2].sizeDelta.y);
			// The anchor and layout values are fractional, such as 343.66, so they are compared to
			// two decimals.
			Assert.Equal(anchorFooterY, buttons.anchoredPosition.y, 2);
			Assert.Equal(layoutY, menu.anchoredPosition.y, 2);
			NoErrors();
		}

		[Fact]
		public void TheLoadingSpinnerShowsAndTurnsOnlyWhileItsSourceLoads()
		{
			var source = Make("Standby").AddComponent<Source>();
			var bg = Make("Spinner");
			// The spinner starts hidden, so seeing it active shows that Loading turned it on.
			bg.SetActive(false);
			Add<Loading>(Make("Loading"), "_StreamObject", source.gameObject, "_Bg", bg, "_Speed", -300f);
			Frames(2);
			source.Busy.OnNext(true);
			Frames(30);
			Assert.True(bg.activeSelf);
			// At -300 degrees per second, half a second turns it -150 degrees, which the Euler
			// angle reports as 210.
			Assert.Equal(210f, bg.transform.localEulerAngles.z, 1);
			source.Busy.OnNext(false);
			Frames(10);
			Assert.False(bg.activeSelf);
			// The angle still reads 210 after loading ends, so the spinner stopped turning when it
			// was hidden.
			Assert.Equal(210f, bg.transform.localEulerAngles.z, 1);
		}

		static void Drag(ScrollRect scroll, float dx, int frames)
		{
			// One event is reused for every frame, so each OnDrag moves by the same dx.
			var data = new PointerEventData(EventSystem.current) { delta = new Vector2(dx, 0) };
			ExecuteEvents.Execute<IBeginDragHandler>(scroll.gameObject, data, (h, e) => h.OnBeginDrag(data));
			for (var i = 0; i < frames; i++) { scroll.OnDrag(data); Frames(1); }
			ExecuteEvents.Execute<IEndDragHandler>(scroll.gameObject, data, (h, e) => h.OnEndDrag(data));
		}

		[Fact]
		public void TheCarouselSnapsToAnItemAndSelectsOnlyTheCentreOne()
		{
			var go = Make("Carousel");
			// The carousel stays inactive until the items and content are wired, so ScrollRectEx
			// starts with everything in place.
			go.SetActive(false);
			var content = Make("Content", go.transform, typeof(RectTransform), typeof(HorizontalLayoutGroup)).GetComponent<RectTransform>();
			// Each item is 300 wide with 20 spacing, so items sit 320 apart: item 0 at 0, item 1
			// at -320, item 2 at -640.
			content.GetComponent<HorizontalLayoutGroup>().spacing = 20;
			var items = Enumerable.Range(0, 3).Select(i => Add<ScrollItem>(Make("Item", content, typeof(Image), typeof(Button)), "_FirstCursor", i == 1)).ToArray();
			items.ToList().ForEach(x => x.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 300));
			var selected = new int[3];
			// Copying i gives each subscription its own index; without the copy, every lambda
			// would count into selected[3].
			for (var i = 0; i < 3; i++) { var n = i; items[i].OnSelected().Subscribe(_ => selected[n]++); }
			var settled = false;
			items[1].OnSelecting().Subscribe(_ => settled = true);
			var scroll = go.AddComponent<ScrollRectEx>();
			scroll.content = content;
			go.SetActive(true);

			// It starts on the first-cursor item, its neighbours smaller.
			Until(() => settled);
			// -320 is one step of 300 + 20, which puts item 1 in the centre.
			Assert.Equal(-320f, content.anchoredPosition.x);
			Assert.Equal(new[] { 0.8f, 1f, 0.8f }, items.Select(x => (float)Math.Round(x.transform.localScale.x, 3)));

			// A tapped side item comes to the centre; only the centre one is selected.
			Click(items[2].GetComponent<Button>());
			Until(() => content.anchoredPosition.x == -640f);
			// The first tap only brings item 2 to the centre; only this second tap, on the centred
			// item, counts as a selection.
			Click(items[2].GetComponent<Button>());
			Assert.Equal(new[] { 0, 0, 1 }, selected);

			// A short drag settles back on the nearest item; a long one stops at the first.
			Drag(scroll, 10, 5);
			Until(() => content.anchoredPosition.x == -640f);
			// 6 frames of 200 give 1200, past the first item, so the content stops at 0.
			Drag(scroll, 200, 6);
			Until(() => content.anchoredPosition.x == 0f);
			// The extra frames check that it stays at 0 and does not bounce.
			Frames(30);
			Assert.Equal(0f, content.anchoredPosition.x);
			NoErrors();
		}
	}
}
