using UnityEngine;
using UniRx;
using UnityGame.App.Presenter;

namespace UnityGame.App
{
	/// <summary>
	/// プレイヤーの情報を提供するクラス
	/// </summary>
	public class Provider : MonoBehaviour
	{
		/// <summary>
		/// アバターへの参照
		/// </summary>
		public Presenter.Avatar Avatar { get; set; }

		// プレイヤーの向き
		public ReactiveProperty<Quaternion> StreamRotation { get; } = new ReactiveProperty<Quaternion>();

		/// <summary>
		/// プレイヤーの向き
		/// </summary>
		public Quaternion Rotation
		{
			// Reading and writing go through the reactive property, so every assignment notifies
			// subscribers, even with an unchanged value.
			get => StreamRotation.Value;
			set => StreamRotation.Value = value;
		}

		/// <summary>
		/// ID
		/// </summary>
		public int ID { get; set; }

		// キャラが向いている方向
		public ReactiveProperty<int> StreamAvatarDirection { get; } = new ReactiveProperty<int>();

		/// <summary>
		/// プレイヤー方向(this.transform.rotation * Vector3.forward)
		/// </summary>
		public Vector3 Direction => Rotation * Vector3.forward;

		/// <summary>
		/// 死んだ際の処理通知
		/// 演出系はここから呼んでほしい
		/// </summary>
		public Subject<Unit> StreamDead { get; } = new Subject<Unit>();
	}
}
