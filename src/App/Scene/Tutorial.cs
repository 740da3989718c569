/*
 * Drives the first-play tutorial as one coroutine of steps. Each step pushes a move direction or
 * shot flag to OnMove/OnShot subscribers, points the cursor animator, and waits for an observable
 * condition. Those conditions are player speed past 0.1 on an axis, a trigger hit on a named
 * object, or a block group fully deactivated. Message windows show localized pages that the player
 * taps through. At the end it saves IsTutorial, which sends later battle clicks on the title
 * screen straight to the lobby. It then returns to Top, passing any requested next scene along.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityGame.App.Action;
using UnityGame.App.Action.Player;
using UnityGame.App.Manager;
using UnityGame.Core;
using UnityGame.Utility;
using UnityGame.Ad;

namespace UnityGame.App.Scene
{
public class Tutorial : Base
{
	[SerializeField]
	private UnityEngine.Animator _AnimatorCursor = null;
	[SerializeField]
	private GameObject[] _Blocks1 = null;
	[SerializeField]
	private GameObject[] _Blocks2 = null;
	[SerializeField]
	private GameObject[] _MessageWindow = null;

	/// <summary>
	/// Created only when OnMove/OnShot is first called; until then the ?. calls below drop their
	/// events.
	/// </summary>
	private Subject<bool> _StreamShot = null;
	private Subject<TutorialMove> _StreamMove = null;

	public class SceneParam
	{
		public System.Type SceneType { get; set; }
	}

	void Start()
	{
		StartCoroutine(StartTutorial());
		AdBanner.Hide();
	}

	private IEnumerator StartTutorial()
	{
		var player = GameObject.FindWithTag("Player1");
		var streamCollision = player.OnTriggerEnterAsObservable();
		// Emits the player's speed vector; the steps below wait on its x or z part passing 0.1.
		var streamMover = player.GetComponent<IMover>().OnSpeed();

		var idAnimDir = UnityEngine.Animator.StringToHash("Dir");
		var idAnimOn = UnityEngine.Animator.StringToHash("On");

		_AnimatorCursor.gameObject.SetActive(true);
		FadeManager.Instance.BlackIn(0.5f);
		yield return new WaitForSeconds(1.0f);
		yield return PlayText(1, 0);
		_StreamMove?.OnNext(TutorialMove.Up);
		_AnimatorCursor.SetInteger(idAnimDir, 0);
		// Forward movement is read from z, rightward from x.
		yield return streamMover
			.Where(x => x.z > 0.1f)
			.First()
			.ToYieldInstruction();
		_AnimatorCursor.SetInteger(idAnimDir, -1);
		// Waits until the player enters a trigger on an object named "1"; steps 2 to 4 follow the
		// same pattern with their own names.
		yield return streamCollision
			.Where(x => x.gameObject.name.Equals("1"))
			.First()
			.ToYieldInstruction();
		yield return new WaitForSeconds(0.3f);
		_StreamMove?.OnNext(TutorialMove.Stop);

		_StreamMove?.OnNext(TutorialMove.Right);
		_AnimatorCursor.SetInteger(idAnimDir, 2);
		yield return streamMover
			.Where(x => x.x > 0.1f)
			.First()
			.ToYieldInstruction();
		_AnimatorCursor.SetInteger(idAnimDir, -1);
		yield return streamCollision
			.Where(x => x.gameObject.name.Equals("2"))
			.First()
			.ToYieldInstruction();
		yield return PlayText(2, 1);
		_StreamMove?.OnNext(TutorialMove.Stop);
		_StreamShot?.OnNext(true);
		_AnimatorCursor.SetInteger(idAnimDir, -1);
		_AnimatorCursor.SetBool(idAnimOn, true);
		// Polls each frame until every object in _Blocks1 is inactive.
		yield return this
			.UpdateAsObservable()
			.Where(_ => !_Blocks1.Any(x => x.activeSelf))
			.First()
			.ToYieldInstruction();

		_StreamMove?.OnNext(TutorialMove.Right);
		_StreamShot?.OnNext(false);
		_AnimatorCursor.SetInteger(idAnimDir, 2);
		_AnimatorCursor.SetBool(idAnimOn, false);
		yield return streamMover
			.Where(x => x.x > 0.1f)
			.First()
			.ToYieldInstruction();
		_AnimatorCursor.SetInteger(idAnimDir, -1);
		yield return streamCollision
			.Where(x => x.gameObject.name.Equals("3"))
			.First()
			.ToYieldInstruction();
		_StreamShot?.OnNext(false);
		_StreamMove?.OnNext(TutorialMove.Stop);
		_AnimatorCursor.SetBool(idAnimOn, false);
		yield return PlayText(3, 1);
		_StreamShot?.OnNext(true);

		_StreamMove?.OnNext(TutorialMove.Right);
		// Right is sent and then Left within the same frame.
		_StreamMove?.OnNext(TutorialMove.Left);
		_AnimatorCursor.SetInteger(idAnimDir, 2);
		_AnimatorCursor.SetBool(idAnimOn, true);
		yield return this
			.UpdateAsObservable()
			.Where(_ => !_Blocks2.Any(x => x.activeSelf))
			.First()
			.ToYieldInstruction();
		_AnimatorCursor.SetInteger(idAnimDir, 2);
		_AnimatorCursor.SetBool(idAnimOn, false);
		yield return streamCollision
			.Where(x => x.gameObject.name.Equals("4"))
			.First()
			.ToYieldInstruction();

		// Saved before leaving, so the title screen's battle button skips the tutorial from now
		// on.
		SaveManager.Instance.Config.IsTutorial = true;
		SaveManager.Instance.Save();

		System.Type to = null;
		// A SceneParam target is forwarded to Top, whose Showed handler then moves on to it.
		if(_Param is SceneParam)
		{
			to = (_Param as SceneParam).SceneType;
		}
		FadeManager.Instance.BlackOut(0.5f, () =>
				{
				if(to != null)
				{
				SceneManager.Instance.Change(typeof(Top).Name, true, new Top.SceneParam(){SceneType = to}, 0.25f);
				}
				else
				{
				SceneManager.Instance.Change(typeof(Top).Name, true, null, 0.25f);
				}
				});
	}

	/* 説明の表示を行う */
	private IEnumerator PlayText(int textNo, int posIndex)
	{
		// 表示内容を取得
		var texts = GetTexts(textNo);
		// posIndex selects which message window to use; the window must contain TypefaceAnimator,
		// Text and CanvasGroup children.
		_MessageWindow[posIndex].SetActive(true);
		var anim = _MessageWindow[posIndex].GetComponentInChildren<TypefaceAnimator>();
		var text = _MessageWindow[posIndex].GetComponentInChildren<Text>();
		var cg =  _MessageWindow[posIndex].GetComponentInChildren<CanvasGroup>();

		bool isComplete = false;
		int index = 0;
		bool isLoop = true;

		// 表記完了でフラグを立てる
		anim.onStart.AddListener(() => isComplete = false);
		// isComplete decides whether a tap finishes the current page or advances to the next one.
		anim.onComplete.AddListener(() => isComplete = true);

		// テキストをセットして再生する
		UnityAction setText = () =>
		{
			text.text = texts[index++];
			// Typing speed is 0.1 seconds per character: a 20-character page takes 2 seconds.
			anim.duration = text.text.Length * 0.1f;
			anim.Play();
		};

		cg.alpha = 0;
		LeanTween.alphaCanvas(cg, 1, 0.5f);
		setText();

		// タップで進める
		bool isTapping = Input.GetMouseButtonDown(0) || Input.GetMouseButton(0);
		while(isLoop)
		{
			if(Input.GetMouseButtonUp(0))
			{
				if(isTapping)
				{
					// 長押しの場合は何もしない
					isTapping = false;
				}
				else if(isComplete)
				{
					// 最後まで再生したら次へ
					if(index < texts.Count)
					{
						setText();
					}
					// 終了
					else
					{
						// After the last page the window fades out, and the loop ends only when
						// that fade completes.
						LeanTween.alphaCanvas(cg, 0, 0.5f)
							.setIgnoreTimeScale(true)
							.setOnComplete(() =>
								{
								// Stops every LeanTween tween in the scene, not just this fade.
								LeanTween.cancelAll();
								isLoop = false;
								});
					}
				}
				else
				{
					// Tapping mid-animation jumps straight to the fully typed page instead of
					// advancing.
					anim.progress = 1;
				}
			}
			yield return null;
		}
		anim.onStart.RemoveAllListeners();
		anim.onComplete.RemoveAllListeners();
		_MessageWindow[posIndex].SetActive(false);
	}

	/* テキストを取得する */
	private List<string> GetTexts(int textNo)
	{
		var textList = new List<string>();
		// Reads keys in order until one is empty: textNo 2 gives Tutorial2_1, Tutorial2_2 and so
		// on.
		for(var textChapter = 1;; textChapter++)
		{
			var text = TextData.Get("Tutorial" + textNo + "_" + textChapter);
			if(string.IsNullOrEmpty(text))
			{
				break;
			}

			textList.Add(text);
		}

		return textList;
	}

	public IObservable<TutorialMove> OnMove()
	{
		// Lazily creates the subject, so subscribers get only the moves sent after they subscribe.
		return _StreamMove ?? (_StreamMove = new Subject<TutorialMove>());
	}
	public IObservable<bool> OnShot()
	{
		return _StreamShot ?? (_StreamShot = new Subject<bool>());
	}
}
}
