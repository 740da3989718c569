/*
 * Star item that, when it starts, moves its object onto the physics layer of the player whose
 * Provider holds it.
 */
using Photon;
using UnityGame.App.Action;
using UnityGame.App.Manager;
using UnityGame.Core;
using UnityGame.Data;
using UnityGame.Utility;
using UniRx;
using UnityEngine;

namespace UnityGame.App.Action.Object
{
    /// <summary>
    /// アイテム「星」
    /// </summary>
    public class Star : NetworkAction
    {
        protected override bool _IsClientDisable { get { return true; } }

        /// <summary>
        /// ゲーム開始時の関数（初期化処理など）
        /// </summary>
        void Start()
        {
            //----------
            // 自分のオーナーIDを取得
            //----------
            var parent = GetComponentInParent<PhotonView>();
            var ownerID = PhotonUtility.OwnerID(parent.ownerId);

            var provider = GetComponentInParent<Provider>();

            // With a Provider ID of 2, the layer looked up is Player2.
            gameObject.SetLayer(LayerMask.NameToLayer(string.Format("Player{0}", provider.ID)));
        }
    }
}
