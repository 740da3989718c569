/*
 * Builds the stage for the current StageId by instantiating the basic prefab and a design prefab
 * loaded from Resources. It then copies the floor grid into the public Floor property, which Warp
 * reads to test cells. Finally it spawns a gimmick object for each cell whose value is at or above
 * FloorNo.Gimmick.
 */
using UnityEngine;
using UnityGame.Data;
using System.Collections.Generic;
using System.Linq;

namespace UnityGame.App.Action.Object
{
    public class Stage : StageBase
    {
        #region Serialized

        /// <summary>ステージのデータ</summary>
        [SerializeField] DataStage _DataStage;

        #endregion

        public FloorData Floor { get; set; } = new FloorData();

        /// <summary>ゲーム開始時の関数（初期化処理など）</summary>
        void Start()
        {
            var data = _DataStage.StageData.FirstOrDefault(x => x.No == Network.Config.StageId);
            var basic = Instantiate(data.StageBasic.Prefab, transform);
            var design = Resources.Load<GameObject>(string.Format("Stage/{0}/Design{1}", data.StageBasic.Prefab.name, ((StageDesign)Network.Config.DesignId).ToString()));
            var stage = Instantiate(design, transform);

            //インスペクター上の「Floor」情報
            Floor.Value = new System.Collections.Generic.List<FloorData.FloorDataSub>();
            // Each row gets a new list, so changes made through Floor do not reach the lists held
            // in _DataStage.
            data.Floor.Value.ForEach(y =>
            {
                var d = new FloorData.FloorDataSub();
                d.Value = new System.Collections.Generic.List<int>();
                y.Value.ForEach(x => d.Value.Add(x));
                Floor.Value.Add(d);
            });
            var gimmickPrefabs = new Dictionary<int, GameObject>();
            System.Linq.Enumerable.Range(0, data.Floor.Value.Count).ToList().ForEach(y =>
            {
                // A cell at row y, column x with value v loads Gimmick/v once, caches it by v, and
                // spawns it at (x, 0, y).
                Enumerable.Range(0, data.Floor.Value[y].Value.Count).Where(x => data.Floor.Value[y].Value[x] >= (int)FloorData.FloorNo.Gimmick).ToList().ForEach(x =>
                {
                    var key = data.Floor.Value[y].Value[x];
                    if (!gimmickPrefabs.ContainsKey(key))
                    {
                        gimmickPrefabs.Add(key, Resources.Load<GameObject>(string.Format("Gimmick/{0}", key)));
                    }
                    Instantiate(gimmickPrefabs[key], new Vector3(x, 0, y), Quaternion.identity, transform);
                });
            });
        }
    }
}
