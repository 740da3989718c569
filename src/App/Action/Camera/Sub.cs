using System.Linq;
using UnityEngine;
using UnityGame.App.Network;
using UnityGame.Core;
using UnityGame.Data;

namespace UnityGame.App.Action.Camera
{
    /// <summary>
    /// サブカメラ
    /// </summary>
    public class Sub : MonoBehaviour
    {
        // ========================== //
        // -------- Unityから ------- //
        // ========================== //

        // ======= //
        // データ  //
        // ======= //

        [SerializeField] DataStage _DataStage = default; // ステージ

        // ========================== //
        // ------ Unityイベント ----- //
        // ========================== //

        ///////////////////
        // 初期化

        void Start()
        {
            // ステージのデータ
            StageData data = _DataStage.StageData.FirstOrDefault(x => x.No == Config.StageId);

            // 位置を設定して
            transform.SetPositionX(data.SubCamera.Pos.x);
            // Only X and Z come from stage data; Y stays at the scene value.
            transform.SetPositionZ(data.SubCamera.Pos.z);
            
            // カメラサイズを設定
            // The orthographic size is replaced, not scaled by aspect as in FollowTutorial.
            GetComponent<UnityEngine.Camera>().orthographicSize = data.SubCamera.Size;
        }
    }
}
