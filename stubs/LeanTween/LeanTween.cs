// Stand-in for the LeanTween tween library (LeanTween, LTDescr): plain tweens stepped on the stand-in frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class LeanTween
{
	/// <summary>
	/// This list has no size limit, whereas LeanTween itself keeps a fixed pool of tweens, 400 by
	/// default, and refuses new ones once it is full.
	/// </summary>
	static readonly List<LTDescr> _Tweens = new List<LTDescr>();

	static LeanTween()
	{
		Host.Ticking += Update;
		Host.Resetting += () => _Tweens.Clear();
	}

	public static LTDescr alphaCanvas(CanvasGroup group, float to, float time)
	{
		return Add(group.gameObject, time, () =>
		{
			var from = group.alpha;
			return r => group.alpha = from + (to - from) * r;
		});
	}

	// Sprites and UI graphics of the object and its children.
	public static LTDescr alpha(GameObject obj, float to, float time)
	{
		return Add(obj, time, () =>
		{
			var sprites = obj.GetComponentsInChildren<SpriteRenderer>(true);
			var graphics = obj.GetComponentsInChildren<Graphic>(true);
			var from = sprites.Length > 0 ? sprites[0].color.a : graphics.Length > 0 ? graphics[0].color.a : 1f;
			return r =>
			{
				var a = from + (to - from) * r;
				foreach (var s in sprites) { var c = s.color; c.a = a; s.color = c; }
				foreach (var g in graphics) { var c = g.color; c.a = a; g.color = c; }
			};
		});
	}

	public static LTDescr alpha(RectTransform rect, float to, float time)
	{
		return alpha(rect.gameObject, to, time);
	}

	public static LTDescr scale(GameObject obj, Vector3 to, float time)
	{
		return Add(obj, time, () =>
		{
			var from = obj.transform.localScale;
			return r => obj.transform.localScale = from + (to - from) * r;
		});
	}

	public static LTDescr scale(RectTransform rect, Vector3 to, float time)
	{
		return scale(rect.gameObject, to, time);
	}

	public static LTDescr move(GameObject obj, Vector3 to, float time)
	{
		return Add(obj, time, () =>
		{
			var from = obj.transform.position;
			return r => obj.transform.position = from + (to - from) * r;
		});
	}

	public static LTDescr moveLocalY(GameObject obj, float to, float time)
	{
		return Add(obj, time, () =>
		{
			var from = obj.transform.localPosition.y;
			return r =>
			{
				var p = obj.transform.localPosition;
				p.y = from + (to - from) * r;
				obj.transform.localPosition = p;
			};
		});
	}

	// Each angle turns the short way round to its target.
	public static LTDescr rotateLocal(GameObject obj, Vector3 to, float time)
	{
		return Add(obj, time, () =>
		{
			var from = obj.transform.localEulerAngles;
			var by = new Vector3(Turn(from.x, to.x), Turn(from.y, to.y), Turn(from.z, to.z));
			return r => obj.transform.localEulerAngles = r >= 1f ? to : from + by * r;
		});
	}

	// Reports each value through setOnUpdate.
	public static LTDescr value(float from, float to, float time)
	{
		LTDescr d = null;
		d = Add(null, time, () => r => d._OnUpdate?.Invoke(from + (to - from) * r));
		return d;
	}

	public static void cancel(GameObject obj)
	{
		foreach (var d in _Tweens)
		{
			if (ReferenceEquals(d._Owner, obj)) d._Done = true;
		}
		_Tweens.RemoveAll(x => x._Done);
	}

	public static void cancel(RectTransform rect)
	{
		cancel(rect.gameObject);
	}

	public static void cancelAll()
	{
		foreach (var d in _Tweens) d._Done = true;
		_Tweens.Clear();
	}

	static float Turn(float from, float to)
	{
		var d = Mathf.Repeat(to - from, 360f);
		return d > 180f ? d - 360f : d;
	}

	static LTDescr Add(GameObject owner, float time, Func<Action<float>> begin)
	{
		var d = new LTDescr { _Owner = owner, _Time = time, _Begin = begin };
		_Tweens.Add(d);
		return d;
	}

	// Tweens made during this pass start on the next frame.
	static void Update()
	{
		foreach (var d in _Tweens.ToArray())
		{
			if (d._Done) continue;
			if (!ReferenceEquals(d._Owner, null) && d._Owner == null)
			{
				d._Done = true;
				continue;
			}
			d.Step(d._IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
		}
		_Tweens.RemoveAll(x => x._Done);
	}
}

public class LTDescr
{
	internal GameObject _Owner;
	internal float _Time;
	internal Func<Action<float>> _Begin;
	internal Action<float> _Apply;
	internal Action<float> _OnUpdate;
	internal bool _Done;
	internal bool _IgnoreTimeScale;
	Action _OnComplete;
	Action<object> _OnCompleteArg;
	float _Delay;
	float _Passed;
	int _PingPongs;
	bool _EaseInCirc;

	public LTDescr setOnComplete(Action onComplete) { _OnComplete = onComplete; return this; }
	// The argument is the complete parameter, which nothing sets: null.
	public LTDescr setOnComplete(Action<object> onComplete) { _OnCompleteArg = onComplete; return this; }
	public LTDescr setOnUpdate(Action<float> onUpdate) { _OnUpdate = onUpdate; return this; }
	public LTDescr setDelay(float delay) { _Delay = delay; return this; }
	public LTDescr setEaseInCirc() { _EaseInCirc = true; return this; }
	// There and back, the given number of times; it ends where it began.
	public LTDescr setLoopPingPong(int loops) { _PingPongs = loops; return this; }
	public LTDescr setIgnoreTimeScale(bool ignore) { _IgnoreTimeScale = ignore; return this; }

	internal void Step(float dt)
	{
		_Passed += dt;
		if (_Passed < _Delay) return;
		// The start values are read when the tween begins, after its delay.
		if (_Apply == null) _Apply = _Begin();
		var end = _PingPongs > 0 ? _PingPongs * 2f : 1f;
		var t = _Time > 0f ? (_Passed - _Delay) / _Time : end;
		var done = t >= end;
		if (done) t = end;
		var r = _PingPongs > 0 ? Mathf.Repeat(t, 2f) : t;
		if (r > 1f) r = 2f - r;
		if (_EaseInCirc) r = 1f - (float)Math.Sqrt(1f - r * r);
		_Apply(r);
		if (!done) return;
		_Done = true;
		_OnComplete?.Invoke();
		_OnCompleteArg?.Invoke(null);
	}
}
