/*
 * Static holder for the room settings: stage, design, matching class and a Photon Hashtable of
 * matching conditions. SetLocal and SetRank replace that hashtable with one-letter keys. The Is*
 * helpers check either a hashtable passed in or the current conditions. Reset clears stage, design
 * and conditions but leaves MatchingClass unchanged.
 */
using UnityEngine;
using UnityGame.Data;
using UnityEngine.SceneManagement;

namespace UnityGame.App.Network
{
	/// マッチング部屋の設定情報
	public class Config
    {
        //============================
        // アプリ内の設定
        //============================
        /// ステージID
        public static int StageId { get; set; }
		/// デザインID
		public static int DesignId { get; set; }
		/// マッチングクラス
		public static MatchingClass MatchingClass { get; set; }
		/// マッチング条件
		public static ExitGames.Client.Photon.Hashtable MatchingParam { get; set; }

		//============================
		// マッチング条件のプレフィックス
		//============================
		private const string PrefixMatching = "M";
		/// <summary>
		/// Key "M" holds the mode value "R" (rank) or "L" (local); "P" holds the password and "C"
		/// the rank class.
		/// </summary>
		private const string PrefixMatchingRank = "R";
		private const string PrefixMatchingLocal = "L";
		private const string PrefixPassword = "P";
		private const string PrefixRankClass = "C";

		//============================
		// パブリック静的
		//============================
		/// パラメータをクリアする
		public static void Reset() {
			StageId = 0;
			DesignId = 0;
			MatchingParam = null;
		}
		/// ローカルのマッチング条件作成
		public static void SetLocal(string password) {
			ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
			hash.Add( PrefixMatching, PrefixMatchingLocal );
			hash.Add( PrefixPassword, password );
			MatchingParam = hash;
		}
		/// ランク戦のマッチング条件作成
		public static void SetRank(MatchingClass mc) {
			ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
			hash.Add( PrefixMatching, PrefixMatchingRank );
			// Stores the enum's name via ToString, not its number.
			hash.Add( PrefixRankClass, mc.ToString() );
			MatchingParam = hash;
		}
		/// プレイヤーのパスワードを取得
		public static string GetPassword() {
			// Requires MatchingParam to be set and to hold a password, as only SetLocal provides.
			return MatchingParam[PrefixPassword].ToString();
		}
		/// 同じパスワードかどうか判定
		public static bool IsSamePassword(ExitGames.Client.Photon.Hashtable hash) {
			// A table built by SetRank has no "P" key, so it yields false without reading the
			// current password.
			return hash.ContainsKey( PrefixPassword ) && hash[PrefixPassword].Equals( GetPassword() );
		}
		/// ランク戦かどうか判定
		public static bool IsRank(ExitGames.Client.Photon.Hashtable hash=null) {
			// With no argument, the current conditions are tested; if both are null the result is
			// false.
			hash = hash ?? MatchingParam;
			return hash != null && hash.ContainsKey( PrefixMatching ) && hash[PrefixMatching].Equals( PrefixMatchingRank );
		}
		/// ローカルかどうか判定
		public static bool IsLocal(ExitGames.Client.Photon.Hashtable hash=null) {
			hash = hash ?? MatchingParam;
			return hash != null && hash.ContainsKey( PrefixMatching ) && hash[PrefixMatching].Equals( PrefixMatchingLocal );
		}
	}
}
