/*
 * Drives a bridge tile that, once the shared game start time is known, swings between two
 * orientations on a fixed timer. It collapses when none of its four neighbouring floor cells is
 * valid, and it passes trigger contacts to collision receivers. Start wires everything together: a
 * start time read from the object tagged Standby gates a per-frame elapsed-seconds stream, and
 * that one stream feeds both the rotation toggle and the collapse check. The captured isRot and
 * isBreak flags stop each transition from firing again on later frames.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityGame.Utility;
using System.Linq;
using System.Collections.Generic;
using UnityGame.Core;
using UnityGame.App.Action.Collision;

namespace UnityGame.App.Action.Object
{
    public class Bridge : MonoBehaviour
    {
        /// <summary>隙間開閉の周期秒数</summary>
        const float IntervalSec = 5.0f;
        /// <summary>回転所要時間</summary>
        const float RotSec = 0.5f;

        [SerializeField]
        GameObject _Root = null;

        [SerializeField]
        Collider _Dead = null;

        [SerializeField]
        Sprite[] _SpriteBridge = null;

        void Start()
        {
            // ゲーム開始時間
            var startTime = -1.0f;
            // 待機シーンからステージシーンを跨ぐのは[DontDestroyOnLoad]していないと無理？ 回避策
            var standby = GameObject.FindWithTag("Standby");
            if (standby != null)
            {
                // Negative values are filtered out, so startTime stays at -1 and elapsed emits
                // nothing until a real start time arrives; without a Standby object the bridge
                // never rotates or collapses.
                standby.GetComponent<IObservableEx<float>>().OnStream()
                    .Where(x => x >= 0.0f)
                    .Subscribe(x => startTime = x);
            }

            // 回転中かどうか
            var isRot = false;
            // ゲーム開始からの経過秒
            var elapsed = this.UpdateAsObservable()
                .Where(_ => startTime >= 0.0f) // ゲーム開始フラグ済み
                .Select(_ => PhotonUtility.Time - startTime) // ゲーム開始時間
                .Where(x => x >= 0);

            // 有効にする当たり判定リスト
            var colls = _Root.GetComponentsInChildren<Collider>().ToList();
            // 橋の画像
            var sr = _Root.GetComponentInChildren<SpriteRenderer>();
            elapsed.Subscribe(x =>
            {
                // The phase index floor(x / 5) changes every IntervalSec: x = 7.3 gives 1 (odd)
                // and starts the turn to 90°, and x = 10.2 gives 2 (even) and turns it back. isRot
                // makes each turn start once per phase rather than on every frame.
                if (!isRot && Mathf.FloorToInt(x / IntervalSec) % 2 == 1)
                {
                    isRot = true;

                    // Colliders stay off for the RotSec tween and come back on completion, when
                    // the sprite is swapped and its Y angle is counter-rotated to match the root.
                    colls.ForEach(y => y.enabled = false);
                    LeanTween.rotateLocal(_Root, new Vector3(0.0f, 90.0f, 0.0f), RotSec)
                        .setOnComplete(() =>
                        {
                            colls.ForEach(y => y.enabled = true);
                            sr.sprite = _SpriteBridge[0];
                            sr.transform.SetLocalEulerAngleY(-90.0f);
                        });
                }
                else if (isRot && Mathf.FloorToInt(x / IntervalSec) % 2 == 0)
                {
                    isRot = false;

                    colls.ForEach(y => y.enabled = false);
                    LeanTween.rotateLocal(_Root, new Vector3(0.0f, 0.0f, 0.0f), RotSec)
                        .setOnComplete(() =>
                        {
                            colls.ForEach(y => y.enabled = true);
                            sr.sprite = _SpriteBridge[1];
                            sr.transform.SetLocalEulerAngleY(0.0f);
                        });
                }
            });

            // ステージ情報
            var floor = GameObject.FindWithTag("Stage")?.GetComponent<Stage>()?.Floor;
            // 周囲の床を調べる座標
            var xx = Mathf.FloorToInt(transform.position.x);
            var yy = Mathf.FloorToInt(transform.position.z);
            var check = new List<Vector2Int>()
            {
                new Vector2Int(xx, yy + 1),
                new Vector2Int(xx, yy - 1),
                new Vector2Int(xx + 1, yy),
                new Vector2Int(xx - 1, yy),
            };
            // 崩落済みかどうか
            var isBreak = false;
            elapsed.Where(_ => !isBreak)
                .Where(_ =>
                {
                    // Collapse happens on the first frame in which none of the four orthogonal
                    // neighbour cells is valid in the floor data.
                    return !check.Any(x => floor.IsValid(x.x, x.y));
                })
                .Subscribe(_ =>
                {
                    isBreak = true;
                    // The cell is marked Cliff at once. The root then blinks through five
                    // ping-pong loops, fades out over 0.5 s, is deactivated, and the _Dead
                    // collider is enabled.
                    floor.SetNo(xx, yy, Data.FloorData.FloorNo.Cliff);
                    LeanTween.alpha(_Root, 0.5f, 0.1f)
                        .setLoopPingPong(5)
                        .setOnComplete(() =>
                        {
                            LeanTween.alpha(_Root, 0.0f, 0.5f)
                                .setOnComplete(() =>
                                {
                                    _Root.SetActive(false);
                                    _Dead.enabled = true;
                                });
                        });
                });

            // 当たり判定検知
            this.OnTriggerEnterAsObservable()
                .Where(x =>
                {
                    // The PhotonView is looked up on the attached rigidbody first, then on the
                    // collider's parents. Inside a room only the locally owned object passes, so
                    // each client reports hits only for its own objects.
                    var pv = x.attachedRigidbody?.GetComponent<PhotonView>() ?? x.GetComponentInParent<PhotonView>();
                    if (pv == null) return false;
                    return !PhotonNetwork.inRoom || pv.isMine;
                })
                .Select(x =>
                {
                    return x.attachedRigidbody?.GetComponents<ICollisionReceiver>() ?? x.GetComponentInParent<PhotonView>().GetComponents<ICollisionReceiver>();
                })
                .Where(x => x != null && x.Length > 0)
                .Subscribe(x =>
                {
                    x.ToList().ForEach(y => y.OnHit(new HitParam(0, 9999, transform)));
                });
        }
    }
}
