/*
 * Base for scene roots. On Awake it registers the scene with SceneManager under its class name and
 * reacts to the returned event stream. While the scene loads, its input is off and its camera
 * depth is raised; its canvas and sprites fade in, then the event's CallbackAnim runs. Once shown,
 * depth returns to 0 and input is turned on, while every other scene deactivates its active
 * children. A Hide naming another scene fades out the interactive scene, and a Hide naming this
 * scene restores its children. Destroying the object unregisters the scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;
using UnityGame.App.Manager;
using SceneManager = UnityGame.App.Manager.SceneManager;
using UnityGame.Core;

namespace UnityGame.App.Scene
{
	/// <summary>
	/// Base
	/// </summary>
	public class Base : MonoBehaviour
	{
		/// <summary>
		/// パラメータ
		/// </summary>
		protected object _Param;


		protected IObservable<SceneParam> _Stream;


		/// <summary>
		/// Activeなオブジェクトをオフにするリスト
		/// </summary>
		private List<GameObject> _ActiveObjects = new List<GameObject>();


		/// <summary>
		/// 起こす
		/// </summary>
		private void Awake()
		{
			string sceneName = GetType().Name;
			SceneManager scene = SceneManager.Instance;
			Canvas canvas = GetComponentInChildren<Canvas>();
			CanvasGroup cg = canvas == null ? null : canvas.GetComponent<CanvasGroup>();
			EventSystem es = GetComponentInChildren<EventSystem>();
			Camera camera = GetComponentInChildren<Camera>();

			_Stream = scene.Add(sceneName);

			// PreLoad is not filtered by name, so any scene's PreLoad turns input off here. The
			// check skips a missing EventSystem.
			_Stream.Where(x => x.Event == SceneEvent.PreLoad).Where(_ => { return es; }).Subscribe(_ => es.enabled = false).AddTo(this);
			_Stream.Where(x => x.Event == SceneEvent.Loaded && x.Name.Equals(sceneName)).Subscribe(x =>
			{
				camera.depth = x.Priority;
				es.enabled = false;
				_Param = x.Param;

				// Without a CanvasGroup, or with a FadeSec of zero, the callback runs at once.
				if (cg != null && x.FadeSec > 0f)
				{
					cg.alpha = 0f;
					LeanTween.alphaCanvas(cg, 1f, x.FadeSec).setOnComplete(() => x.CallbackAnim?.Invoke());
				}
				else
				{
					x.CallbackAnim?.Invoke();
				}

				GetComponentsInChildren<SpriteRenderer>().ToList().ForEach(y => LeanTween.alpha(y.gameObject, 1f, x.FadeSec));
			}).AddTo(this);
			_Stream.Where(x => x.Event == SceneEvent.Showed && x.Name.Equals(sceneName)).Subscribe(x =>
			{
				camera.depth = 0f;
				es.enabled = true;
			}).AddTo(this);
			_Stream.Where(x => x.Event == SceneEvent.Showed && !x.Name.Equals(sceneName)).Subscribe(x => SetActiveChild(false)).AddTo(this);
			// Only the scene whose input is on, i.e. the one currently shown, fades out.
			_Stream.Where(x => x.Event == SceneEvent.Hide && !x.Name.Equals(sceneName)).Where(_ => es.enabled).Subscribe(x =>
			{
				camera.depth = x.Priority;
				es.enabled = false;

				if (cg != null && x.FadeSec > 0f)
				{
					LeanTween.alphaCanvas(cg, 0f, x.FadeSec).setOnComplete(() => x.CallbackAnim?.Invoke());
				}
				else
				{
					x.CallbackAnim?.Invoke();
				}

				GetComponentsInChildren<SpriteRenderer>().ToList().ForEach(y => LeanTween.alpha(y.gameObject, 0f, x.FadeSec));
			}).AddTo(this);
			_Stream.Where(x => x.Event == SceneEvent.Hide && x.Name.Equals(sceneName)).Subscribe(x =>
			{
				_Param = x.Param;
				SetActiveChild(true);
			}).AddTo(this);
			_Stream.Where(x => x.Event == SceneEvent.Hidden && x.Name.Equals(sceneName)).Subscribe(_ => es.enabled = true).AddTo(this);

			// 全体END
			this.OnDestroyAsObservable().Subscribe(_ => scene.Remove(sceneName));
		}


		/// <summary>
		/// Turning off records each active direct child before deactivating it. Turning on
		/// re-activates only those and clears the list, so children that were already inactive stay
		/// inactive.
		/// </summary>
		private void SetActiveChild(bool active)
		{
			if (active)
			{
				_ActiveObjects.ForEach(x => { x.SetActive(true); });
				_ActiveObjects.Clear();
			}
			else
			{
				foreach (Transform ob in gameObject.transform) { if (ob.gameObject.activeSelf) { _ActiveObjects.Add(ob.gameObject); } }
				_ActiveObjects.ForEach(x => { x.SetActive(false); });
			}
		}


		/// <summary>
		/// SE再生
		/// </summary>
		protected void PlaySe()
		{
			SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
		}
	}
}
