/*
 * Places items for the current stage on the master client, or when not in a Photon room. Each
 * child Item gets a type and either a block's PhotonView ID or -1. Stars and skulls start at -1
 * and are later moved onto free active blocks as the live block count drops. Blocks are shuffled
 * once in Start, so every later pick of the first free block draws on that fixed random order.
 */
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityGame.Data;

namespace UnityGame.App.Action.Object
{
    public class ItemSetter : MonoBehaviour
    {
        #region Serialized

        /// <summary>ステージのデータ</summary>
        [SerializeField] DataStage _DataStage;

        #endregion

        /// <summary>ゲーム開始時の関数（初期化処理など）</summary>
        void Start()
        {
            var random = new System.Random();
            var blockRoot = GameObject.FindGameObjectWithTag("Block"); //ブロックの設置されてるオブジェクト
            var blocks = blockRoot.GetComponentsInChildren<Block>() //全親と検索し、下の条件のブロックを検索
                .Where(x => x.IsActivated) //設置されてるやつだけ
                .OrderBy(_ => random.Next()) //ランダム
                .ToList();
            // The StageData entry for the current StageId supplies both the ItemSet used for
            // placement and the Floor used for the block total.
            var data = _DataStage.StageData.FirstOrDefault(x => x.No == Network.Config.StageId);
            if (!PhotonNetwork.inRoom || PhotonNetwork.isMasterClient)
            {
                //アイテムを設置
                var items = GetComponentsInChildren<Item>();
                // index counts items handed out so far and is also the offset into the shuffled
                // blocks. With Star×1 then another type ×2, the star takes items[0] with -1, and
                // items[1] and items[2] go to blocks[1] and blocks[2]. Once items run out, further
                // entries are skipped.
                var index = 0;
                data.ItemSet.ForEach(s =>
                {
                    switch (s.Type)
                    {
                        case ItemType.Star:
                        case ItemType.Skull:
                            Enumerable.Range(0, s.Num).ToList().ForEach(x =>
                            {
                                if (index < items.Length)
                                {
                                    var item = items[index++];
                                    item.Setup(s.Type, -1);                                    
                                }
                            });
                            break;
                        default:
                            // ToList evaluates Skip and Take before the loop, so raising index
                            // inside the loop does not change which blocks are taken.
                            blocks.Skip(index).Take(s.Num).ToList().ForEach(x =>
                            {
                                if (index < items.Length)
                                {
                                    var item = items[index++];
                                    item.Setup(s.Type, x.GetComponent<PhotonView>().viewID);                                    
                                }
                            });
                            break;
                    }
                });
            }
            // Example: 30 blocks gives skullThreshold 15 and starThreshold 10, so skulls are hidden at half
            // the blocks and the star at a third.
            var blockCount = data.Floor.GetBlockNum();
            // A zero from GetBlockNum falls back to the number of active blocks found in the
            // scene.
            if (blockCount == 0)
            {
                blockCount = blocks.Count;
            }
            var skullThreshold = blockCount / 2;
            var starThreshold = blockCount/3;
            // Runs only when the count of live blocks changes; blockCount then tracks that count rather
            // than the initial total.
            this.UpdateAsObservable().Where(_ => !PhotonNetwork.inRoom || PhotonNetwork.isMasterClient).Select(_ => blocks.Count(x => x.IsActivated)).Where(x => blockCount != x).Subscribe(x =>
            {
                // The count covers only the shuffled list from Start, so blocks that appear later
                // are never counted.
                blockCount = x;
                if (blockCount <= starThreshold)
                {
                    var items = GetComponentsInChildren<Item>();
                    // A star still holding -1 is unattached. It moves to the first active block,
                    // in shuffled order, that no Item refers to; if there is no such block,
                    // nothing happens.
                    var star = items.FirstOrDefault(y => y.ItemType == ItemType.Star && y.BlockViewID == -1);
                    if (star)
                    {
                        var candidate = blocks.Where(y => y.IsActivated);
                        var next = candidate.FirstOrDefault(y => !items.Any(z => y.GetComponent<PhotonView>().viewID == z.BlockViewID));
                        if (next)
                        {
                            star.Setup(ItemType.Star, next.GetComponent<PhotonView>().viewID);
                        }
                    }
                }
                // starThreshold never exceeds skullThreshold, so any change that reaches the star
                // branch also reaches this one. items is read again so it reflects a star that may
                // have just moved.
                if (blockCount <= skullThreshold)
                {
                    var items = GetComponentsInChildren<Item>();
                    var skulls = items.Where(y => y.ItemType == ItemType.Skull && y.BlockViewID == -1).ToList();
                    if (skulls.Count > 0)
                    {
                        // Each unattached skull does its own lookup for an active block that no
                        // Item points to at that moment.
                        skulls.ForEach(skull =>
                        {
                            var candidate = blocks.Where(y => y.IsActivated);
                            var next = candidate.FirstOrDefault(y => !items.Any(z => y.GetComponent<PhotonView>().viewID == z.BlockViewID));
                            if (next)
                            {
                                skull.Setup(ItemType.Skull, next.GetComponent<PhotonView>().viewID);
                            }
                        });
                    }
                }
            });
        }
    }
}
