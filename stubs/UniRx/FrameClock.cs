// Stand-in for UniRx's main-thread scheduler and frame dispatcher: a frame clock driven by UnityEngine.Host.
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Runtime.ExceptionServices;
using System.Reactive.Disposables;
using UnityEngine;

namespace UniRx
{
	// Time-based operators schedule here: a HistoricalScheduler advanced to Time.time on Host.Ticking, so they fire
	// inside frame steps. Work asked for "now" runs at this frame's Ticking. Once-a-frame work (DelayFrame, value
	// polls, waits on AsyncOperation) runs on Ticking too. Host.Resetting drops everything for a fresh clock.
	internal sealed class FrameClock : IScheduler
	{
		static readonly DateTimeOffset Origin = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

		public static FrameClock Instance { get; private set; } = new FrameClock();

		static FrameClock()
		{
			Host.Ticking += () => Instance.Tick();
			Host.Resetting += () => Instance = new FrameClock();
		}

		sealed class Poll
		{
			public Func<bool> Step;
			public bool Done;
		}

		readonly HistoricalScheduler _Clock = new HistoricalScheduler(Origin);
		readonly List<Poll> _Polls = new List<Poll>();

		public DateTimeOffset Now => Origin + TimeSpan.FromSeconds(Time.time);

		// Calls step once a frame, from the next Ticking on, until it returns false or the result is disposed.
		public IDisposable EveryFrame(Func<bool> step)
		{
			var poll = new Poll { Step = step };
			_Polls.Add(poll);
			return Disposable.Create(() => poll.Done = true);
		}

		// Calls action at the Ticking of the frame `frames` frames after this one (Time.frameCount counts steps).
		public IDisposable AfterFrames(int frames, Action action)
		{
			var due = Time.frameCount + frames;
			return EveryFrame(() => {
				if (Time.frameCount < due) { return true; }
				action();
				return false;
			});
		}

		void Tick()
		{
			var now = Now;
			if (now > _Clock.Now) {
				try { _Clock.AdvanceTo(now); }
				catch { _Clock.Stop(); throw; }
			}
			// A step that throws is dropped; the first error goes on to the host once every step has run.
			Exception error = null;
			foreach (var poll in _Polls.ToArray()) {
				try {
					if (!poll.Done && !poll.Step()) { poll.Done = true; }
				} catch (Exception e) {
					poll.Done = true;
					error = error ?? e;
				}
			}
			_Polls.RemoveAll(x => x.Done);
			if (error != null) { ExceptionDispatchInfo.Capture(error).Throw(); }
		}

		public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
		{
			return Schedule(state, Now, action);
		}

		public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
		{
			return Schedule(state, Now + (dueTime < TimeSpan.Zero ? TimeSpan.Zero : dueTime), action);
		}

		public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
		{
			return _Clock.ScheduleAbsolute(state, dueTime, (_, s) => action(this, s));
		}
	}
}
