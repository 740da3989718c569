/*
 * Turns the assigned sprite into a mesh and animates a shine across it. Start copies the sprite's
 * geometry into a new mesh and precomputes each vertex's height along a rotated axis. It then
 * subscribes a per-frame handler that packs that height, the inspector settings and a looping
 * timer into the mesh's uv2 channel. The two PackToFloat overloads, also called by ShinyUI,
 * squeeze several 0..1 values into one float.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System.Linq;

namespace UnityGame.App.Effect
{
	public class Shiny : MonoBehaviour
	{
		[SerializeField]
		private Sprite _MainTex = null;
		[SerializeField, Range(0.0f, 1.0f)]
		private float _Width = 0.15f;
		[SerializeField, Range(0.01f, 1.0f)]
		private float _Softness = 1.0f;
		[SerializeField, Range(0.0f, 1.0f)]
		private float _Brightness = 1.0f;
		[SerializeField, Range(0.0f, 1.0f)]
		private float _Highlight = 1.0f;
		[SerializeField, Range(0.0f, 360.0f)]
		private float _Rotation = 0.0f;

		public Sprite MainTex
		{
			set
			{
				_MainTex = value;
			}
		}


		private void Start()
		{
			var meshRenderer = GetComponent<MeshRenderer>();
			var propertyBlock = new MaterialPropertyBlock();
			// The texture goes in through a property block, so the renderer's shared material is
			// left unchanged.
			propertyBlock.SetTexture("_MainTex", _MainTex.texture);
			meshRenderer.SetPropertyBlock(propertyBlock);

			var mesh = new Mesh();
			mesh.vertices = _MainTex.vertices.Select(x => (Vector3)x).ToArray();
			mesh.uv = _MainTex.uv;
			mesh.triangles = _MainTex.triangles.Select(x => (int)x).ToArray();

			var normalizedPos = new float[mesh.vertices.Length];
			var center = new Vector3(0.5f, 0.5f);
			// Rotates by _Rotation about (0.5, 0.5) rather than the origin; at 0 degrees the
			// matrix is identity and each vertex's value is just its y clamped to 0..1.
			var mat = Matrix4x4.TRS(center, Quaternion.Euler(0.0f, 0.0f, _Rotation), Vector3.one) * Matrix4x4.Translate(-center);
			Enumerable.Range(0, mesh.vertices.Length).ToList().ForEach(i =>
			{
				normalizedPos[i] = Mathf.Clamp01((mat * new Vector4(mesh.vertices[i].x, mesh.vertices[i].y, mesh.vertices[i].z, 1.0f)).y);
			});

			var uv2 = new Vector2[mesh.vertices.Length];
			var timer = 0f;
			this.UpdateAsObservable().Subscribe(_ =>
			{
				// Wraps after each second of game time, so the sweep restarts once per second
				// regardless of any setting.
				timer = Mathf.Repeat(timer + Time.deltaTime, 1);
				Enumerable.Range(0, mesh.vertices.Length).ToList().ForEach(i =>
				{
					uv2[i].x = PackToFloat(normalizedPos[i], _Softness, _Width, _Brightness);
					uv2[i].y = PackToFloat(timer, _Highlight);
				});
				mesh.uv2 = uv2;
			});

			var meshFilter = GetComponent<MeshFilter>();
			meshFilter.sharedMesh = mesh;
		}

		/// <summary>
		/// Quantizes each of four 0..1 inputs to 6 bits and stacks them at bits 0, 6, 12 and 18;
		/// the 24-bit total fits a float's mantissa, so the conversion is exact. Example: (1, 0,
		/// 0.5, 1) gives 63 + 0 + (31&lt;&lt;12) + (63&lt;&lt;18) = 16642111. Inputs above 1 spill
		/// into the next field.
		/// </summary>
		public static float PackToFloat(float x, float y, float z, float w)
		{
			return (Mathf.FloorToInt(w * 63) << 18) + (Mathf.FloorToInt(z * 63) << 12) + (Mathf.FloorToInt(y * 63) << 6) + Mathf.FloorToInt(x * 63);
		}

		/// <summary>
		/// Same scheme with two 12-bit fields; at (1, 1) the result is 16777215, the largest 24-bit
		/// value.
		/// </summary>
		public static float PackToFloat(float x, float y)
		{
			return (Mathf.FloorToInt(y * 4095) << 12) + Mathf.FloorToInt(x * 4095);
		}
	}
}
