/*
 * Tracks an ordered list of added scene names and drives additive scene loading and unloading,
 * reporting each phase on one shared Subject. Add records a name and returns that stream, creating
 * it on first use. Until Add has run once, Change still loads or unloads scenes but emits no
 * events. Change loads a scene that is not listed, emitting PreLoad and then Loaded. For a listed
 * scene it emits Hide. Both Loaded and Hide carry a CallbackAnim that a subscriber must invoke to
 * finish the switch. Change itself never adds names to the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityGame.Core;
using UniRx;

namespace UnityGame.App.Manager
{
	/// <summary>
	/// Singleton per its base class; Awake below keeps only the registered Instance alive.
	/// </summary>
	public class SceneManager : Singleton<SceneManager> {

		//================================================
		// 変数
		//================================================
		// シーンを追加・削除したか通知するストリーム
		private Subject<SceneParam> _StreamScene;
		// 現在の有効シーンのリスト
		private List<string> _SceneList = new List<string>();
		
		//================================================
		// ライフサイクルメソッド
		//================================================
		/// 起動処理
		private void Awake() {

			// 自分以外の複製は削除する
			if (Instance != this) {
				Destroy( gameObject );
				return;
			}
		}

		//================================================
		// パブリック
		//================================================
		/// シーンを追加する
		public IObservable<SceneParam> Add(string name) {

			// 新しいシーンをリストに追加
			_SceneList.Add( name );

			// ストリームがなければ作る
			if (_StreamScene == null) { _StreamScene = new Subject<SceneParam>(); }

			// ストリームを返却
			return _StreamScene;
		}
		/// シーンを削除する
		public void Remove(string name) {

			// リストから取り除く
			_SceneList.Remove( name );
		}
		/// シーンが存在するか判定
		public bool IsExist(string name) {
			// string.Equals is ordinal and case-sensitive, so "Title" and "title" are different
			// entries.
			return _SceneList.Any( x => x.Equals( name ) );
		}
		/// シーンを切り替える
		public void Change(string name, bool isSingle, object param=null, float sec=0.25f) {

			// シーンが存在しているか
			if (!_SceneList.Any( x => x.Equals( name ) )) {

				// 初期化イベントを発行
				if (_StreamScene != null) {
					// PreLoad goes out before the asynchronous load starts.
					_StreamScene.OnNext( new SceneParam() {
						Event = SceneEvent.PreLoad,
						Name = name
					} );
				}

				// シーンを非同期でロードする
				UnityEngine.SceneManagement.SceneManager.LoadSceneAsync( name, LoadSceneMode.Additive ).AsObservable()
					.Subscribe( _ => {

						// ロード完了イベントを発行
						if (_StreamScene != null) {
							// Priority is the list size when loading finishes, e.g. 2 with two
							// scenes listed. Nothing here invokes CallbackAnim, so Showed and the
							// single-mode unloading happen only once a Loaded subscriber calls it.
							_StreamScene.OnNext( new SceneParam() {
								Event = SceneEvent.Loaded,
								Name = name,
								Priority = _SceneList.Count,
								Param = param,
								FadeSec = sec,
								CallbackAnim = () => {

									// メッセージ通知
									if (_StreamScene != null) {
										// Showed is sent before unloading. With isSingle, list
										// entries 0 to sceneCount-2 are looked up by position and
										// each one not named name is unloaded. For example, with
										// sceneCount 3 the entries at indices 0 and 1 are checked.
										_StreamScene.OnNext( new SceneParam() {
											Event = SceneEvent.Showed,
											Name = name,
										} );
									}

									// シングルの場合
									if (isSingle) {

										// そのほかのシーンをアンマウント
										Enumerable.Range( 0, UnityEngine.SceneManagement.SceneManager.sceneCount - 1 )
											.Select( x => UnityEngine.SceneManagement.SceneManager.GetSceneByName( _SceneList[x] ) )
											.Where( x => !x.name.Equals( name ) ).ToList()
											.ForEach( x => UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync( x.name ) );
									}
								}
							} );
						}
					} );
			}

			// 存在している場合
			else {

				// 隠蔽イベントを発行
				if (_StreamScene != null) {
					// The scene is already listed, so this path hides down to it instead of
					// loading it. All further work waits for the subscriber to invoke
					// CallbackAnim.
					_StreamScene.OnNext( new SceneParam() {
						Event = SceneEvent.Hide,
						Name = name,
						Priority = _SceneList.Count,
						Param = param,
						FadeSec = sec,
						CallbackAnim = () => {

							// 対象のシーン以降を全てアンマウント
							int index = _SceneList.IndexOf( name );
							// With list [A,B,C,D] and name B, index is 1 and Range(2,2) unloads C
							// and D. The names stay in _SceneList; only Remove takes them out.
							Enumerable.Range( index + 1, _SceneList.Count - (index + 1) )
								.Select( x => _SceneList[x] ).ToList()
								.ForEach( x => UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync( x ) );

							// メッセージ通知
							if (_StreamScene != null) {
								// Hidden is sent right after the unloads are requested, without
								// waiting for them to complete.
								_StreamScene.OnNext( new SceneParam() {
									Event = SceneEvent.Hidden,
									Name = name,
								} );
							}
						}
					} );
				}
			}
		}
	}
}
