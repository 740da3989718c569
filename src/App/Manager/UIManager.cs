/*
 * Keeps a single popup manager that survives scene loads: a duplicate destroys itself in Awake,
 * and the surviving instance calls DontDestroyOnLoad. ShowFromInspector lets an Inspector event
 * open a popup by name with a null second argument.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityGame.Core;
using UnityGame.Core.UI;

namespace UnityGame.App.Manager
{
	/// <summary>
	/// ポップアップUIの管理システム
	/// </summary>
	[DisallowMultipleComponent]
	public class UIManager : PopupSystem
    {

        //================================================
        // インスタンス
        //================================================
        public static UIManager Instance { get { return (UIManager)PopupSystem.Instance; } }

        //================================================
        // ライフサイクルメソッド
        //================================================
        private void Awake()
        {

            // 自分以外は削除する
            if (Instance != this)
            {
                // The return stops a duplicate from reaching DontDestroyOnLoad.
                Destroy(gameObject);
                return;
            }

            // シーン切り替えで破棄されないようにする
            DontDestroyOnLoad(gameObject);
        }
		private void Start() {
		}

		//================================================
		// パブリック
		//================================================
		/// Inspectorから呼ばれる
		public void ShowFromInspector( string nameUI ) { Show( nameUI, null ); }
    }
}
