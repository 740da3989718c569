using UnityEngine.Events;
using UnityGame.App.Action.Collision;

namespace UnityGame.App.Action
{
    /// <summary>
    /// ダメージ受け渡し情報
    /// </summary>
    public class DamagePassData
    {
        // ================= //
        // -------- 参照 --- //
        // ================= //

        // ダメージ受け渡し用デリゲート<ID, ダメージ,ダメージ適用後イベント>
        public UnityAction<int, HitParam, UnityAction> DamagePass;
    }
}
