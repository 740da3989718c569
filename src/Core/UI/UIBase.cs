/*
 * Base panel that opens and closes by fading the CanvasGroup on a child named "Root". Awake wires
 * the optional close, decide and cancel buttons, and opens the panel on popup requests whose name
 * matches the concrete type. Open and Close set IsShow, toggle the root, start the fade and
 * publish Pre and Post events on a private subject. Subclasses observe these events through OnOpen
 * and the related methods. The Post events fire right after the fade starts, not when it ends. A
 * static flag shared by all panels blocks every panel's buttons while any fade runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGame.Utility;
using UnityGame.Data;
using UniRx;
using UniRx.Triggers;
using System;
using UnityEngine.Events;

namespace UnityGame.Core.UI
{
	public class UIBase : MonoBehaviour
	{
		/// <summary>
		/// 開閉タイプ
		/// </summary>
		protected enum OpenCloseType
		{
			/// <summary>
			/// 開く前
			/// </summary>
			PreOpen,
			/// <summary>
			/// 開いた後
			/// </summary>
			PostOpen,
			/// <summary>
			/// 閉じる前
			/// </summary>
			PreClose,
			/// <summary>
			/// 閉じた後
			/// </summary>
			PostClose,
			/// <summary>
			/// 決定ボタン
			/// </summary>
			Decide,
		}

		protected GameObject _UI;
		protected CanvasGroup _CanvasGroup;
		/// <summary>
		/// Carries the lifecycle events; the protected filter methods expose one kind each.
		/// </summary>
		private Subject<OpenCloseType> _StreamOpenClose = new Subject<OpenCloseType>();
		protected Vector2 _CanvasSize;
		/// <summary>
		/// ポップアップ時のパラメータ
		/// </summary>
		protected PopupParam _PopupParam = null;
		protected virtual float AnimSec
		{
			get; set;
		} = 0.3f;
		/// <summary>
		/// 明示的にSEをならさないようにするフラグ
		/// </summary>
		private bool _IsIgnoreCloseSe = false;
		/// <summary>
		/// UI背景を有効にするかどうか
		/// </summary>
		public virtual bool IsEnableBg
		{
			get { return true; }
		}
		/// <summary>
		/// UI背景を暗くするかどうか
		/// </summary>
		public virtual bool IsBgMask
		{
			get { return true; }
		}
		/// <summary>
		/// 開いているかどうか
		/// </summary>
		public bool IsShow
		{
			get;
			set;
		}
		public int SiblingIndex
		{
			get
			{
				return this.transform.GetSiblingIndex();
			}
		}
		/// <summary>
		/// アニメーション処理中か
		/// </summary>
		private static bool _IsTransition = false;
		public static bool IsTransition
		{
			get { return _IsTransition; }
		}

		protected virtual void Awake()
		{
			// このスクリプトが持っているオブジェクトの方を優先
			var obj = this.gameObject.name.Equals(this.GetType().Name) ? this.gameObject : transform.Find(this.GetType().Name)?.gameObject;

			_UI = obj.FindEx("Root");
			_CanvasGroup = _UI.GetComponent<CanvasGroup>();

			// CanvasScalerはなくてもよい
			var canvasScaler = obj.GetComponent<CanvasScaler>();
			canvasScaler = canvasScaler ?? obj.GetComponentInParent<CanvasScaler>();
			if (canvasScaler)
			{
				_CanvasSize = canvasScaler.referenceResolution;
			}

			//ポップアップ
			Singleton<PopupSystem>.Instance.StreamPopup.Where(x => this.gameObject.activeInHierarchy)
			.Where(d => d.Param0.Equals(this.GetType().Name))
			.Select(d => d.Param1)
			.Subscribe(d =>
			{
				// Reached only while this object is active in the hierarchy. The param gets a back
				// reference so that its callbacks can reach this panel.
				_PopupParam = d;
				_PopupParam.UIBase = this;
				Open();
			}).AddTo(this);

			//閉じる
			var buttonClose = _UI.FindObject("ButtonClose");
			if (buttonClose != null)
			{
				var closeButton = buttonClose.GetComponent<Button>();
				if (closeButton != null)
				{
					// Repeat clicks within 100 ms are dropped, as are clicks while the panel is
					// hidden or any fade is running.
					closeButton.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1)).Where(_ => IsShow).Where(_ => !_IsTransition).Subscribe(_ =>
					{
						Close();
					});
				}
			}

			//決定
			var buttonDecide = _UI.FindObject("ButtonDecide");
			if (buttonDecide != null)
			{
				var decideButton = buttonDecide.GetComponent<Button>();
				if (decideButton != null)
				{
					decideButton.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1)).Where(_ => IsShow).Where(_ => !_IsTransition).Subscribe(_ =>
					{
						OnDecide();
					});
				}
			}

			//キャンセル
			var buttonCancel = _UI.FindObject("ButtonCancel");
			if (buttonCancel != null)
			{
				var cancelButton = buttonCancel.GetComponent<Button>();
				if (cancelButton != null)
				{
					cancelButton.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1)).Where(_ => IsShow).Where(_ => !_IsTransition).Subscribe(_ =>
					{
						OnCancel();
					});
				}
			}
		}

		/// <summary>
		/// 開く
		/// </summary>
		public void Open()
		{
			// PreOpen is sent before any state change, so subscribers still see the closed state.
			_StreamOpenClose.OnNext(OpenCloseType.PreOpen);

			IsShow = true;
			_UI.SetActive(true);
			_IsIgnoreCloseSe = false;

			OpenAnim(() =>
			{
				// Runs after the fade in finishes, or right away if there is no CanvasGroup.
				_PopupParam?.CallOpen();
			});
			PlaySeOpen();

			_StreamOpenClose.OnNext(OpenCloseType.PostOpen);
		}
		/// <summary>
		/// 閉じる
		/// </summary>
		public void Close()
		{
			_StreamOpenClose.OnNext(OpenCloseType.PreClose);

			IsShow = false;
			// The root is deactivated and the popup notified only when the fade out ends, so the
			// panel stays visible while it fades.
			CloseAnim(() =>
			{
				_UI.SetActive(false);
				_PopupParam?.CallClose();
				_PopupParam = null;
			});

			if (_IsIgnoreCloseSe == false)
				PlaySeClose();
			_IsIgnoreCloseSe = false;

			_StreamOpenClose.OnNext(OpenCloseType.PostClose);
		}
		/// <summary>
		/// 決定ボタン
		/// </summary>
		public virtual void OnDecide()
		{
			_StreamOpenClose.OnNext(OpenCloseType.Decide);
			_PopupParam?.CallDecide();
			PlaySeDecide();
			// Must be set before Close, which reads it and then resets it.
			_IsIgnoreCloseSe = true;
			Close();
		}
		/// <summary>
		/// キャンセルボタン
		/// </summary>
		public virtual void OnCancel()
		{
			_PopupParam?.CallCancel();
			PlaySeCancel();
			_IsIgnoreCloseSe = true;
			Close();
		}

		/// <summary>
		/// 開くアニメーション
		/// </summary>
		protected virtual void OpenAnim(UnityAction cb)
		{
			if(_CanvasGroup != null)
			{
				// Alpha is forced to 0 so the fade always starts from transparent, even if a close
				// fade was cut short.
				_CanvasGroup.alpha = 0f;
				_IsTransition = true;
				LeanTween.alphaCanvas(_CanvasGroup, 1f, AnimSec).
					setOnComplete(() =>
					{
						cb?.Invoke();
						_IsTransition = false;
					});
			}
			else
			{
				cb?.Invoke();
			}
		}
		/// <summary>
		/// 閉じるアニメーション
		/// </summary>
		protected virtual void CloseAnim(UnityAction cb)
		{
			if(_CanvasGroup != null)
			{
				_IsTransition = true;
				LeanTween.alphaCanvas(_CanvasGroup, 0f, AnimSec).
					setOnComplete(() =>
					{
						// Alpha is pinned to 0 before the callback hides the root.
						_CanvasGroup.alpha = 0f;
						cb?.Invoke();
						_IsTransition = false;
					});
			}
			else
			{
				cb.Invoke();
			}
		}

		/// <summary>
		/// 開くときのSE
		/// </summary>
		protected virtual void PlaySeOpen()
		{
		}
		/// <summary>
		/// 閉じるときのSE
		/// </summary>
		protected virtual void PlaySeClose()
		{
		}
		/// <summary>
		/// 決定ボタンのSE
		/// </summary>
		protected virtual void PlaySeDecide()
		{
			var soundMgr = Singleton<SoundSystem>.Instance;
			if (soundMgr == null)
				return;
			soundMgr.PlaySe(0);
		}
		/// <summary>
		/// キャンセルのSE
		/// </summary>
		protected virtual void PlaySeCancel()
		{
			var soundMgr = Singleton<SoundSystem>.Instance;
			if (soundMgr == null)
				return;
			soundMgr.PlaySe(1);
		}

		/// <summary>
		/// 開いた処理
		/// </summary>
		protected IObservable<OpenCloseType> OnOpen()
		{
			// These filters expose one lifecycle kind each; PostOpen fires when the fade starts,
			// not when it finishes.
			return _StreamOpenClose.Where(x => x == OpenCloseType.PostOpen);
		}
		/// <summary>
		/// 開く前の処理
		/// </summary>
		protected IObservable<OpenCloseType> OnPreOpen()
		{
			return _StreamOpenClose.Where(x => x == OpenCloseType.PreOpen);
		}
		/// <summary>
		/// 閉じた処理
		/// </summary>
		protected IObservable<OpenCloseType> OnClose()
		{
			return _StreamOpenClose.Where(x => x == OpenCloseType.PostClose);
		}
		/// <summary>
		/// 閉じる前の処理
		/// </summary>
		protected IObservable<OpenCloseType> OnPreClose()
		{
			return _StreamOpenClose.Where(x => x == OpenCloseType.PreClose);
		}
		/// <summary>
		/// 決定ボタン
		/// </summary>
		protected IObservable<OpenCloseType> OnDecideObservable()
		{
			return _StreamOpenClose.Where(x => x == OpenCloseType.Decide);
		}
	}
}
