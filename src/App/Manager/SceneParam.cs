/*
 * Plain property bag for a scene request; Param is untyped, so readers must cast it themselves.
 */
using UnityEngine.Events;

namespace UnityGame.App.Manager
{
	public class SceneParam
	{
		public string Name { get; set; }
		public SceneEvent Event { get; set; }
		public float FadeSec { get; set; }
		public int Priority { get; set; }
		public UnityAction CallbackAnim { get; set; }
		public object Param { get; set; }
	}
}
