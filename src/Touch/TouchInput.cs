using System;
using UniRx;
using UnityEngine;

namespace UnityGame.Touch
{
	/// <summary>
	/// Turns the touch (Unity's mouse input) into gestures: a press moved past a distance is a
	/// swipe that way, a press held past a time is a long tap (raised every frame while it stays
	/// held), a press let go before either is a tap; every held frame is also a drag.
	/// </summary>
	public class TouchInput : MonoBehaviour
		, IObservableSwipeUp
		, IObservableSwipeDown
		, IObservableSwipeRight
		, IObservableSwipeLeft
		, IObservableTouchUp
		, IObservableLongTap
		, IObservableDragStart
		, IObservableDrag
	{
		// スワイプとみなす距離(ピクセル)
		[SerializeField]
		private float _SwipeDistance = 50.0f;

		// 長押しとみなす秒数
		[SerializeField]
		private float _LongTapSec = 0.5f;

		// ドラッグ位置の倍率(ピクセルから地面の単位へ)
		[SerializeField]
		private float _DragScale = 0.01f;

		private Subject<Unit> _StreamUp = new Subject<Unit>();
		private Subject<Unit> _StreamDown = new Subject<Unit>();
		private Subject<Unit> _StreamRight = new Subject<Unit>();
		private Subject<Unit> _StreamLeft = new Subject<Unit>();
		private Subject<Vector3> _StreamTouchUp = new Subject<Vector3>();
		private Subject<Vector3> _StreamLongTap = new Subject<Vector3>();
		private Subject<Vector3> _StreamDragStart = new Subject<Vector3>();
		private Subject<Vector3> _StreamDrag = new Subject<Vector3>();

		// 押している最中か
		private bool _IsPress;
		// このタッチがスワイプか長押しになったか
		private bool _IsGesture;
		private bool _IsLong;
		private Vector3 _StartPos;
		private float _StartTime;

		private void Update()
		{
			var pos = Input.mousePosition;

			if (Input.GetMouseButtonDown(0))
			{
				_IsPress = true;
				_IsGesture = false;
				_IsLong = false;
				_StartPos = pos;
				_StartTime = Time.time;
				_StreamDragStart.OnNext(ToGround(pos));
			}

			if (!_IsPress) return;

			// The release frame is still judged, so a quick flick pressed and let go between two
			// frames is a swipe.
			var release = Input.GetMouseButtonUp(0) || !Input.GetMouseButton(0);
			var move = pos - _StartPos;

			if (!_IsGesture && move.magnitude >= _SwipeDistance)
			{
				_IsGesture = true;
				Swipe(move);
			}
			else if (!_IsGesture && !release && Time.time - _StartTime >= _LongTapSec)
			{
				_IsGesture = true;
				_IsLong = true;
			}

			if (_IsLong && !release)
			{
				_StreamLongTap.OnNext(pos);
			}

			if (release)
			{
				_IsPress = false;
				if (!_IsGesture)
				{
					_StreamTouchUp.OnNext(pos);
				}
			}
			else
			{
				_StreamDrag.OnNext(ToGround(pos));
			}
		}

		/// <summary>
		/// The larger axis of the move decides the swipe.
		/// </summary>
		private void Swipe(Vector3 move)
		{
			if (Mathf.Abs(move.y) >= Mathf.Abs(move.x))
			{
				(move.y > 0 ? _StreamUp : _StreamDown).OnNext(Unit.Default);
			}
			else
			{
				(move.x > 0 ? _StreamRight : _StreamLeft).OnNext(Unit.Default);
			}
		}

		/// <summary>
		/// Screen x goes to world x and screen y to world z, so a drag moves along the stage.
		/// </summary>
		private Vector3 ToGround(Vector3 pos)
		{
			return new Vector3(pos.x, 0.0f, pos.y) * _DragScale;
		}

		IObservable<Unit> IObservableSwipeUp.OnSwipeUp() => _StreamUp;
		IObservable<Unit> IObservableSwipeDown.OnSwipeDown() => _StreamDown;
		IObservable<Unit> IObservableSwipeRight.OnSwipeRight() => _StreamRight;
		IObservable<Unit> IObservableSwipeLeft.OnSwipeLeft() => _StreamLeft;
		IObservable<Vector3> IObservableTouchUp.OnTouchUp() => _StreamTouchUp;
		IObservable<Vector3> IObservableLongTap.OnLongTap() => _StreamLongTap;
		IObservable<Vector3> IObservableDragStart.OnDragStart() => _StreamDragStart;
		IObservable<Vector3> IObservableDrag.OnDrag() => _StreamDrag;
	}
}
