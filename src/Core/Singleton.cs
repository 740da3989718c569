using UnityEngine;

namespace UnityGame.Core
{
	/// <summary>
	/// シーンに一つだけ置くコンポーネントの基底。Instance はシーンから探してキャッシュする。
	/// T は基底の型でもよい (Singleton&lt;SaveSystem&gt; は SaveManager も見つける)。
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T _Instance;

		/// <summary>
		/// 見つからなければ null。破棄されたものは null と等しくなるので探し直す。
		/// </summary>
		public static T Instance
		{
			get
			{
				if (_Instance == null)
				{
					_Instance = FindObjectOfType<T>();
					// Awake より先に参照されたときもここで準備を済ませる
					var singleton = _Instance as Singleton<T>;
					if (singleton != null)
					{
						singleton.OnInstance();
					}
				}
				return _Instance;
			}
		}

		/// <summary>
		/// Instance として見つけられたときに呼ばれる。
		/// </summary>
		protected virtual void OnInstance()
		{
		}
	}
}
