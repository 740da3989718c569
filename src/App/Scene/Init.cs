/*
 * Boot scene: Awake switches logging off, then Start sets up the SDKs, asks for notification
 * permission and loads Top directly through Unity's scene loader.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityGame.Core;
using UnityGame.App.Manager;

namespace UnityGame.App.Scene
{
	/// <summary>
	/// Init
	/// </summary>
	public class Init : MonoBehaviour
	{
		/// <summary>
		/// 起こす
		/// </summary>
		private void Awake()
		{
			// UnityEngine.Debug.ログ出力むこうに
			UnityEngine.Debug.unityLogger.logEnabled = false;
		}


		/// <summary>
		/// 開始
		/// </summary>
		private void Start()
		{
			SetupSdk();
			Plugins.PermitNotification();
			UnityEngine.SceneManagement.SceneManager.LoadScene(typeof(Top).Name);
		}


		// 各種Sdk初期化
		private void SetupSdk()
		{
			// The plugin is initialized before the application and session are started.
			IgaworksUnityAOS.IgaworksUnityPluginAOS.InitPlugin();
			IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.startApplication();
			IgaworksUnityAOS.IgaworksUnityPluginAOS.Common.startSession();

			Tenjin.getInstance("YOUR_TENJIN_API_KEY").Connect();
		}
	}
}
