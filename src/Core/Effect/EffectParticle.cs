/*
 * Recolors all particle systems under the effect, inactive ones too, by player number.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityGame.Core.Effect
{
	/// <summary>
	/// エフェクトのパーティクルをプレイヤーの色にする。
	/// </summary>
	public class EffectParticle : MonoBehaviour
	{
		/// 色番号 (プレイヤーID) ごとの色。範囲外の番号ならプレハブの色のまま
		[SerializeField]
		private List<Color> _Colors = new List<Color>();

		public void Set(int colorId)
		{
			if (colorId < 0 || colorId >= _Colors.Count)
			{
				return;
			}
			foreach (var ps in GetComponentsInChildren<ParticleSystem>(true))
			{
				// The main module is a struct view, so assigning through this copy still changes
				// the particle system.
				var main = ps.main;
				main.startColor = _Colors[colorId];
			}
		}
	}
}
