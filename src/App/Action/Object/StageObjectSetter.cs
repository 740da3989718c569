using UnityGame.Utility;
using UnityEngine;

namespace UnityGame.App.Action.Object
{
    /// <summary>
    /// ステージオブジェクトセッター
    /// </summary>
    public class StageObjectSetter : ActionBase
    {
        /// <summary>
        /// ゲーム開始時の関数（初期化処理など）
        /// </summary>
        void Start()
        {
        }
    }
}
