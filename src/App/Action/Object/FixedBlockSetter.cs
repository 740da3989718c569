/*
 * Lays out pre-built fixed blocks to match the stage floor grid. Every child sprite is reskinned
 * with the entry at Config.DesignId, and the parent of each sprite is hidden. The floor is then
 * scanned row by row, and each FixedBlock cell takes the next hidden block, shows it, moves it
 * under the Stage object and places it at (x, 0, y).
 */
using System.Linq;
using UnityEngine;
using UnityGame.App.Network;
using UnityGame.Data;

namespace UnityGame.App.Action.Object
{
    /// <summary>床情報に従って固定ブロックを配置する</summary>
    public class FixedBlockSetter : MonoBehaviour
    {
        [SerializeField]
        Sprite[] _Sprites = null;

        void Start()
        {
            var stage = GameObject.FindWithTag("Stage");
            var floor = stage.GetComponent<Stage>().Floor;

            // 外見の差し替え
            this.GetComponentsInChildren<SpriteRenderer>(true).ToList().ForEach(x =>
            {
                x.sprite = _Sprites[Config.DesignId];
            });

            var blocks = this.GetComponentsInChildren<SpriteRenderer>(true).Select(x => x.transform.parent.gameObject).ToList();
            blocks.ForEach(x =>
            {
                x.SetActive(false);
            });

            var index = 0;
            Enumerable.Range(0, floor.Value.Count).ToList().ForEach(y =>
            {
                Enumerable.Range(0, floor.Value[y].Value.Count).Where(x => floor.Value[y].Value[x] == (int)FloorData.FloorNo.FixedBlock).ToList().ForEach(x =>
                    {
                        // Blocks are used in scan order, so the child pool must hold at least as
                        // many blocks as there are FixedBlock cells.
                        var block = blocks[index++];
                        block.SetActive(true);
                        block.transform.SetParent(stage.transform);
                        block.transform.position = new Vector3(x, 0.0f, y);
                    });
            });
        }
    }
}
