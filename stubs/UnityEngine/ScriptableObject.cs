// Stand-in for Unity's UnityEngine.ScriptableObject (a data asset; see README).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			var o = (ScriptableObject)Activator.CreateInstance(type, true);
			Host.Call(o, "Awake", null);
			Host.Call(o, "OnEnable", null);
			return o;
		}
	}
}
