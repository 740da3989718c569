// Stand-in for Unity's coroutine types (Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame; see README).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _Seconds;
		public WaitForSeconds(float seconds) { _Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// A running coroutine: resumed by Host.Step after Update (or at the frame's end for WaitForEndOfFrame).
	public sealed class Coroutine : YieldInstruction
	{
		static readonly List<Coroutine> _Running = new List<Coroutine>();

		internal readonly MonoBehaviour _Owner;
		readonly Stack<IEnumerator> _Stack = new Stack<IEnumerator>();
		bool _Done;
		int _Frame;                 // frame of the last yield: it waits at least until the next one
		double _Until = -1;
		bool _EndOfFrame;
		Func<bool> _Until2;

		Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			_Owner = owner;
			_Stack.Push(routine);
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine(owner, routine);
			_Running.Add(c);
			c.Advance();
			return c;
		}

		void Advance()
		{
			_Until = -1;
			_EndOfFrame = false;
			_Until2 = null;
			while (_Stack.Count > 0 && !_Done)
			{
				var top = _Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Host.Report(e);
					Stop();
					return;
				}
				if (_Done) return;
				if (!moved)
				{
					_Stack.Pop();
					continue;
				}
				var y = top.Current;
				_Frame = Time.frameCount;
				if (y is IEnumerator nested) { _Stack.Push(nested); continue; }
				if (y is WaitForSeconds w) _Until = Time._Time + w._Seconds;
				else if (y is WaitForEndOfFrame) _EndOfFrame = true;
				else if (y is Coroutine c) _Until2 = () => c._Done;
				else if (y is AsyncOperation op) _Until2 = () => op.isDone;
				return;
			}
			Stop();
		}

		internal void Stop()
		{
			_Done = true;
			_Running.Remove(this);
		}

		bool Ready(bool endOfFrame)
		{
			if (_Done || _EndOfFrame != endOfFrame) return false;
			if (endOfFrame) return true;
			if (Time.frameCount <= _Frame) return false;
			if (_Until >= 0 && Time._Time + 1e-6 < _Until) return false;
			return _Until2 == null || _Until2();
		}

		internal static void RunAll(bool endOfFrame)
		{
			// After Update, one that waited for another that has just ended goes on in the same frame.
			for (bool any = true; any; any = any && !endOfFrame)
			{
				any = false;
				foreach (var c in _Running.ToArray()) if (c.Ready(endOfFrame)) { c.Advance(); any = true; }
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (var c in _Running.ToArray())
			{
				if (ReferenceEquals(c._Owner, owner)) c.Stop();
			}
		}

		internal static void Clear() { _Running.Clear(); }
	}
}
