/*
 * Spawns an effect prefab chosen by list index at a world position and rotation, optionally under
 * a parent; a bad index or an empty slot gives null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityGame.Core.Effect
{
	/// <summary>
	/// エフェクトの生成。プレハブはインスペクタのリストから番号で選ぶ。
	/// </summary>
	public class EffectSystem : Singleton<EffectSystem>
	{
		[SerializeField]
		private List<GameObject> _Prefabs = new List<GameObject>();

		/// <summary>
		/// id のエフェクトを wpos に作る。parent があればその子にする (ワールド座標はそのまま)。
		/// プレハブがなければ null
		/// </summary>
		public GameObject Activate(int id, Vector3 wpos, Quaternion rot, Transform parent)
		{
			var prefab = id >= 0 && id < _Prefabs.Count ? _Prefabs[id] : null;
			if (prefab == null)
			{
				return null;
			}
			var effect = Instantiate(prefab, wpos, rot);
			if (parent != null)
			{
				// With worldPositionStays true the spawn position is kept, and the effect then
				// moves with the parent.
				effect.transform.SetParent(parent, true);
			}
			return effect;
		}
	}
}
