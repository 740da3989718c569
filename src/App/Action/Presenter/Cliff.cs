/*
 * Chooses a cliff edge sprite for the tile under this object at start. It reads the stage floor
 * and tests the four neighbouring cells for cliff or bridge. It then finds the first CheckFlag row
 * equal to that pattern and uses the row to pick a sprite list and a flip flag. The stage design
 * id chooses the sprite within that list.
 */
using UnityEngine;
using UnityGame.Core;
using UnityGame.Data;
using UnityGame.App.Network;
using System.Linq;

namespace UnityGame.App.Action.Presenter
{
    public class Cliff : MonoBehaviour
    {
        [SerializeField]
        private System.Collections.Generic.List<SpritesData> _Sprites;

        /// <summary>
        /// The order is (x, y+1), (x, y-1), (x+1, y), (x-1, y), with y taken from world z; each
        /// CheckFlag row lists its flags in this same order.
        /// </summary>
        private static System.Collections.Generic.List<Vector2Int> CheckOffset = new System.Collections.Generic.List<Vector2Int>()
        {
            new Vector2Int(0, 1),
            new Vector2Int(0, -1),
            new Vector2Int(1, 0),
            new Vector2Int(-1, 0),
        };

        private static bool[][] CheckFlag = new bool[][]
        {
            new bool[] { true, true, true, true },
            new bool[] { true, true, false, false },
            new bool[] { false, false, true, true },
            new bool[] { true, false, true, false },
            new bool[] { true, false, false, true },
            new bool[] { false, true, true, false },
            new bool[] { false, true, false, true },
            new bool[] { true, false, false, false },
            new bool[] { false, true, false, false },
            new bool[] { false, false, true, false },
            new bool[] { false, false, false, true },
        };

        /// <summary>
        /// One flip flag per CheckFlag row, indexed by the same row.
        /// </summary>
        private static bool[] Flips = new bool[] { false, false, false, false, true, false, true, false, false, true, false };

        [System.Serializable]
        private class SpritesData
        {
            public System.Collections.Generic.List<Sprite> Design;
        }

        private enum SpriteType
        {
            TBRL,
            TB,
            RL,
            TR,
            TL,
            BR,
            BL,
            T,
            B,
            R,
            L,
            Max,
        }

        // Start is called before the first frame update
        private void Start()
        {
            FloorData floor = GameObject.FindWithTag("Stage").GetComponent<Object.Stage>().Floor;
            // World x and z are floored to integer cell coordinates, e.g. position (3.7, 0, -0.2)
            // gives cell (3, -1).
            int nX = Mathf.FloorToInt(transform.position.x);
            int nY = Mathf.FloorToInt(transform.position.z);

            // 周囲を見渡す
            bool[] neighbours = CheckOffset.
                Select(x => IsCliff(floor.GetNo(nX + x.x, nY + x.y))).
                ToArray();

            // その状態から合致するスプライトを探す
            int row = CheckFlag.ToList().FindIndex(x => IsMatch(x, neighbours));

            // 崖に合わせて設定する
            SpriteRenderer renderer = GetComponent<SpriteRenderer>();
            // Neighbour patterns with no row, such as all four false, leave the renderer's sprite
            // as it was.
            if (row >= 0)
            {
                renderer.sprite = _Sprites[row].Design[Config.DesignId];
                renderer.flipX = Flips[row];
            }
        }

        // 崖かどうか
        private bool IsCliff(FloorData.FloorNo no)
        {
            switch(no)
            {
                // Bridge cells count as cliff for edge matching.
                case FloorData.FloorNo.Cliff:
                case FloorData.FloorNo.Bridge:
                    return true;
                default:
                    return false;
            }
        }

        // ブロックチェック
        bool IsMatch(bool[] row, bool[] neighbours) =>
            !Enumerable.Range(0, row.Length).Any(x => row[x] != neighbours[x]);
    }
}
