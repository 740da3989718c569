/*
 * Keeps the tutorial camera over the object tagged Player1. On Start it scales the orthographic
 * size by ScreenUtility.InverseScalingAspect, then watches the player's position. Each time that
 * position changes it copies it to the camera, with x and z clamped to the serialized range and
 * the height fixed.
 */
using UniRx;
using UnityEngine;
using UnityGame.Utility;

namespace UnityGame.App.Action.Camera
{
    /// <summary>
    /// チュートリアル時のカメラ追従
    /// </summary>
    public class FollowTutorial : MonoBehaviour
    {
        // ========================== //
        // -------- Unityから ------- //
        // ========================== //

        // ========== //
        // カメラ範囲 //
        // ========== //

        [SerializeField] Vector3 _Min = Vector3.zero; // 最小
        /// <summary>
        /// Both bounds default to zero, so leaving them unset in the inspector pins the camera's x
        /// and z to 0.
        /// </summary>
        [SerializeField] Vector3 _Max = Vector3.zero; // 最大

        // ========================== //
        // ------ Unityイベント ----- //
        // ========================== //

        ///////////////////
        // 初期化

        void Start()
        {
            // 画面比率に合わせてカメラサイズを調整
            this.GetComponent<UnityEngine.Camera>().orthographicSize *= ScreenUtility.InverseScalingAspect();
            
            // プレイヤー1を注視し続ける
            GameObject.FindWithTag("Player1")
                .transform
                .ObserveEveryValueChanged(x => x.position)
                .Subscribe(pos =>
                {
                    // Clamping the copied position keeps the camera inside the box even when the
                    // player walks past its edge.
                    pos.x = Mathf.Clamp(pos.x, _Min.x, _Max.x);
                    // The player's height is ignored: with a factor of 1.2 the camera sits at 25 ×
                    // 1.2 = 30.
                    pos.y = 25F * ScreenUtility.InverseScalingAspect(); // 画面比率に合わせて
                    pos.z = Mathf.Clamp(pos.z, _Min.z, _Max.z);
                    // ObserveEveryValueChanged checks the position once per frame, so the camera
                    // follows within a frame.
                    transform.position = pos;
                });
        }
    }
}
