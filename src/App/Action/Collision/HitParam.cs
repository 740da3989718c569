/*
 * Holds what a hit hands to a receiver: the hitter's ID, a damage amount and an optional attacker
 * Transform. The two conversion operators turn a HitParam into an object array for network calls
 * and back again.
 */
using UnityEngine;

namespace UnityGame.App.Action.Collision
{
    /// <summary>
    /// ヒットチェックの受信情報
    /// </summary>
    public class HitParam
    {
        // ================= //
        // -------- 変数 --- //
        // ================= //

        public HitParam(int id, int damage, Transform attacker = null)
        {
            ID       = id;
            Damage   = damage;
            Attacker = attacker;
        }

        // ================= //
        // --------- 参照 -- //
        // ================= //

        // 自身のID
        public int ID { get; }
        // 自身のダメージ値
        public int Damage { get; }
        // 自身のTransform
        public Transform Attacker { get; }

        /// <summary>
        /// 配列に変換
        /// </summary>
        /// <param name="x">自身</param>
        /// <returns>object[]</returns>
        public static implicit operator object[](HitParam x)
        {
            // Only ID (index 0) and Damage (index 1) go into the array; Attacker is not included.
            return new object[]
            {
                x.ID,
                x.Damage,
            };
        }


        /// <summary>
        /// 変換
        /// </summary>
        /// <param name="x">object[]</param>
        /// <returns>自身</returns>
        public static explicit operator HitParam(object[] x)
        {
            // Expects at least two boxed ints in that order. The rebuilt HitParam has a null
            // Attacker.
            return new HitParam((int) x[0], (int) x[1]);
        }
    }
}
