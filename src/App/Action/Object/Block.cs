/*
 * A destructible block placed on the stage grid and kept in step across clients by RPC. Because
 * _IsClientDisable is true, the component is disabled on clients that did not instantiate it. When
 * IVitality reports destruction, the block sends its viewID to every client. Each client then
 * hides the block, plays the effect and sound, and changes the matching floor cell from Block to
 * Normal. Bullet hits only spawn an impact effect. Block does not subtract damage itself.
 */
using System;
using UnityEngine;
using UnityGame.Core;
using UnityGame.App.Manager;
using UnityGame.App.Action.Collision;
using UnityGame.App.Network;
using UnityGame.Utility;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UniRx;
using UnityGame.Data;

namespace UnityGame.App.Action.Object
{
    /// <summary>
    /// ブロック
    /// </summary>
    public class Block : NetworkAction, ICollisionReceiver, IPlay
    {
        // ==================== //
        // ------ Unity ----- //
        // ==================== //

        // ======= //
        // 見た目  //
        // ======= //

        [SerializeField] GameObject _Mesh = default;
        /// <summary>
        /// Indexed by Config.DesignId, so the array needs an entry for every design ID in use.
        /// </summary>
        [SerializeField] Sprite[] _SpriteDesign = default; // 見た目
        
        // ========================== //
        // ------ 値オブジェクト ---- //
        // ========================== //

        // クライアントでは無効化させるか
        protected override bool _IsClientDisable => true;
        
        // ========================== //
        // -------- プロパティ ------- //
        // ========================== //
        
        // 生存しているか
        public bool IsActivated { get; private set; }
        
        ///////////////////
        // 初期化

        protected override void Awake()
        {
            // 見た目を非表示
            _Mesh.SetActive(false);

            // The mesh is hidden first, so a block stays invisible until Activate is called.
            base.Awake();

            _Mesh.GetSpriteRenderer().sprite = _SpriteDesign[Config.DesignId];
        }

        /// <summary>
        /// The floor is looked up once here and captured by the RPC handler. Because the RPC goes
        /// to PhotonTargets.All, the sender also runs the handler.
        /// </summary>
        void Start()
        {
            // マップ情報
            FloorData floor = GameObject.FindWithTag("Stage")?.GetComponent<Stage>()?.Floor;

            // RPC受信
            ReceiveRPCAsObservable()
                .Select(x => (int) x[0])
                .Subscribe(id =>
                {
                    // 自分にかけられたRPCなら
                    if (_PhotonView.viewID == id)
                    {
                        // 見えなくして
                        IsActivated = false;
                        // Deactivating the whole object also stops its colliders and its scripts'
                        // updates.
                        gameObject.SetActive(false);

                        // 壊れたブロック
                        Vector3 effectPos = transform.position;
                        // Offsets of (0.5, 0.3, 0.5) from the block's corner: a block at (3, 0, 4)
                        // spawns the effect at (3.5, 0.3, 4.5).
                        effectPos.x += 0.5F;
                        effectPos.y += 0.3F;
                        effectPos.z += 0.5F;
                        // The effect is rotated -90 degrees about the x axis.
                        EffectManager.Instance.Activate(EffectType.Block, effectPos, Quaternion.AngleAxis(-90, Vector3.right));
                        
                        // 音
                        SoundManager.Instance?.PlaySe(SoundManager.Se.Block);
                        
                        // マップ配列上のブロックを通常ブロックに変更
                        if (floor != null)
                        {
                            // Position is floored to the grid cell: (3.0, 0, 4.0) maps to cell (3,
                            // 4).
                            int x = Mathf.FloorToInt(transform.position.x);
                            int z = Mathf.FloorToInt(transform.position.z);
                            // The cell is only rewritten while it still holds Block, so a cell
                            // that already changed is left as it is.
                            if (floor.GetNo(x, z) == FloorData.FloorNo.Block)
                                floor.SetNo(x, z, FloorData.FloorNo.Normal);
                        }
                    }
                });
            
            // 破壊してしまったら
            GetComponent<IVitality>()
                .OnDestroy()
                .Subscribe(_ =>
                {
                    // 全員に通知
                    RPC(PhotonTargets.All, _PhotonView.viewID);
                });
        }

        // ========================== //
        // -------- メソッド -------- //
        // ========================== //

        public void Activate(Vector3 pos)
        {
            // Called by BlockSetter with integer grid coordinates; this is what makes the block
            // visible and live.
            IsActivated = true;
            _Mesh.SetActive(true);

            transform.position = pos;
        }

        // =============== //
        // -- 衝突 ----- //
        // =============== //
        
        /// <summary>
        /// 自弾とぶつかった
        /// </summary>
        /// <param name="param">当たったやつのパラメータ</param>
        void ICollisionReceiver.OnHit(HitParam param)
        {
            // 自分ではない弾ならば
            if (param.ID <= 0) return;
            
            // 着弾エフェクト
            Vector3 effectPos = param.Attacker.position;
            // Exact yaw 0 puts the effect 0.3 ahead of the attacker; any other yaw puts it 0.1
            // behind, in the attacker's local frame.
            if (param.Attacker.rotation.eulerAngles.y == 0)
                effectPos += param.Attacker.rotation * new Vector3(0, 0, 0.3F);
            else
                effectPos += param.Attacker.rotation * new Vector3(0, 0, -0.1F);
            // The angle is passed in radians: a yaw of 90 gives 360 degrees, which is 2π.
            EffectManager.Instance.Activate(EffectType.ShellHit, effectPos, Mathf.Deg2Rad * (param.Attacker.rotation.eulerAngles.y + 270), param.ID);
        }

        /// <summary>
        /// Passes on the countdown's play stream, keeping only true values. The result is null when
        /// no object is tagged Canvas/Countdown.
        /// </summary>
        IObservable<bool> IPlay.OnPlay()
        {
            // ステージ開始
            return GameObject.FindWithTag("Canvas/Countdown")
                ?.GetComponent<IPlay>()
                .OnPlay()
                .Where(x => x);
        }
    }
}
