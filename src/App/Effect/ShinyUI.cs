/*
 * Writes the same packed shine data as Shiny into a UI graphic's uv1 channel. Start advances a
 * timer each frame and marks the vertices dirty, which makes the UI system call ModifyMesh to
 * rebuild them with the new values.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace UnityGame.App.Effect
{
	public class ShinyUI : BaseMeshEffect
	{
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
		private float _Timer = 0.0f;
		[SerializeField]
		private float _Speed = 1.0f;
		[SerializeField]
		private float _Interval = 1.0f;

		protected override void Start()
		{
			base.Start();

			this.UpdateAsObservable().Subscribe(_ =>
			{
				// The timer runs from 0 to _Interval + 1, but ModifyMesh clamps it to 1. The sweep
				// therefore moves for 1/_Speed seconds and then holds for _Interval/_Speed; with
				// both at 1 it moves for one second and rests for one.
				_Timer = Mathf.Repeat(_Timer + Time.deltaTime * _Speed, _Interval + 1.0f);
				graphic.SetVerticesDirty();
			});
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			var rect = graphic.rectTransform.rect;
			var vert = new UIVertex();
			var center = new Vector3(0.5f, 0.5f);
			var scale = new Vector3(1.0f / rect.width, 1.0f / rect.height, 1.0f);
			// TRS applies scale first, then rotation, then the 0.5 offset. Positions are divided
			// by the rect size and rotated about the pivot; with a centred pivot, rotation 0 and
			// height 100, a vertex at y = 50 maps to 1.
			var mat = Matrix4x4.TRS(center, Quaternion.Euler(0.0f, 0.0f, _Rotation), scale);
			for (int i = 0; i < vh.currentVertCount; ++i)
			{
				vh.PopulateUIVertex(ref vert, i);
				var pos = (Vector2)(mat * new Vector4(vert.position.x, vert.position.y, vert.position.z, 1.0f));
				vert.uv1.x = Shiny.PackToFloat(Mathf.Clamp01(pos.y), _Softness, _Width, _Brightness);
				vert.uv1.y = Shiny.PackToFloat(Mathf.Clamp01(_Timer), _Highlight);
				vh.SetUIVertex(vert, i);
			}
		}
	}
}
