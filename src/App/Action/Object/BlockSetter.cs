using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityGame.App.Action.Collision;
using UnityGame.Core;
using System.Collections.Generic;
using UnityGame.App.Network;
using UnityGame.Data;

namespace UnityGame.App.Action.Object
{
    /// <summary>
    /// ブロック設置
    /// </summary>
    public class BlockSetter : MonoBehaviour
    {
        // ========================== //
        // -------- Unityから ------- //
        // ========================== //

        // ======= //
        // データ  //
        // ======= //

        [SerializeField] DataStage _DataStage = default; // ステージ

        ///////////////////
        // 初期化

        void Start()
        {
            // ステージデータ
            StageData data = _DataStage.StageData.FirstOrDefault(x => x.No == Config.StageId);
            
            // ブロック取得
            List<Block> blocks = GetComponentsInChildren<Block>().OrderBy(x => x.GetComponent<PhotonView>().viewID).ToList();

            // カウント
            int index = 0;
            
            // 配置
            Enumerable.Range(0, data.Floor.Value.Count)
                .ToList()
                .ForEach(y =>
                {
                    // Rows map to Z and columns to X, and a Block cell marks a block.
                    Enumerable.Range(0, data.Floor.Value[y].Value.Count)
                        .Where(x => data.Floor.Value[y].Value[x] == (int)FloorData.FloorNo.Block)
                        .ToList()
                        .ForEach(x =>
                        {
                            // Blocks are sorted by viewID so that every client assigns the same
                            // block to the same cell. There must be at least as many child blocks
                            // as Block cells.
                            blocks[index++].Activate(new Vector3(x, 0, y));
                        });
                });
        }
    }
}
