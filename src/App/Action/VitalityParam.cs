using UnityEngine;

namespace UnityGame.App.Action
{
    /// <summary>
    /// 耐久値の受信情報
    /// </summary>
    public class VitalityParam
    {
        // ================= //
        // -------- 変数 --- //
        // ================= //

        public VitalityParam()
        {

        }

        // ================= //
        // --------- 参照 -- //
        // ================= //

        // 位置
        public Vector3 Pos { get; set; }
    }
}
