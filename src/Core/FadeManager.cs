/*
 * Drives a full-screen CanvasGroup's alpha toward 1 for BlackOut or 0 for BlackIn, advancing by
 * the frame time in each Update and calling the callback once the target is reached; a new fade
 * starts from whatever alpha is showing now.
 */
using UnityEngine;
using UnityEngine.Events;

namespace UnityGame.Core
{
	/// <summary>
	/// 画面全体を覆う CanvasGroup の alpha で暗転する。
	/// BlackOut で黒くし、BlackIn で黒から明ける。終わったらコールバックを呼ぶ。
	/// </summary>
	public class FadeManager : Singleton<FadeManager>
	{
		[SerializeField]
		private CanvasGroup _CanvasGroup = null;

		private float _From;
		private float _To;
		private float _Sec;
		private float _Time;
		private UnityAction _Callback;

		/// <summary>
		/// フェード中かどうか
		/// </summary>
		public bool IsTransition { get; private set; }

		/// <summary>
		/// 画面が覆われているか (フェード中、または暗転したまま)
		/// </summary>
		public bool IsFading
		{
			get { return IsTransition || (_CanvasGroup != null && _CanvasGroup.alpha > 0f); }
		}

		private void Awake()
		{
			if (_CanvasGroup == null)
			{
				_CanvasGroup = GetComponentInChildren<CanvasGroup>(true);
			}
		}

		/// <summary>
		/// 黒から明ける
		/// </summary>
		public void BlackIn(float sec, UnityAction cb = null)
		{
			Fade(0f, sec, cb);
		}

		/// <summary>
		/// 黒くする
		/// </summary>
		public void BlackOut(float sec, UnityAction cb)
		{
			Fade(1f, sec, cb);
		}

		/// <summary>
		/// 今の alpha から to へ。途中のフェードは置き換え、そのコールバックは呼ばない
		/// </summary>
		private void Fade(float to, float sec, UnityAction cb)
		{
			// Without a CanvasGroup the start is taken as the opposite of the target, so BlackIn
			// counts from 1.
			_From = _CanvasGroup != null ? _CanvasGroup.alpha : 1f - to;
			_To = to;
			_Sec = sec;
			_Time = 0f;
			_Callback = cb;
			IsTransition = true;
			// A zero or negative length finishes at once, so the callback runs inside this call
			// instead of a later Update.
			if (sec <= 0f)
			{
				Step(0f);
			}
		}

		private void Update()
		{
			if (IsTransition)
			{
				Step(Time.deltaTime);
			}
		}

		private void Step(float deltaTime)
		{
			_Time += deltaTime;
			// Example: sec 0.5 and 0.25 s elapsed give rate 0.5, so alpha sits halfway between
			// start and target.
			var rate = _Sec > 0f ? Mathf.Clamp01(_Time / _Sec) : 1f;
			if (_CanvasGroup != null)
			{
				_CanvasGroup.alpha = Mathf.Lerp(_From, _To, rate);
			}
			if (rate >= 1f)
			{
				// コールバックの中で次のフェードを始めてもよいように先に終える
				IsTransition = false;
				var cb = _Callback;
				_Callback = null;
				cb?.Invoke();
			}
		}
	}
}
