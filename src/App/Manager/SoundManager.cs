/*
 * Game-specific front end to SoundSystem: it maps the Bgm and Se enums to the integer ids the base
 * class uses and forwards play, stop and query calls. Instance casts the shared SoundSystem
 * instance to this type. At startup, Awake applies the saved SE and BGM on/off flags.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityGame.Core;
using UniRx;

namespace UnityGame.App.Manager
{
	public class SoundManager : SoundSystem
    {
        //================================================
        // インスタンス
        //================================================
        public static SoundManager Instance { get { return (SoundManager)SoundSystem.Instance; } }

        //================================================
        // 定数
        //================================================
        /// BGM
        public enum Bgm
        {
            /// <summary>
            /// Each member's integer value is the id passed to the base class, so inserting a
            /// member shifts every id after it.
            /// </summary>
            Top = 0,
            Skin,
            Matching,
            Battle,
            Suddendeath,
            Result1,
            Result2,
            Result3,

            /// <summary>
            /// Appended after Result3, so Battle2 is 8 and Battle3 is 9, not next to Battle (3).
            /// </summary>
            Battle2,
            Battle3,
        }
        /// SE
        public enum Se
        {
            Decide = 0,
            Cancel,
            Block,
            Item,
            Star,
            Skull,
            Warp,
            SuddenDeath,
            Kill,
            Win1,
            Win2,

			/// <summary>
			/// Continues the numbering after Win2, so Hit is 11 and Fall is 12.
			/// </summary>
			Hit,
            Fall,
        }

        //================================================
        // ライフサイクルメソッド
        //================================================
        protected override void Awake() {
			// The base setup runs first. SaveManager.Instance and its Config must already exist
			// when this Awake runs.
			base.Awake();

			// データから設定を反映
			SetSoundSetting( SaveManager.Instance.Config.IsSe, SaveManager.Instance.Config.IsBgm );
		}
		/// BGMの処理
		protected override void UpdateBgm() {
			base.UpdateBgm();
		}
		/// SEの処理
		protected override void UpdateSe() {
			base.UpdateSe();
		}
        //================================================
        // パブリック
        //================================================
        /// BGMを再生
        public void PlayBgm(Bgm id, float time=1) { base.PlayBgm( (int)id, time ); }
        /// BGMを停止
        public void StopBgm(Bgm id, float time=1) { base.StopBgm( (int)id, time ); }
        /// SEを再生
        public int PlaySe(Se id) { return base.PlaySe( (int)id ); }
        /// SEを停止
        public void StopSe(Se id, int index) { base.StopSe( (int)id, index ); }
		/// SEが再生中かどうか
		public bool IsPlayingSe(Se id, int index) { return base.IsPlayingSe( (int)id, index ); }
    }
}
