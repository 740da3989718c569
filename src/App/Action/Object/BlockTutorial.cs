/*
 * A tutorial block that runs only locally. It loses durability on each hit and disappears at zero
 * or below, with the same break effect and sound as the network block. Non-breaking hits only
 * spawn an impact effect.
 */
using UnityEngine;
using UnityGame.App.Manager;
using UnityGame.App.Action.Collision;
using UnityGame.App.Network;
using UnityGame.Utility;

namespace UnityGame.App.Action.Object
{
    /// <summary>
    /// チュートリアルのブロック
    /// </summary>
    public class BlockTutorial : ActionBase, ICollisionReceiver
    {
        // ========================== //
        // -------- 変数 ------------ //
        // ========================== //

        // 耐久値
        private int _Vitality = 0;

        // ========================== //
        // --------- Unity -------- //
        // ========================== //

        // 耐久値最大
        [SerializeField] int _VitalityMax = 1;

        ///////////////////
        // 初期化

        void Start()
        {
            // 最大耐久値
            _Vitality = _VitalityMax;
        }
        
        /// <summary>
        /// 自弾とぶつかった
        /// </summary>
        /// <param name="param">当たったやつのパラメータ</param>
        void ICollisionReceiver.OnHit(HitParam param)
        {
            // Damage accumulates across hits: with a max of 3, hits of 1 and 2 bring it to 0.
            _Vitality -= param.Damage;

            // The check is at most zero, so overshoot also breaks the block; a Break hit of 9999
            // goes far below zero.
            if (_Vitality <= 0)
            {
                // 見えなくして
                gameObject.SetActive(false);

                // 壊れたブロック
                Vector3 effectPos = transform.position;
                // The break effect is offset (0.5, 0.3, 0.5) from the block's position.
                effectPos.x += 0.5F;
                effectPos.y += 0.3F;
                effectPos.z += 0.5F;
                EffectManager.Instance.Activate(EffectType.Block, effectPos, Quaternion.AngleAxis(-90, Vector3.right));
                
                // 音
                SoundManager.Instance?.PlaySe(SoundManager.Se.Block);
            }
            else
            {
                // The impact effect appears 0.3 behind the attacker, along its facing.
                Vector3 effectPos = param.Attacker.position + param.Attacker.rotation *  new Vector3(0, 0, -0.3F);
                // The yaw plus 270 is converted to radians. The last argument is fixed at 1
                // instead of taking the hit's ID.
                EffectManager.Instance.Activate(EffectType.ShellHit, effectPos, Mathf.Deg2Rad * (param.Attacker.rotation.eulerAngles.y + 270), 1);
            }
        }
    }
}
