/*
 * Lets the player pan the camera by dragging, but only after the judge reports a loss. The stage
 * entry whose No matches Config.StageId is looked up once in Start, and its CameraRange bounds the
 * camera. On Lose, the code subscribes to this object's drag-start and drag streams. Drag start
 * stores the touch point in pos and sets isDrag; each later drag event moves the camera by pos
 * minus the new point. pos stays at the drag-start point, so each event applies the whole offset
 * from that point to the camera's current position.
 */
using System.Linq;
using UnityEngine;
using UnityGame.Data;
using UnityGame.Touch;
using UnityGame.App.Network;
using UniRx;
using UnityGame.Core;
using UnityGame.Utility;

namespace UnityGame.App.Action.Camera
{
    /// <summary>
    /// 自由なカメラの動き
    /// </summary>
    public class Free : MonoBehaviour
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
            // 自ジャッジの取得
            Judge judge = GameObject.FindGameObjectWithTag("Judge").GetComponent<Judge>();
            
            // ステージデータ
            StageData data = _DataStage.StageData.FirstOrDefault(x => x.No == Config.StageId);
            
            // 負けたら
            judge.StreamEvent
                .Where(x => x == Judge.Event.Lose)
                .Subscribe(_ =>
                {
                    // 位置
                    Vector3 pos = transform.position;
                    
                    // ドラッグ中かどうか
                    bool isDrag = false;
                    
                    // ドラッグ開始したら
                    this.GetComponent<IObservableDragStart>().OnDragStart()
                        .Subscribe(x => 
                        {
                            // 位置記憶
                            pos = x;
                            
                            // ドラッグ中
                            isDrag = true;
                        });

                    // ドラッグしていたら
                    this.GetComponent<IObservableDrag>().OnDrag()
                        .Where(__ => isDrag)
                        .Subscribe(x =>
                        {
                            // ドラッグ量
                            Vector3 dir = pos - x;
                            
                            // 自分の位置
                            Vector3 newPos = transform.position;
                            
                            // 位置を取得して
                            newPos.x = Mathf.Clamp(newPos.x + dir.x, data.CameraRange.Min.x, data.CameraRange.Max.x);
                            // Height is carried over unchanged, so panning only moves the camera
                            // across x and z.
                            newPos.y = transform.position.y;
                            // Example: camera z 5, dir.z 2 and a range of 0 to 6 gives 7, which is
                            // clamped to 6.
                            newPos.z = Mathf.Clamp(newPos.z + dir.z, data.CameraRange.Min.z, data.CameraRange.Max.z);

                            // 更新
                            transform.position = newPos;
                        });
                });
        }
    }
}
