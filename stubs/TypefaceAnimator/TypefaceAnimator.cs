// Stand-in for the TypefaceAnimator text-typing effect: only its progress clock (no glyphs are drawn).
using UnityEngine;
using UnityEngine.Events;

public class TypefaceAnimator : MonoBehaviour
{
	// Seconds the whole text takes to appear.
	public float duration = 1f;
	// 0 (nothing shown) to 1 (all shown); setting it to 1 while playing ends the play on the next frame.
	public float progress = 1f;
	public UnityEvent onStart = new UnityEvent();
	public UnityEvent onComplete = new UnityEvent();
	bool _IsPlaying;

	public void Play()
	{
		progress = 0f;
		_IsPlaying = true;
		onStart.Invoke();
	}

	void Update()
	{
		if (!_IsPlaying) return;
		progress = duration > 0f ? progress + Time.deltaTime / duration : 1f;
		if (progress < 1f) return;
		progress = 1f;
		_IsPlaying = false;
		onComplete.Invoke();
	}
}
