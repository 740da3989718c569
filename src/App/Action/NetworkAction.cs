/*
 * Base class for networked actions that behave the same in a Photon room and offline. Outside a
 * room, IsMine and IsMaster report true, PlayerCount reports 1, Instantiate loads the prefab from
 * Resources, and RPC calls the local RPCReceiver directly. Messages are tagged with the sending
 * class's full type name, so ReceiveRPCAsObservable on a class only sees messages that the same
 * class sent. Photon serialization is passed through a Subject that is created only when a
 * subclass asks for the read or write stream.
 */
using System;
using System.Linq;
using Photon;
using PhotonRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityGame;
using UniRx;
using UnityGame.Utility;

namespace UnityGame.App.Action
{
    /// <summary>
    /// ネットワークアクション
    /// </summary>
    [RequireComponent(typeof(RPCReceiver))]
    public abstract class NetworkAction : ActionBase
    {
        // PhotonView
        protected PhotonView _PhotonView;
        
        // Photon受信
        RPCReceiver _RPCReceiver = default;
        
        // フォトンの送受信
        Subject<PhotonStream> _StreamPhotonSerializeView;
        
        // 自身のID
        int _MyID;
        
        // オーナーのID
        int _OwnerID;

        // クライアントが生成したのなら、そのクライアント専用のオブジェクトにして良いかどうか
        protected virtual bool _IsClientDisable => false;

        ///////////////////
        // 初期化

        protected virtual void Awake()
        {
            // コンポーネント取得
            _PhotonView   = GetComponent<PhotonView>();
            // The RequireComponent attribute keeps an RPCReceiver on this object, so RPC and
            // ReceiveRPCAsObservable have a receiver to use.
            _RPCReceiver  = GetComponent<RPCReceiver>();

            // クライアント専用にするならば
            if (_IsClientDisable)
            {
                // 他のクライアントが生成したものなら
                this.OnPhotonInstantiateAsObservable()
                    .Where(x => x.sender.ID != PhotonNetwork.player.ID)
                    .Subscribe(_ =>
                    {
                        // 君のオブジェクトじゃないからさようなら
                        this.enabled = false;
                    });
            }
                
            // 自身のID初期化
            _MyID = PhotonUtility.MyID;

            // オーナーのID初期化
            if (_PhotonView != null)
                _OwnerID = PhotonUtility.OwnerID(_PhotonView.ownerId);
        }
        
        /// <summary>
        /// オブジェクトの生成
        /// </summary>
        /// <param name="name">名前</param>
        /// <param name="pos">座標</param>
        /// <param name="rot">回転</param>
        protected void Instantiate(string name, Vector3 pos, Quaternion rot, UnityAction<GameObject> cb)
        {
            // 変数初期化
            GameObject obj = null;
            
            // マルチプレイ中なら
            if (PhotonNetwork.inRoom)
                obj = PhotonNetwork.Instantiate(name, pos, rot, 0);
            else
            {
                // オブジェクトをエンジンのフォルダから探して
                GameObject prefab = Resources.Load<GameObject>(name);
                
                // 生成
                obj = UnityEngine.Object.Instantiate(prefab, pos, rot);
            }

            // 無ければ
            if (cb == null) return;
            
            // 生成イベント実行
            cb(obj);
        }

        // ========================== //
        // ------- プロパティ ------- //
        // ========================== //
        
        /// <summary>
        /// 自身のID
        /// </summary>
        protected int ID => _MyID;
        
        /// <summary>
        /// オーナーのID
        /// </summary>
        protected int OwnerID => _OwnerID;
        
        /// <summary>
        /// 自分のもの？
        /// </summary>
        protected bool IsMine
        {
            get
            {
                // Offline, every object counts as owned by this client.
                return PhotonNetwork.inRoom ? _PhotonView.isMine : true;
            }
        }

        /// <summary>
        /// マスターのクライアントならtrue
        /// </summary>
        protected bool IsMaster
        {
            get
            {
                // Offline, this client acts as master.
                return PhotonNetwork.inRoom ? PhotonNetwork.isMasterClient : true;
            }
        }
        
        /// <summary>
        /// 何人いるか
        /// </summary>
        protected int PlayerCount
        {
            get
            {
                // Offline play counts as one player.
                return PhotonNetwork.inRoom ? PhotonNetwork.room.PlayerCount : 1;
            }
        }

        // ========================== //
        // -------- メソッド -------- //
        // ========================== //
        
        /////////////////////
        // 破棄

        protected void Destroy()
        {
            // In a room, only the owner calls PhotonNetwork.Destroy; on other clients this does
            // nothing.
            if (PhotonNetwork.inRoom)
            {
                // Offline, the call below resolves to UnityEngine.Object.Destroy, because this
                // class's Destroy takes no arguments.
                if (_PhotonView.isMine)
                    PhotonNetwork.Destroy(gameObject);
            }
            else
                Destroy(gameObject);
        }

        /// <summary>
        /// Gives the parameter array of each received message whose tag equals this class's type
        /// name. It returns null when there is no RPCReceiver.
        /// </summary>
        protected IObservable<object[]> ReceiveRPCAsObservable()
        {
            return _RPCReceiver == null ? null : _RPCReceiver.ReceiveRPCAsObservable()
                .Where(x => x.Param0.Equals(GetType().ToString()))
                .Select(x => x.Param1);
        }

        /// <summary>
        /// Sends the type name followed by the parameters to the OnReceiveRPC method on the chosen
        /// targets. Offline, the call goes straight to the local receiver, so the same subscribers
        /// run.
        /// </summary>
        protected void RPC(PhotonTargets target, params object[] param)
        {
            if (PhotonNetwork.inRoom)
                _PhotonView.RPC("OnReceiveRPC", target, GetType().ToString(), param.ToArray());
            else
                _RPCReceiver.OnReceiveRPC(GetType().ToString(), param.ToArray());
        }
        
        protected IObservable<PhotonStream> SerializeViewWrite()
        {
            // isWriting is true on the side that sends its state.
            return SerializeViewAsObservable().Where(x => x.isWriting);
        }

        protected IObservable<PhotonStream> SerializeViewRead()
        {
            // isWriting is false on the side that receives another client's state.
            return SerializeViewAsObservable().Where(x => !x.isWriting);
        }
        
        IObservable<PhotonStream> SerializeViewAsObservable()
        {
            // The Subject is created on the first request and then reused, so every subscriber
            // shares one stream.
            return _StreamPhotonSerializeView ?? (_StreamPhotonSerializeView = new Subject<PhotonStream>());
        }
        
        protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            // If no subclass ever requested the stream, Photon serialization callbacks are dropped
            // here.
            if (_StreamPhotonSerializeView == null) return;
            
            _StreamPhotonSerializeView.OnNext(stream);
        }
    }
}
