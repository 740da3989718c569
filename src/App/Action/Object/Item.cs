/*
 * A networked item stays hidden until its linked block is destroyed, then appears at that block's
 * cell for one player to claim. Setup broadcasts the type and block view ID. On the master only,
 * Awake's handler turns that block's destruction into an Activate RPC. Pickup asks the master,
 * which records the first requester as owner and broadcasts PickedUp. The matching requester then
 * broadcasts Inactive and receives the item type. Every handler reads the ItemEvent from slot 0 of
 * the same RPC stream.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using UnityEngine.Events;
using UnityGame.App.Effect;
using UnityGame.App.Action.Collision;

namespace UnityGame.App.Action.Object
{
    public class Item : NetworkAction, IBlockReceiver
    {
        [SerializeField]
        Sprite[] _Sprites = null;

        ItemType _ItemType = ItemType.None;

        enum ItemEvent
        {
            Setup,
            Activate,
            Inactive,
            PickUp,
            PickedUp,
        }

        /// <summary>
        /// A value of -1 means unclaimed. The master sets it to the first PickUp requester, and
        /// each client overwrites it from PickedUp.
        /// </summary>
        int _OwnerPlayerId = -1;
        public bool IsRequest { get; private set; }

        public ItemType ItemType { get { return _ItemType; } }

        int _BlockViewID = -1;
        public int BlockViewID { get { return _BlockViewID; } }

        protected override void Awake()
        {
            base.Awake();

            // 配置済みのブロック一覧
            var blockRoot = GameObject.FindGameObjectWithTag("Block");
            var blocks = blockRoot.GetComponentsInChildren<Block>().Select(x => x.GetComponent<PhotonView>()).ToList();

            ReceiveRPCAsObservable()
                .Where(x => (ItemEvent)x[0] == ItemEvent.Setup)
                .Subscribe(x =>
                {
                    _ItemType = (ItemType)x[1];
                    _BlockViewID = (int)x[2];
                    // ブロックが壊れたらアイテムを出現させる
                    (blocks.FirstOrDefault(y => y.viewID == _BlockViewID)?.GetComponent<IVitality>()?.OnDestroy())?
                        .Where(_ => IsMaster)?
                        .Select(z =>
                        {
                            // Adds 0.5 to x and z to centre the item in the block's cell while
                            // keeping the item's own height; for example, Pos (3, 0, 4) gives
                            // (3.5, y, 4.5).
                            return new Vector3(z.Pos.x + 0.5f, transform.position.y, z.Pos.z + 0.5f);
                        })?.Subscribe(z =>
                        {
                            RPC(PhotonTargets.All, ItemEvent.Activate, z);
                        });
                });
        }

        void Start()
        {
            // 有効・無効
            UnityAction<bool> Enable = (x) =>
            {
                foreach (Transform t in transform)
                {
                    t.gameObject.SetActive(x);
                }
                // The subject is created lazily, so only subscribers from an earlier
                // ActivateStream call hear the change.
                _ActivateStream?.OnNext(x);
            };
            Enable(false);

            // 配置アイテム生成
            ReceiveRPCAsObservable()
                .Where(x => (ItemEvent)x[0] == ItemEvent.Activate)
                .Subscribe(x =>
                {
                    transform.position = (Vector3)x[1];

                    GetComponentInChildren<Shiny>(true).MainTex = _Sprites[(int)_ItemType];
                    GetComponentInChildren<SpriteRenderer>(true).sprite = _Sprites[(int)_ItemType];

                    Enable(true);
                });

            // 拾う要求の受付（最初に要求したプレイヤーが所有者）
            ReceiveRPCAsObservable()
                .Where(_ => IsMaster)
                .Where(x => (ItemEvent)x[0] == ItemEvent.PickUp)
                .Subscribe(x =>
                {
                    if (_OwnerPlayerId < 0)
                    {
                        _OwnerPlayerId = (int)x[1];
                    }
                    // Later requests still get a reply naming the first owner, which lets losing
                    // requesters clear IsRequest.
                    RPC(PhotonTargets.All, ItemEvent.PickedUp, _OwnerPlayerId);
                });

            // 非活性化
            ReceiveRPCAsObservable()
                .Where(x => (ItemEvent)x[0] == ItemEvent.Inactive)
                .Subscribe(x =>
                {
                    Enable(false);
                });
        }

        /// <summary>ネットワーク上でアイテムを生成する</summary>
        public void Setup(ItemType itemType, int blockViewID)
        {
            RPC(PhotonTargets.All, ItemEvent.Setup, itemType, blockViewID);
        }

        /// <summary>アイテムを拾う要求を出し、自分が拾えたらそのアイテムタイプを返すストリーム</summary>
        public IObservable<ItemType> Pickup(int id)
        {
            IsRequest = true;
            return Observable.Create<ItemType>(observer =>
            {
                var disposable = ReceiveRPCAsObservable()
                    .Where(x => (ItemEvent)x[0] == ItemEvent.PickedUp)
                    .FirstOrDefault()
                    .Do(x => _OwnerPlayerId = (int)x[1])
                    .Do(_ => IsRequest = false)
                    .Where(_ => _OwnerPlayerId == id)
                    .Do(_ => RPC(PhotonTargets.All, ItemEvent.Inactive))
                    .Subscribe(_ => observer.OnNext(_ItemType));

                RPC(PhotonTargets.MasterClient, ItemEvent.PickUp, id);
                return disposable;
            });
        }

        Subject<bool> _ActivateStream = null;
        /// <summary> 自身の有効・無効の切り替わりを取得する</summary>
        public IObservable<bool> ActivateStream()
        {
            return _ActivateStream ?? (_ActivateStream = new Subject<bool>());
        }

        void IBlockReceiver.OnHit()
        {
            // The object is deactivated only on this client; no RPC is sent.
            gameObject.SetActive(false);
        }
    }
}
