/*
 * Collects timestamped lines in a static buffer shared by every instance. The whole buffer is
 * mirrored into the Text of the most recently awakened Logger. Lines logged with no live instance
 * are kept and shown by the next Log call made while one exists.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System;

namespace UnityGame.Develop
{
	public class Logger : MonoBehaviour
	{
		[SerializeField]
		private Text _Text = null;

		static Logger _Instance = null;
		static StringBuilder _Log = new StringBuilder();


		void Awake()
		{
			_Instance = this;
		}

		void OnDestroy()
		{
			_Instance = null;
		}

		public static void Log(string msg)
		{
			_Log.Append(string.Format("[{0}] {1}\n", DateTime.Now.ToLocalTime().ToShortTimeString(), msg));
			if (_Instance != null)
			{
				_Instance._Text.text = _Log.ToString();
			}
		}
	}
}
