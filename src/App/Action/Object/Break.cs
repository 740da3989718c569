/*
 * A hazard that becomes active after a delay. On Start its collider is switched off for DelaySec
 * seconds. When the timer fires it turns the collider back on, swaps in the design sprite, plays a
 * sound and marks its floor cell as Break. Every trigger entry from an object owned by this
 * client, or any object offline, sends a HitParam of ID 0 and damage 9999 to each
 * ICollisionReceiver on that object. Separately, every trigger entry from an object with an
 * IBlockReceiver in its parents calls that receiver.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGame;
using UnityGame.Core;
using UnityGame.App;
using UnityGame.App.Action.Collision;
using UnityGame.App.Manager;
using UnityGame.App.Network;
using UnityGame.Data;

namespace UnityGame.App.Action.Object
{
    /// <summary>
    /// 壊すやつ
    /// </summary>
    public class Break : MonoBehaviour
    {
        // こわれるまでのディレイ
        public const float DelaySec = 1;
        
        // ========================== //
        // ------- Unityから ------- //
        // ========================== //
        
        // 見た目//
        [SerializeField] Sprite[] _SpriteBreakDesign = default; // 見た目

        // ========================== //
        // --------- Unityイベント ----- //
        // ========================== //
        
        ///////////////////
        // 初期化

        void Start()
        {
            // 一瞬あたり判定を消しておいて
            var coll = GetComponentInChildren<Collider>();
            // Only the first collider found in the children is toggled.
            coll.enabled = false;
            
            // X秒後にあたり判定を復活
            Observable.Timer(TimeSpan.FromSeconds(DelaySec))
                .First()
                .Subscribe(_ =>
                {
                    // あたり判定を復活
                    coll.enabled = true;
                    
                    // 見た目
                    GetComponentInChildren<SpriteRenderer>().sprite = _SpriteBreakDesign[Config.DesignId];
			
			        // 音
			        SoundManager.Instance?.PlaySe(SoundManager.Se.SuddenDeath);
                    
                    // マップ配列上のノーマルブロックを破壊進行ブロックに変更
                    var floor = GameObject.FindWithTag("Stage")?.GetComponent<Stage>()?.Floor;
                    // The timer is tied to this component with AddTo, so it does not fire after
                    // the object is destroyed.
                    if (floor != null)
                    {
                        int x = Mathf.FloorToInt(transform.position.x);
                        int z = Mathf.FloorToInt(transform.position.z);
                        // Unlike Block, the cell is overwritten whatever it held.
                        floor.SetNo(x, z, FloorData.FloorNo.Break);
                    }
                })
                .AddTo(this);
            
            // 何かに当たったとき
            this.OnTriggerEnterAsObservable()
                .Where(x =>
                {
                    // The PhotonView is taken from the attached rigidbody first, then from the
                    // collider's parents.
                    var photonView = x.attachedRigidbody?.GetComponent<PhotonView>();
                    photonView = photonView ?? x.GetComponentInParent<PhotonView>();
                    // Colliders with no PhotonView are ignored.
                    if (photonView == null) return false;
                    
                    // In a room, only objects this client owns take the hit, so each client
                    // damages only its own objects.
                    return !PhotonNetwork.inRoom || photonView.isMine;
                })
                .Select(x =>
                {
                    // If there is a rigidbody, its array is used even when empty. The parent
                    // lookup only runs without one, and the filter above has already confirmed a
                    // PhotonView exists there.
                    ICollisionReceiver[] recv = x.attachedRigidbody?.GetComponents<ICollisionReceiver>();
                    recv = recv ?? x.GetComponentInParent<PhotonView>().GetComponents<ICollisionReceiver>();

                    return recv;
                })
                .Where(x => x != null && x.Length > 0)
                .Subscribe(x =>
                {
                    // 受信側にヒット情報を送る
                    x.ToList().ForEach(y =>
                    {
                        // ID 0 makes Block's OnHit return at once, while BlockTutorial loses 9999
                        // durability.
                        y.OnHit(new HitParam(0, 9999, transform));
                    });
                });
            
            // ブロックと衝突
            this.OnTriggerEnterAsObservable()
                .Select(x => x.GetComponentInParent<IBlockReceiver>())
                .Where(x => x != null)
                .Subscribe(x =>
                {
                    // This stream has no ownership filter, so every client that sees the trigger
                    // calls the block receiver.
                    x.OnHit();
                });
        }
    }
}
